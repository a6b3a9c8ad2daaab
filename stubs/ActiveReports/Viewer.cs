// Stand-in for the GrapeCity ActiveReports Windows Forms viewer: a toolbar and the document's pages
// drawn as white sheets one under another. The sidebar and printing settings are only kept.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Document;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.Viewer.Common
{
    [Flags]
    public enum PrintingSettings
    {
        UseStandardDialog = 1,
        ShowPrintDialog = 2,
        ShowPrintProgressDialog = 4,
        UsePrintingThread = 8
    }
}

namespace GrapeCity.Viewer.Common.Model
{
    /// <summary>
    /// Only Continuous exists here, which is also the one way the stub lays out pages; the
    /// library's ViewType offers other modes, such as a single page.
    /// </summary>
    public enum ViewType
    {
        Continuous
    }
}

namespace GrapeCity.ActiveReports.Viewer.Win
{
    public class SidebarPanel
    {
        public ContextMenu ContextMenu;
        public int Width;
        public double Zoom;
        public bool Expanded;
        public string Text;
    }

    public class ViewerSidebar : SidebarPanel
    {
        public readonly SidebarPanel ParametersPanel = new SidebarPanel();
        public readonly SidebarPanel SearchPanel = new SidebarPanel();
        public readonly SidebarPanel ThumbnailsPanel = new SidebarPanel();
        public readonly SidebarPanel TocPanel = new SidebarPanel();
    }

    public class ViewerToolbar
    {
        public readonly ToolStrip ToolStrip = new ToolStrip();
    }

    public class Viewer : UserControl
    {
        private const float Dpi = 96;
        private const int Gap = 16;
        private readonly Panel pages = new Panel { Dock = DockStyle.Fill, AutoScroll = true, BackColor = SystemColors.AppWorkspace };
        private SectionDocument document;

        public readonly ViewerSidebar Sidebar = new ViewerSidebar();
        public readonly SidebarPanel TableOfContents = new SidebarPanel();
        public readonly ViewerToolbar Toolbar = new ViewerToolbar();
        public bool AnnotationDropDownVisible { get; set; }
        /// <summary>
        /// CurrentPage is only stored here and scrolls nothing; in the library's viewer, setting it
        /// shows that page.
        /// </summary>
        public int CurrentPage { get; set; }
        public int PreviewPages { get; set; }
        public PrintingSettings PrintingSettings { get; set; }
        public ViewType ViewType { get; set; }

        public Viewer()
        {
            pages.Paint += PaintPages;
            Controls.Add(pages);
            Controls.Add(Toolbar.ToolStrip);
        }

        public SectionDocument Document
        {
            get { return document; }
            set
            {
                document = value;
                SizeF size = document.PageSize;
                int count = document.Pages.Count;
                pages.AutoScrollMinSize = new Size((int)(size.Width * Dpi) + 2 * Gap, count * ((int)(size.Height * Dpi) + Gap) + Gap);
                pages.Invalidate();
            }
        }

        private void PaintPages(object sender, PaintEventArgs e)
        {
            if (document == null) return;
            int height = (int)(document.PageSize.Height * Dpi);
            List<List<DocumentLine>> lines = document.Pages;
            e.Graphics.TranslateTransform(pages.AutoScrollPosition.X + Gap, pages.AutoScrollPosition.Y);
            for (int page = 0; page < lines.Count; page++) document.DrawPage(e.Graphics, page, lines[page], Dpi, Gap + page * (height + Gap));
        }
    }
}
