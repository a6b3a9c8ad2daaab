// Stand-ins for the GrapeCity ActiveReports exporters: each writes the document's text in the
// simplest valid file of its format.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using GrapeCity.ActiveReports.Document;

namespace GrapeCity.ActiveReports.Export.Pdf.Section
{
    /// <summary>
    /// PDF 1.4 with the text in Helvetica, placed at the margins, one PDF page a page.
    /// </summary>
    public class PdfExport
    {
        /// <summary>
        /// Only each line's text reaches the PDF, one text run per line, with no wrapping at the
        /// right margin and no pictures; the library's PDF export draws the whole rendered page,
        /// pictures included.
        /// </summary>
        public void Export(SectionDocument document, string filePath)
        {
            SizeF size = document.PageSize;
            List<List<DocumentLine>> pages = document.Pages;
            var objects = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", "", "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>" };
            var kids = new StringBuilder();
            for (int page = 0; page < pages.Count; page++)
            {
                var content = new StringBuilder("BT /F1 10 Tf\n");
                float y = size.Height - document.PageSettings.Margins.Top;
                foreach (DocumentLine line in pages[page])
                {
                    content.AppendFormat(CultureInfo.InvariantCulture, "1 0 0 1 {0:0.##} {1:0.##} Tm ({2}) Tj\n",
                        document.LeftMargin(page) * 72, (y - 0.18f) * 72, line.Text.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)"));
                    y -= line.Height;
                }
                content.Append("ET");
                objects.Add("<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream");
                objects.Add(string.Format(CultureInfo.InvariantCulture, "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {0:0.##} {1:0.##}] /Resources << /Font << /F1 3 0 R >> >> /Contents {2} 0 R >>",
                    size.Width * 72, size.Height * 72, objects.Count));
                kids.Append(objects.Count + " 0 R ");
            }
            objects[1] = "<< /Type /Pages /Kids [" + kids + "] /Count " + pages.Count + " >>";

            // Characters outside Latin-1 turn into '?' through this encoding's default replacement
            // fallback, so they are lost from the text runs.
            Encoding latin1 = Encoding.GetEncoding("ISO-8859-1");
            using (var stream = new MemoryStream())
            {
                var offsets = new List<long>();
                byte[] head = latin1.GetBytes("%PDF-1.4\n");
                stream.Write(head, 0, head.Length);
                for (int i = 0; i < objects.Count; i++)
                {
                    offsets.Add(stream.Position);
                    byte[] bytes = latin1.GetBytes((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
                    stream.Write(bytes, 0, bytes.Length);
                }
                var tail = new StringBuilder("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
                foreach (long offset in offsets) tail.Append(offset.ToString("D10") + " 00000 n \n");
                tail.Append("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + stream.Position + "\n%%EOF\n");
                byte[] end = latin1.GetBytes(tail.ToString());
                stream.Write(end, 0, end.Length);
                File.WriteAllBytes(filePath, stream.ToArray());
            }
        }
    }
}

namespace GrapeCity.ActiveReports.Export.Word.Section
{
    public class RtfExport
    {
        /// <summary>
        /// Pictures are dropped and only line text with escaped braces, backslashes and non-ASCII
        /// characters is written; the library's RTF export keeps the report's pictures.
        /// </summary>
        public void Export(SectionDocument document, string filePath)
        {
            var rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}");
            SizeF size = document.PageSize;
            float[] twips = { size.Width, size.Height, document.LeftMargin(0), document.PageSettings.Margins.Right, document.PageSettings.Margins.Top, document.PageSettings.Margins.Bottom };
            rtf.AppendFormat(@"\paperw{0}\paperh{1}\margl{2}\margr{3}\margt{4}\margb{5}\f0\fs20" + "\n",
                System.Array.ConvertAll(twips, inches => (object)(int)(inches * 1440)));
            List<List<DocumentLine>> pages = document.Pages;
            for (int page = 0; page < pages.Count; page++)
            {
                if (page > 0) rtf.Append("\\page\n");
                foreach (DocumentLine line in pages[page])
                {
                    foreach (char c in line.Text)
                    {
                        if (c == '\\' || c == '{' || c == '}') rtf.Append('\\').Append(c);
                        else if (c > 127) rtf.Append("\\u" + (short)c + "?");
                        else rtf.Append(c);
                    }
                    rtf.Append("\\par\n");
                }
            }
            rtf.Append("}");
            File.WriteAllText(filePath, rtf.ToString(), Encoding.ASCII);
        }
    }
}

namespace GrapeCity.ActiveReports.Export.Html.Section
{
    public class HtmlExport
    {
        /// <summary>
        /// Each page becomes a div of plain paragraphs followed by a rule, without pictures, while
        /// the library's HTML export lays out the rendered page with its images.
        /// </summary>
        public void Export(SectionDocument document, string filePath)
        {
            var html = new StringBuilder("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title></title></head><body>\n");
            foreach (List<DocumentLine> page in document.Pages)
            {
                html.Append("<div>\n");
                foreach (DocumentLine line in page) html.Append("<p>" + WebUtility.HtmlEncode(line.Text) + "</p>\n");
                html.Append("</div>\n<hr>\n");
            }
            html.Append("</body></html>\n");
            File.WriteAllText(filePath, html.ToString(), new UTF8Encoding(false));
        }
    }
}

namespace GrapeCity.ActiveReports.Export.Xml.Section
{
    public class TextExport
    {
        public Encoding Encoding = Encoding.UTF8;

        public void Export(SectionDocument document, string filePath)
        {
            var text = new StringBuilder();
            foreach (DocumentLine line in document.Lines) text.AppendLine(line.Text);
            File.WriteAllText(filePath, text.ToString(), Encoding);
        }
    }
}

namespace GrapeCity.ActiveReports.Export.Image.Tiff.Section
{
    /// <summary>
    /// One TIFF frame with the pages drawn one under another (libgdiplus writes no multi-frame TIFF).
    /// </summary>
    public class TiffExport
    {
        public void Export(SectionDocument document, string filePath)
        {
            const float dpi = 96;
            SizeF size = document.PageSize;
            List<List<DocumentLine>> pages = document.Pages;
            int height = (int)(size.Height * dpi);
            using (var bitmap = new Bitmap((int)(size.Width * dpi), height * pages.Count))
            {
                bitmap.SetResolution(dpi, dpi);
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    for (int page = 0; page < pages.Count; page++) document.DrawPage(graphics, page, pages[page], dpi, page * height);
                }
                using (Stream stream = File.Create(filePath)) bitmap.Save(stream, ImageFormat.Tiff);
            }
        }
    }
}

namespace GrapeCity.ActiveReports.Export.Excel.Section
{
    /// <summary>
    /// SpreadsheetML 2003 XML: one row a line, one cell a value.
    /// </summary>
    public class XlsExport
    {
        public void Export(SectionDocument document, string filePath)
        {
            const string ss = "urn:schemas-microsoft-com:office:spreadsheet";
            using (XmlWriter writer = XmlWriter.Create(File.Create(filePath), new XmlWriterSettings { Indent = true, CloseOutput = true }))
            {
                writer.WriteProcessingInstruction("mso-application", "progid=\"Excel.Sheet\"");
                writer.WriteStartElement("Workbook", ss);
                writer.WriteAttributeString("xmlns", "ss", null, ss);
                writer.WriteStartElement("Worksheet", ss);
                writer.WriteAttributeString("Name", ss, "Sheet1");
                writer.WriteStartElement("Table", ss);
                foreach (DocumentLine line in document.Lines)
                {
                    writer.WriteStartElement("Row", ss);
                    foreach (string text in line.Texts)
                    {
                        writer.WriteStartElement("Cell", ss);
                        writer.WriteStartElement("Data", ss);
                        writer.WriteAttributeString("Type", ss, "String");
                        writer.WriteString(text);
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndDocument();
            }
        }
    }
}
