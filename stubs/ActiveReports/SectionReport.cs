// Stand-in for the GrapeCity ActiveReports report engine, which no package registry here serves: only
// the types and members that the viewer calls. A layout (.rpx) is a small XML format of this stand-in's
// own, described in the README; Run() fills the Detail sections from the XML data, one line a record.
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports
{
    public class ReportException : Exception
    {
        public ReportException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public class SectionReport
    {
        public PageSettings PageSettings = new PageSettings();
        public float PrintWidth = 6.5f;
        public object DataSource;
        public readonly SectionCollection Sections = new SectionCollection();
        public SectionDocument Document { get; private set; }

        /// <summary>
        /// Reads a layout; a layout that is not well-formed throws ReportException.
        /// </summary>
        public void LoadLayout(XmlReader reader)
        {
            var xml = new XmlDocument();
            try
            {
                xml.Load(reader);
            }
            catch (XmlException ex)
            {
                throw new ReportException(ex.Message, ex);
            }

            PrintWidth = Attribute(xml.DocumentElement, "PrintWidth", PrintWidth);
            foreach (XmlNode node in xml.DocumentElement.ChildNodes)
            {
                var element = node as XmlElement;
                if (element == null) continue;
                if (element.Name == "PageSettings") PageSettings.Read(element);
                if (element.Name == "XMLDataSource")
                {
                    DataSource = new XMLDataSource { FileURL = element.GetAttribute("FileURL"), RecordsetPattern = element.GetAttribute("RecordsetPattern") };
                }
                if (element.Name == "Detail") Sections.Add(new Detail(element));
            }
        }

        /// <summary>
        /// Gives each record of the data source one line of the visible controls' values, with the
        /// lines of its subreports in place. A data file that can't be read throws ReportException.
        /// </summary>
        public void Run()
        {
            Document = new SectionDocument { PageSettings = PageSettings.Clone(), PrintWidth = PrintWidth };
            var source = DataSource as XMLDataSource;
            if (source == null) return;

            try
            {
                var data = new XmlDocument();
                using (Stream stream = File.OpenRead(source.FileURL)) data.Load(stream);
                foreach (XmlNode record in data.SelectNodes(source.RecordsetPattern))
                {
                    foreach (Section section in Sections)
                    {
                        var detail = section as Detail;
                        if (detail != null) Print(detail, record);
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is XmlException || ex is System.Xml.XPath.XPathException)
            {
                throw new ReportException(ex.Message, ex);
            }
        }

        private void Print(Detail detail, XmlNode record)
        {
            foreach (ARControl control in detail.Controls)
            {
                var textBox = control as TextBox;
                if (textBox != null && !string.IsNullOrEmpty(textBox.DataField))
                {
                    XmlNode field = record.SelectSingleNode(textBox.DataField);
                    textBox.Value = field == null ? null : field.InnerText;
                }
            }

            detail.OnFormat();

            var line = new DocumentLine();
            foreach (ARControl control in detail.Controls)
            {
                if (!control.Visible) continue;
                if (control is Label) line.Texts.Add(((Label)control).Text);
                if (control is TextBox && ((TextBox)control).Value != null) line.Texts.Add(((TextBox)control).Value.ToString());
                if (control is Picture && ((Picture)control).Image != null) line.Images.Add(((Picture)control).Image);
                var subReport = control as SubReport;
                if (subReport != null && subReport.Report != null)
                {
                    if (!line.IsEmpty) Document.Lines.Add(line);
                    line = new DocumentLine();
                    subReport.Report.Run();
                    Document.Lines.AddRange(subReport.Report.Document.Lines);
                }
            }

            if (!line.IsEmpty) Document.Lines.Add(line);
        }

        internal static float Attribute(XmlElement element, string name, float value)
        {
            string text = element.GetAttribute(name);
            return text.Length > 0 ? float.Parse(text, CultureInfo.InvariantCulture) : value;
        }
    }
}

namespace GrapeCity.ActiveReports.Data
{
    public class XMLDataSource
    {
        public string FileURL = "";
        public string RecordsetPattern = "";
    }
}
