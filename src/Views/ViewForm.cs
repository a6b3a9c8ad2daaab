/*
 * Shows one SectionDocument in an ActiveReports viewer window inside an MDI parent and exports it
 * through a File > Save As submenu with seven formats. The constructor sets the thread culture,
 * binds the document and picks the starting save folder. On Load, captions are localized and a
 * Help button is appended to the viewer toolbar. Each format handler calls SaveDocument with its
 * filter and extension; SaveDocument shows a save dialog, runs the matching exporter and returns a
 * Result, which NotifyUser turns into a message box. After a save attempt that leaves an existing
 * file, the folder goes to regUTIL and the bare file name to user settings, to seed the next
 * dialog.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Resources;
using System.Globalization;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Document;
using ActiveReports_Viewer.Classes;
using ActiveReports_Viewer.Properties;
using ActiveReports_Viewer.Help;
using GrapeCity.ActiveReports.Export.Image.Tiff.Section;
using GrapeCity.ActiveReports.Export.Html.Section;
using GrapeCity.ActiveReports.Export.Excel.Section;
using GrapeCity.ActiveReports.Export.Xml.Section;
using GrapeCity.ActiveReports.Export.Word.Section;
using System.Text;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Export.Pdf.Section;

namespace ActiveReports_Viewer.Views
{
    public class ViewForm : Form
    {
        /// <summary>
        /// This is the document passed to every exporter; it is the same object the constructor
        /// gives to the viewer.
        /// </summary>
        private readonly SectionDocument doc;
        private GrapeCity.ActiveReports.Viewer.Win.Viewer arvMain;
        private MainMenu mnuMain;
        private MenuItem mnuFile;
        private MenuItem mnuSave;
        private MenuItem mnuRDF;
        private MenuItem mnuHTM;
        private MenuItem mnuPDF;
        private MenuItem mnuRTF;
        private MenuItem mnuTIF;
        private MenuItem mnuTXT;
        private MenuItem mnuXLS;
        private System.ComponentModel.IContainer components;
        private ImageList imageList;
        /// <summary>
        /// Supplies the reports directory and reads and writes the last folder used for saving.
        /// </summary>
        private readonly regUTIL m_regUtil;
        private readonly ResourceManager resourceManager = new ResourceManager("ActiveReports_Viewer.Properties.Resources", System.Reflection.Assembly.GetExecutingAssembly());
        /// <summary>
        /// These fields start as English defaults; LoadResources replaces the non-readonly ones.
        /// The readonly ones, the dialog title and the file filters, stay as written.
        /// </summary>
        private string m_file_not_found = "(file not found)";
        private string m_warning = "Warning";
        private string m_ok = "OK";
        private string m_cancel = "Cancel";
        private string m_help = "Help";
        private readonly string m_save = "Save";
        private readonly string m_html = "HTML Files (*.html)|*.html";
        private string m_overwrite = "Overwrite existing file?";
        private readonly string m_pdf = "PDF Files (*.pdf)|*.pdf";
        private readonly string m_rdf = "Documents (*.rdf)|*.rdf";
        private readonly string m_rtf = "RTF Files (*.rtf)|*.rtf";
        private readonly string m_tiff = "TIFF Files (*.tif)|*.tif";
        private readonly string m_txt = "Text Files (*.txt)|*.txt";
        private readonly string m_xls = "Excel Files (*.xls)|*.xls";
        /// <summary>
        /// Initial directory of every save dialog; SaveDocument updates it after a save attempt
        /// that leaves an existing file.
        /// </summary>
        private string m_folder = "";

        public ViewForm(SectionDocument inn_doc, Form parentForm, string name, string innFolder)
        {
            InitializeComponent();
            m_regUtil = new regUTIL();
            // The culture is rebuilt from the current LCID and assigned to both the UI and the
            // formatting culture, so ResourceManager lookups and formatting use the same language.
            CultureInfo culture = new CultureInfo(Thread.CurrentThread.CurrentCulture.LCID);
            Thread.CurrentThread.CurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
            arvMain.Document = inn_doc;
            MdiParent = parentForm;
            // The stored last path is preferred; the ?? falls back to innFolder only on null, so
            // an empty string from GetLastPath is kept.
            m_folder = m_regUtil.GetLastPath() ?? innFolder;
            doc = inn_doc;
            Text = name;
        }

        private string GetReportsDirectory()
        {
            return m_regUtil.GetReportsDirectory();
        }

        public string GetLastPath()
        {
            return m_regUtil.GetLastPath();
        }

        public bool SetLastPath(string value)
        {
            return m_regUtil.SetLastPath(value);
        }

        /// <summary>
        /// Creates a TMP subfolder under the reports directory on demand, and returns the reports
        /// directory itself if the subfolder still does not exist afterwards.
        /// </summary>
        private string GetTmpDirectory()
        {
            string tmpDir = GetReportsDirectory() + "\\TMP";
            if (!Directory.Exists(tmpDir))
            {
                Directory.CreateDirectory(tmpDir);
            }

            if (!Directory.Exists(tmpDir))
            {
                tmpDir = GetReportsDirectory();
            }

            return tmpDir;
        }

        /// <summary>
        /// This works the same way as GetTmpDirectory, using an XML subfolder.
        /// </summary>
        private string GetXmlDirectory()
        {
            string xmlDir = GetReportsDirectory() + "\\XML";
            if (!Directory.Exists(xmlDir))
            {
                Directory.CreateDirectory(xmlDir);
            }

            if (!Directory.Exists(xmlDir))
            {
                xmlDir = GetReportsDirectory();
            }

            return xmlDir;
        }

        /// <summary>
        /// Replaces each character that is invalid in a file name with an underscore, collapses
        /// runs of underscores, and trims underscores and then whitespace from both ends. For
        /// example, "a&lt;&gt;:b" becomes "a___b" and then "a_b".
        /// </summary>
        private string ReplaceBadChars(string filename)
        {
            string file = filename;
            char[] invalidChars = Path.GetInvalidFileNameChars();
            foreach (char invalidChar in invalidChars)
            {
                file = file.Replace(invalidChar, '_');
            }

            file = file.Replace("_____", "_");
            file = file.Replace("____", "_");
            file = file.Replace("___", "_");
            file = file.Replace("__", "_");
            file = file.Trim('_');
            file = file.Trim();

            return file;
        }

        /// <summary>
        /// Falls back to the given English text whenever the lookup returns null or an empty
        /// string, so a missing key never blanks a caption.
        /// </summary>
        private string ReadResource(string ids, string text)
        {
            string temp = resourceManager.GetString(ids);
            if (string.IsNullOrEmpty(temp))
            {
                return text;
            }

            return temp;
        }

        /// <summary>
        /// Called from OnViewLoad, after InitializeComponent has applied the designer resources, so
        /// these values override the captions set there.
        /// </summary>
        private void LoadResources()
        {
            m_file_not_found = ReadResource("file_not_found", "(file not found)");
            m_warning = ReadResource("warning", "Warning");
            m_ok = ReadResource("ok", "OK");
            m_cancel = ReadResource("cancel", "Cancel");
            m_help = ReadResource("help", "Help");
            m_overwrite = ReadResource("overwrite", "Overwrite existing file?");
            mnuFile.Text = ReadResource("mnuFile", "&File");
            mnuSave.Text = ReadResource("mnuSave", "&Save As");
            mnuRDF.Text = ReadResource("mnuRDF", "Report Document Format (RDF)");
            mnuHTM.Text = ReadResource("mnuHTM", "HTML Format (HTML)");
            mnuPDF.Text = ReadResource("mnuPDF", "Portable Document Format (PDF)");
            mnuRTF.Text = ReadResource("mnuRTF", "Rich Text Format (RTF)");
            mnuTIF.Text = ReadResource("mnuTIF", "TIFF Format (TIF)");
            mnuTXT.Text = ReadResource("mnuTXT", "Text Format (TXT)");
            mnuXLS.Text = ReadResource("mnuXLS", "Microsoft Excel Format (XLS)");
            arvMain.TableOfContents.Text = ReadResource("contents", "Contents");
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Only managed components held in components are released here; the viewer is disposed
            // as a child control by base.Dispose.
            if (disposing)
            {
                if (components != null) components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewForm));
            this.arvMain = new GrapeCity.ActiveReports.Viewer.Win.Viewer();
            this.mnuMain = new global::System.Windows.Forms.MainMenu(this.components);
            this.mnuFile = new global::System.Windows.Forms.MenuItem();
            this.mnuSave = new global::System.Windows.Forms.MenuItem();
            this.mnuRDF = new global::System.Windows.Forms.MenuItem();
            this.mnuPDF = new global::System.Windows.Forms.MenuItem();
            this.mnuHTM = new global::System.Windows.Forms.MenuItem();
            this.mnuRTF = new global::System.Windows.Forms.MenuItem();
            this.mnuTXT = new global::System.Windows.Forms.MenuItem();
            this.mnuTIF = new global::System.Windows.Forms.MenuItem();
            this.mnuXLS = new global::System.Windows.Forms.MenuItem();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // arvMain
            // 
            this.arvMain.AnnotationDropDownVisible = true;
            this.arvMain.BackColor = global::System.Drawing.SystemColors.Control;
            this.arvMain.CurrentPage = 0;
            resources.ApplyResources(this.arvMain, "arvMain");
            this.arvMain.Name = "arvMain";
            this.arvMain.PreviewPages = 0;
            this.arvMain.PrintingSettings = GrapeCity.Viewer.Common.PrintingSettings.UseStandardDialog
                | GrapeCity.Viewer.Common.PrintingSettings.ShowPrintDialog
                | GrapeCity.Viewer.Common.PrintingSettings.ShowPrintProgressDialog
                | GrapeCity.Viewer.Common.PrintingSettings.UsePrintingThread;
            this.arvMain.Sidebar.ParametersPanel.ContextMenu = null;
            this.arvMain.Sidebar.ParametersPanel.Width = 200;
            this.arvMain.Sidebar.SearchPanel.ContextMenu = null;
            this.arvMain.Sidebar.SearchPanel.Width = 200;
            this.arvMain.Sidebar.ThumbnailsPanel.ContextMenu = null;
            this.arvMain.Sidebar.ThumbnailsPanel.Width = 200;
            this.arvMain.Sidebar.ThumbnailsPanel.Zoom = 0.1D;
            this.arvMain.Sidebar.TocPanel.ContextMenu = null;
            this.arvMain.Sidebar.TocPanel.Expanded = true;
            this.arvMain.Sidebar.TocPanel.Text = "Contents";
            this.arvMain.Sidebar.TocPanel.Width = 200;
            this.arvMain.Sidebar.Width = 200;
            this.arvMain.ViewType = ViewType.Continuous;
            // 
            // mnuMain
            // 
            this.mnuMain.MenuItems.AddRange(new global::System.Windows.Forms.MenuItem[] {
            this.mnuFile});
            // 
            // mnuFile
            // 
            this.mnuFile.Index = 0;
            this.mnuFile.MenuItems.AddRange(new global::System.Windows.Forms.MenuItem[] {
            this.mnuSave});
            this.mnuFile.MergeType = System.Windows.Forms.MenuMerge.MergeItems;
            resources.ApplyResources(this.mnuFile, "mnuFile");
            // 
            // mnuSave
            // 
            this.mnuSave.Index = 0;
            this.mnuSave.MenuItems.AddRange(new global::System.Windows.Forms.MenuItem[] {
            this.mnuRDF,
            this.mnuPDF,
            this.mnuHTM,
            this.mnuRTF,
            this.mnuTXT,
            this.mnuTIF,
            this.mnuXLS});
            this.mnuSave.MergeOrder = 1;
            resources.ApplyResources(this.mnuSave, "mnuSave");
            // 
            // mnuRDF
            // 
            this.mnuRDF.Index = 0;
            resources.ApplyResources(this.mnuRDF, "mnuRDF");
            this.mnuRDF.Click += new System.EventHandler(this.menuRDF_Click);
            // 
            // mnuPDF
            // 
            this.mnuPDF.Index = 1;
            resources.ApplyResources(this.mnuPDF, "mnuPDF");
            this.mnuPDF.Click += new System.EventHandler(this.menuPDF_Click);
            // 
            // mnuHTM
            // 
            this.mnuHTM.Index = 2;
            resources.ApplyResources(this.mnuHTM, "mnuHTM");
            this.mnuHTM.Click += new System.EventHandler(this.menuHTM_Click);
            // 
            // mnuRTF
            // 
            this.mnuRTF.Index = 3;
            resources.ApplyResources(this.mnuRTF, "mnuRTF");
            this.mnuRTF.Click += new System.EventHandler(this.menuRTF_Click);
            // 
            // mnuTXT
            // 
            this.mnuTXT.Index = 4;
            resources.ApplyResources(this.mnuTXT, "mnuTXT");
            this.mnuTXT.Click += new System.EventHandler(this.menuTXT_Click);
            // 
            // mnuTIF
            // 
            this.mnuTIF.Index = 5;
            resources.ApplyResources(this.mnuTIF, "mnuTIF");
            this.mnuTIF.Click += new System.EventHandler(this.menuTIF_Click);
            // 
            // mnuXLS
            // 
            this.mnuXLS.Index = 6;
            resources.ApplyResources(this.mnuXLS, "mnuXLS");
            this.mnuXLS.Click += new System.EventHandler(this.menuXLS_Click);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((global::System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = global::System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "help.ico");
            // 
            // ViewForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.arvMain);
            this.Menu = this.mnuMain;
            this.Name = "ViewForm";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.OnViewLoad);
            this.ResumeLayout(false);
        }
        #endregion
        #region Event Handlers

        /// <summary>
        /// Only an IOException is reported in a message box; the ArgumentException or
        /// SystemException that HelpBrowser can throw propagate out of the click handler.
        /// </summary>
        private void arViewer_HelpClick(object sender, EventArgs e)
        {
            try
            {
                DoHELP();
            }
            catch (IOException failure)
            {
                MessageBox.Show(this, failure.ToString());
            }
        }

        private bool OverwriteTheFile(string filename)
        {
            DialogResult userAnswer = MessageBox.Show(this, m_overwrite, filename, MessageBoxButtons.YesNo);
            return (userAnswer == DialogResult.Yes);
        }

        private void DoHELP()
        {
            // This topic path is resolved under the help folder's Content subfolder.
            HelpBrowser.Show("Machine/ActiveReports_Viewer_Report_Window.htm");
        }

        private void ShowSavedMessage()
        {
            if (resourceManager != null)
            {
                // The message text is localized with an English fallback, while the caption uses
                // the fixed m_save title.
                MessageBox.Show(ReadResource("FileSavedMessage", "File Saved"), m_save, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void ShowFailedSaveMessage(string msg)
        {
            MessageBox.Show(msg, m_save, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// "cancelled" is the error SaveDocument returns when the dialog is dismissed, so a cancel
        /// shows no message; any other failure shows its error text.
        /// </summary>
        private void NotifyUser(Result result)
        {
            if (result.IsSuccess)
            {
                ShowSavedMessage();
            }
            else if (result.IsFailure && !result.Error.Equals("cancelled"))
            {
                ShowFailedSaveMessage(result.Error);
            }
        }

        private void menuRDF_Click(object sender, EventArgs e)
        {
            // Each handler passes the window caption, set from the constructor's name, as the
            // fallback file name and the format's bare extension as the default.
            Result result = SaveDocument(m_save, ExportType.Rdf, m_rdf, m_folder, Text, "rdf", doc);
            NotifyUser(result);
        }

        private void menuPDF_Click(object sender, EventArgs e)
        {
            Result result = SaveDocument(m_save, ExportType.Pdf, m_pdf, m_folder, Text, "pdf", doc);
            NotifyUser(result);
        }

        private void menuHTM_Click(object sender, EventArgs e)
        {
            Result result = SaveDocument(m_save, ExportType.Html, m_html, m_folder, Text, "htm", doc);
            NotifyUser(result);
        }

        private void menuRTF_Click(object sender, EventArgs e)
        {
            Result result = SaveDocument(m_save, ExportType.Rtf, m_rtf, m_folder, Text, "rtf", doc);
            NotifyUser(result);
        }

        private void menuTXT_Click(object sender, EventArgs e)
        {
            Result result = SaveDocument(m_save, ExportType.Text, m_txt, m_folder, Text, "txt", doc);
            NotifyUser(result);
        }

        private void menuTIF_Click(object sender, EventArgs e)
        {
            Result result = SaveDocument(m_save, ExportType.Tiff, m_tiff, m_folder, Text, "tif", doc);
            NotifyUser(result);
        }

        private void menuXLS_Click(object sender, EventArgs e)
        {
            Result result = SaveDocument(m_save, ExportType.Excel, m_xls, m_folder, Text, "xls", doc);
            NotifyUser(result);
        }

        /// <summary>
        /// Resources are applied here rather than in the constructor, so they run once the form and
        /// its viewer toolbar exist. The Help button uses the first image in imageList.
        /// </summary>
        private void OnViewLoad(object sender, EventArgs e)
        {
            LoadResources();
            arvMain.Toolbar.ToolStrip.Items.Add(m_help, imageList.Images[0], arViewer_HelpClick);
            WindowState = FormWindowState.Maximized;
        }
        #endregion
        #region Private methods

        private Result SaveDocument(string title,
            ExportType exportType,
            string filter,
            string directory,
            string filename,
            string defaultExtension,
            SectionDocument document)
        {
            // Settings.Default is a single shared instance, so the last name saved from any viewer
            // window is suggested in all of them, ahead of this window's caption.
            string file = !string.IsNullOrEmpty(Settings.Default.LastFileName) ? Settings.Default.LastFileName : filename;
            try
            {
                using (SaveFileDialog dialog = new SaveFileDialog())
                {
                    dialog.Title = title;
                    dialog.Filter = filter;
                    dialog.InitialDirectory = directory;
                    // Characters that are illegal in a file name would make the dialog reject the
                    // initial name, so they are replaced first.
                    dialog.FileName = ReplaceBadChars(file);
                    dialog.DefaultExt = defaultExtension;
                    dialog.AddExtension = true;
                    // Any result other than OK is reported as the "cancelled" failure, which
                    // NotifyUser keeps silent.
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        file = dialog.FileName;
                        switch (exportType)
                        {
                            case ExportType.Tiff:
                                var tiff = new TiffExport();
                                tiff.Export(document, file);
                                break;
                            case ExportType.Pdf:
                                var pdf = new PdfExport();
                                pdf.Export(document, file);
                                break;
                            case ExportType.Html:
                                var html = new HtmlExport();
                                html.Export(document, file);
                                break;
                            case ExportType.Rtf:
                                var rtf = new RtfExport();
                                rtf.Export(document, file);
                                break;
                            case ExportType.Excel:
                                var xls = new XlsExport();
                                xls.Export(document, file);
                                break;
                            case ExportType.Text:
                                var txt = new TextExport();
                                // Text export is written as UTF-8, so non-ASCII report text is
                                // kept.
                                txt.Encoding = Encoding.UTF8;
                                txt.Export(document, file);
                                break;
                            case ExportType.Rdf:
                                // RDF is written with the viewer's Document.Save instead of an
                                // exporter, so it keeps the native report document format.
                                arvMain.Document.Save(file);
                                break;
                        }
                    }
                    else
                    {
                        return Result.Fail("cancelled");
                    }
                }
            }
            catch (Exception failure)
            {
                // The inner exception's message is preferred when it is non-empty, so a wrapped
                // exporter error shows its underlying cause.
                return Result.Fail(!string.IsNullOrEmpty(failure.InnerException?.Message)
                        ? failure.InnerException.Message
                        : failure.Message);
            }
            finally
            {
                // This runs after success, cancel and failure alike. It records state only when
                // file names an existing file, so a failed export that wrote nothing changes
                // neither the folder nor the name.
                if (!string.IsNullOrEmpty(file) && File.Exists(file))
                {
                    m_folder = Path.GetDirectoryName(file);
                    m_regUtil.SetLastPath(m_folder);
                    // Only the name without its extension is kept. For example, after saving
                    // Out\Sales.pdf, a later XLS save opens in Out and proposes "Sales", and the
                    // dialog adds the xls extension.
                    Settings.Default.LastFileName = Path.GetFileNameWithoutExtension(file);
                    Settings.Default.Save();
                }
            }
            return Result.Ok();
        }
        #endregion
    }
}
