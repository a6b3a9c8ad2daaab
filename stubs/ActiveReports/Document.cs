// Stand-in for the GrapeCity ActiveReports document model: the lines that a run gives, the page
// settings they were run with, pages broken at the bottom margin, and an .rdf file format of the
// stand-in's own (XML, pictures as PNG in base64).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Xml;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Document
{
    /// <summary>
    /// One record's values: texts, then pictures at most an inch high.
    /// </summary>
    public class DocumentLine
    {
        public const float TextHeight = 0.25f;
        public readonly List<string> Texts = new List<string>();
        public readonly List<Image> Images = new List<Image>();

        public string Text
        {
            get { return string.Join(" ", Texts); }
        }

        public bool IsEmpty
        {
            get { return Texts.Count == 0 && Images.Count == 0; }
        }

        public float Height
        {
            get
            {
                float height = TextHeight;
                foreach (Image image in Images) height = Math.Max(height, PictureSize(image).Height);
                return height;
            }
        }

        /// <summary>
        /// In inches.
        /// </summary>
        public static SizeF PictureSize(Image image)
        {
            // Pictures are sized from the image's pixel count and resolution, capped at one inch
            // high; the library sizes a Picture by its control's box in the layout.
            float height = Math.Min(1f, image.Height / image.VerticalResolution);
            return new SizeF(height * image.Width / image.Height, height);
        }
    }

    public class SectionDocument
    {
        public PageSettings PageSettings = new PageSettings();
        public float PrintWidth;
        public readonly List<DocumentLine> Lines = new List<DocumentLine>();

        /// <summary>
        /// Paper size in inches, turned for landscape.
        /// </summary>
        public SizeF PageSize
        {
            get
            {
                return PageSettings.Orientation == PageOrientation.Landscape
                    ? new SizeF(PageSettings.PaperHeight, PageSettings.PaperWidth)
                    : new SizeF(PageSettings.PaperWidth, PageSettings.PaperHeight);
            }
        }

        /// <summary>
        /// A page ends where the next line would pass the bottom margin.
        /// </summary>
        public List<List<DocumentLine>> Pages
        {
            get
            {
                // Pages are worked out again from Lines on every read, by adding line heights
                // below the top margin and starting a new page when the next line would cross the
                // bottom margin; a line taller than the space still gets a page of its own. In the
                // library, Pages holds page objects that Run rendered, not a split of lines.
                var pages = new List<List<DocumentLine>> { new List<DocumentLine>() };
                float bottom = PageSize.Height - PageSettings.Margins.Bottom;
                float y = PageSettings.Margins.Top;
                foreach (DocumentLine line in Lines)
                {
                    if (y + line.Height > bottom && pages[pages.Count - 1].Count > 0)
                    {
                        pages.Add(new List<DocumentLine>());
                        y = PageSettings.Margins.Top;
                    }
                    pages[pages.Count - 1].Add(line);
                    y += line.Height;
                }
                return pages;
            }
        }

        /// <summary>
        /// The left edge of the text on a page (0 = first); mirrored margins swap the sides of the
        /// even pages, and the gutter goes on the inner side.
        /// </summary>
        public float LeftMargin(int page)
        {
            return PageSettings.MirrorMargins && page % 2 == 1
                ? PageSettings.Margins.Right
                : PageSettings.Margins.Left + PageSettings.Gutter;
        }

        /// <summary>
        /// Draws one page (0 = first) of its lines, white, with its text at the margins, at the given
        /// dots per inch.
        /// </summary>
        public void DrawPage(Graphics graphics, int page, List<DocumentLine> lines, float dpi, float top)
        {
            // Every line is drawn in one 10-point generic sans-serif font, with its values left to
            // right from the margin; the library draws each control at its own position, size and
            // font from the layout.
            SizeF size = PageSize;
            graphics.FillRectangle(Brushes.White, 0, top, size.Width * dpi, size.Height * dpi);
            float left = LeftMargin(page) * dpi;
            float y = top + PageSettings.Margins.Top * dpi;
            float width = (PrintWidth > 0 ? PrintWidth : size.Width - LeftMargin(page) - PageSettings.Margins.Right) * dpi;
            using (var font = new Font(FontFamily.GenericSansSerif, 10 * dpi / 72, GraphicsUnit.Pixel))
            {
                foreach (DocumentLine line in lines)
                {
                    float x = left;
                    if (line.Texts.Count > 0)
                    {
                        graphics.DrawString(line.Text, font, Brushes.Black, new RectangleF(x, y, width, line.Height * dpi));
                        x += Math.Min(width, graphics.MeasureString(line.Text, font).Width) + dpi / 10;
                    }
                    foreach (Image image in line.Images)
                    {
                        SizeF picture = DocumentLine.PictureSize(image);
                        graphics.DrawImage(image, x, y, picture.Width * dpi, picture.Height * dpi);
                        x += (picture.Width + 0.1f) * dpi;
                    }
                    y += line.Height * dpi;
                }
            }
        }

        public void Save(string path)
        {
            using (XmlWriter writer = XmlWriter.Create(File.Create(path), new XmlWriterSettings { Indent = true, CloseOutput = true }))
            {
                writer.WriteStartElement("SectionDocument");
                writer.WriteAttributeString("PrintWidth", PrintWidth.ToString(CultureInfo.InvariantCulture));
                PageSettings.Write(writer);
                foreach (DocumentLine line in Lines)
                {
                    writer.WriteStartElement("Line");
                    foreach (string text in line.Texts) writer.WriteElementString("Text", text);
                    foreach (Image image in line.Images)
                    {
                        var png = new MemoryStream();
                        image.Save(png, ImageFormat.Png);
                        writer.WriteElementString("Image", Convert.ToBase64String(png.ToArray()));
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Reads a saved document whole and closes the file.
        /// </summary>
        public void Load(string path)
        {
            var xml = new XmlDocument();
            using (Stream stream = File.OpenRead(path)) xml.Load(stream);
            PrintWidth = SectionReport.Attribute(xml.DocumentElement, "PrintWidth", 0);
            PageSettings = new PageSettings();
            Lines.Clear();
            foreach (XmlNode node in xml.DocumentElement.ChildNodes)
            {
                if (node.Name == "PageSettings") PageSettings.Read((XmlElement)node);
                if (node.Name != "Line") continue;
                var line = new DocumentLine();
                foreach (XmlNode item in node.ChildNodes)
                {
                    if (item.Name == "Text") line.Texts.Add(item.InnerText);
                    if (item.Name == "Image") line.Images.Add(Image.FromStream(new MemoryStream(Convert.FromBase64String(item.InnerText))));
                }
                Lines.Add(line);
            }
        }
    }
}

namespace GrapeCity.ActiveReports.Document.Section
{
    public enum PageOrientation
    {
        Portrait,
        Landscape
    }

    /// <summary>
    /// In inches.
    /// </summary>
    public class Margins
    {
        public float Top = 1, Bottom = 1, Left = 1, Right = 1;
    }

    public class PageSettings
    {
        public Margins Margins = new Margins();
        public float Gutter;
        public bool MirrorMargins;
        public PageOrientation Orientation = PageOrientation.Portrait;
        public float PaperWidth = 8.5f;
        public float PaperHeight = 11f;

        internal PageSettings Clone()
        {
            var copy = (PageSettings)MemberwiseClone();
            copy.Margins = new Margins { Top = Margins.Top, Bottom = Margins.Bottom, Left = Margins.Left, Right = Margins.Right };
            return copy;
        }

        /// <summary>
        /// The attributes of a PageSettings element, in layouts and saved documents alike.
        /// </summary>
        internal void Read(XmlElement element)
        {
            Margins.Top = SectionReport.Attribute(element, "Top", Margins.Top);
            Margins.Bottom = SectionReport.Attribute(element, "Bottom", Margins.Bottom);
            Margins.Left = SectionReport.Attribute(element, "Left", Margins.Left);
            Margins.Right = SectionReport.Attribute(element, "Right", Margins.Right);
            Gutter = SectionReport.Attribute(element, "Gutter", Gutter);
            PaperWidth = SectionReport.Attribute(element, "PaperWidth", PaperWidth);
            PaperHeight = SectionReport.Attribute(element, "PaperHeight", PaperHeight);
            if (element.HasAttribute("Orientation")) Orientation = (PageOrientation)Enum.Parse(typeof(PageOrientation), element.GetAttribute("Orientation"));
            if (element.HasAttribute("MirrorMargins")) MirrorMargins = bool.Parse(element.GetAttribute("MirrorMargins"));
        }

        internal void Write(XmlWriter writer)
        {
            writer.WriteStartElement("PageSettings");
            writer.WriteAttributeString("Orientation", Orientation.ToString());
            writer.WriteAttributeString("MirrorMargins", MirrorMargins.ToString());
            string[] names = { "PaperWidth", "PaperHeight", "Top", "Bottom", "Left", "Right", "Gutter" };
            float[] values = { PaperWidth, PaperHeight, Margins.Top, Margins.Bottom, Margins.Left, Margins.Right, Gutter };
            for (int i = 0; i < names.Length; i++) writer.WriteAttributeString(names[i], values[i].ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
        }
    }
}
