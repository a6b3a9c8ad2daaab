// Stand-in for the GrapeCity ActiveReports section report model: sections and the four kinds of
// control that the viewer's layouts hold, read from the stand-in's own layout format.
using System;
using System.Collections.Generic;
using System.Xml;

namespace GrapeCity.ActiveReports.SectionReportModel
{
    public class SectionCollection : List<Section>
    {
        /// <summary>
        /// Null for a name that the layout lacks.
        /// </summary>
        public Section this[string name]
        {
            get { return Find(section => section.Name == name); }
        }
    }

    public class ControlCollection : List<ARControl>
    {
        /// <summary>
        /// Null for a name that the section lacks.
        /// </summary>
        public ARControl this[string name]
        {
            get { return Find(control => control.Name == name); }
        }
    }

    public class Section
    {
        public string Name;
        public readonly ControlCollection Controls = new ControlCollection();
    }

    public class Detail : Section
    {
        public event EventHandler Format;

        /// <summary>
        /// Only Label, TextBox, Picture and SubReport elements become controls, and any other
        /// element in a Detail is skipped; the library's layouts can also hold other kinds, such as
        /// lines and shapes.
        /// </summary>
        internal Detail(XmlElement element)
        {
            Name = element.GetAttribute("Name");
            foreach (XmlNode node in element.ChildNodes)
            {
                ARControl control = null;
                if (node.Name == "Label") control = new Label { Text = ((XmlElement)node).GetAttribute("Text") };
                if (node.Name == "TextBox") control = new TextBox { DataField = ((XmlElement)node).GetAttribute("DataField") };
                if (node.Name == "Picture") control = new Picture();
                if (node.Name == "SubReport")
                {
                    XmlAttribute reportName = node.Attributes["ReportName"];
                    control = new SubReport { ReportName = reportName == null ? null : reportName.Value };
                }
                if (control == null) continue;
                control.Name = ((XmlElement)node).GetAttribute("Name");
                Controls.Add(control);
            }
        }

        internal void OnFormat()
        {
            if (Format != null) Format(this, EventArgs.Empty);
        }
    }

    public class ARControl
    {
        public string Name;
        public bool Visible = true;
    }

    public class Label : ARControl
    {
        public string Text;
    }

    public class TextBox : ARControl
    {
        public string DataField;
        public object Value;
    }

    public class Picture : ARControl
    {
        public System.Drawing.Image Image;
    }

    public class SubReport : ARControl
    {
        public string ReportName;
        public SectionReport Report;
    }
}
