/*
 * Shows a modal dialog that lists report template files from folders under the reports directory.
 * The user can tick which groups to run, pick one template per group, edit each group's margins,
 * and optionally name a custom report file and an XML output path. The constructor stores the
 * settings object and flags, builds the controls and loads localized strings. The Load handler
 * restores ticks and selections, fills the four combo boxes and applies the enabling rules.
 * Check-box handlers keep the single-side group exclusive of the single-sheet and panel groups, OK
 * copies every choice into m_regData, and the margin buttons write margins into m_regData at once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using System.Resources;
using System.Threading;
using System.Reflection;
using ActiveReports_Viewer.Classes;

namespace ActiveReports_Viewer.Views
{
    public class RunDialog : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;

        private Button bttnCANCEL;
        private Button bttnOK;
        private GroupBox rBOX;
        private ComboBox use_COMBO;
        private ComboBox prt_COMBO;
        private ComboBox sht_COMBO;
        private CheckBox use_CHECK;
        private CheckBox prt_CHECK;
        private CheckBox sht_CHECK;
        private GroupBox xBOX;
        private Button xml_SELECT;
        private TextBox xml_EDIT;
        private OpenFileDialog openFileDialog;
        private CheckBox xml_CHECK;

        /// <summary>
        /// Holds full file paths parallel to sht_COMBO.Items: entry i is the file shown at combo
        /// index i, so the combo can show a stripped name while OK still saves the real path.
        /// prt_LIST, sst_LIST and use_LIST follow the same rule for their combos.
        /// </summary>
        private ArrayList sht_LIST;
        private ArrayList prt_LIST;

        private Button bttnHelp;
        private ImageList imageList1;
        private ImageList imageList2;
        private Button sht_MARGINS;
        private Button use_MARGINS;
        private Button prt_MARGINS;
        private ToolTip toolTip;
        private ToolTip toolTip1;
        private readonly ArrayList sst_LIST;
        private readonly ArrayList use_LIST;

        /// <summary>
        /// Settings read in RunDialog_Load and written by bttnOK_Click and the four margin
        /// handlers; rd holds the ticks and texts, rr holds the lists consumed in run mode.
        /// </summary>
        public RegDATA m_regData;
        public regUTIL m_regUtil;
        /// <summary>
        /// When set, Load clears and disables the XML and custom-report controls, seeding the XML
        /// text from the first rr.x entry instead.
        /// </summary>
        private readonly bool m_regRun;
        /// <summary>
        /// When set, the single-side group is always unticked and disabled, both on load and when
        /// OK saves.
        /// </summary>
        private readonly bool m_nestingOnly;

        private TextBox rpx_EDIT;
        private CheckBox rpx_CHECK;
        private Button rpx_SELECT;
        private Button sst_MARGINS;
        private ComboBox sst_COMBO;
        private CheckBox sst_CHECK;
        /// <summary>
        /// Only picks the default entry of the single-sheet combo when it has two or more items:
        /// index 0 when set, index 1 otherwise.
        /// </summary>
        private readonly bool m_atp;

        /// <summary>
        /// Built-in English texts, used whenever LoadResources finds no localized value for the
        /// key.
        /// </summary>
        private string m_file_not_found = "(file not found)";
        private string m_warning = "Warning";
        private string m_select = "Select...";
        private string m_margins = "Margins...";
        private string m_ok = "OK";
        private string m_cancel = "Cancel";
        private string m_help = "Help";
        private string m_rpx = "RPX Files (*.rpx)|*.rpx";
        private string m_xml = "XML Files (*.xml)|*.xml";

        /// <summary>
        /// Text swapped into xml_EDIT by XML_CHECK_CheckedChanged in run mode; Load replaces both
        /// values only when the first rr.x entry is not blank.
        /// </summary>
        private string m_RegRun_Folder = "x";
        private string m_RegRun_File = "t";
        private string m_open = "Open";

        public RunDialog(bool atp, bool regRun, bool nestingOnly, RegDATA regData)
        {
            sht_LIST = new ArrayList();
            prt_LIST = new ArrayList();
            sst_LIST = new ArrayList();
            use_LIST = new ArrayList();
            m_regData = new RegDATA();
            m_regUtil = new regUTIL();
            m_atp = atp;
            m_regRun = regRun;
            m_nestingOnly = nestingOnly;
            m_regData = regData;

            // Rebuilds the culture from the current LCID and applies it as both UI and formatting
            // culture, so resource lookups in InitializeComponent and LoadResources follow the
            // regional culture.
            System.Globalization.CultureInfo c = new System.Globalization.CultureInfo(System.Threading.Thread.CurrentThread.CurrentCulture.LCID);
            System.Threading.Thread.CurrentThread.CurrentUICulture = c;
            System.Threading.Thread.CurrentThread.CurrentCulture = c;

            // Controls must exist before Load runs; LoadResources only fills the string fields,
            // which RunDialog_Load later uses for tool tips and file dialogs.
            InitializeComponent();
            LoadResources();
        }

        string GetReportsDirectory()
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
        /// Returns the TMP subfolder, creating it on demand; if the folder still does not exist
        /// after the create call, the reports directory itself is returned.
        /// </summary>
        string GetTmpDirectory()
        {
            string str = GetReportsDirectory() + @"\TMP";
            if (!Directory.Exists(str))
            {
                Directory.CreateDirectory(str);
            }
            if (!Directory.Exists(str))
            {
                str = GetReportsDirectory();
            }
            return str;
        }

        /// <summary>
        /// Same pattern as GetTmpDirectory for the XML subfolder, which is the default start folder
        /// and prefix for XML output paths.
        /// </summary>
        string GetXmlDirectory()
        {
            string str = GetReportsDirectory() + @"\XML";
            if (!Directory.Exists(str))
            {
                Directory.CreateDirectory(str);
            }
            if (!Directory.Exists(str))
            {
                str = GetReportsDirectory();
            }
            return str;
        }

        /// <summary>
        /// A null or empty resource value falls back to the given default, so a missing key never
        /// leaves a blank caption.
        /// </summary>
        private string ReadResource(ResourceManager rm, string ids, string text)
        {
            string value = rm.GetString(ids);
            if ((value != null) && (value.Length > 0))
            {
                return value;
            }
            return text;
        }

        /// <summary>
        /// Adds the prefix folder only to a bare name and the suffix only when no extension exists.
        /// Example with prefix "C:\R\XML" and suffix ".xml": "job1" gives "C:\R\XML\job1.xml",
        /// while "D:\a\job1.txt" is returned as is. An empty prefix leaves a bare name without a
        /// folder.
        /// </summary>
        public string Add_Prefix_Suffix(string filename, string prefix, string suffix)
        {
            string name;
            if ((System.IO.Path.GetDirectoryName(filename).Length == 0) && (prefix.Length > 0))
            {
                name = prefix + "\\" + filename;
            }
            else
            {
                name = filename;
            }
            if (System.IO.Path.HasExtension(name) == false)
            {
                name = name + suffix;
            }
            return name;
        }

        /// <summary>
        /// The leading '-' test runs first, so "-Draft [s]" is type 0; then "[s]", "[p]" and "[ss]"
        /// are searched anywhere in the name. "[ss]" does not contain "[s]", so "Side [ss]" is -3
        /// and an unmarked "Plain" is -1.
        /// </summary>
        int Report_Type(string report_name) // rpt type code (0 = '-', 1 = '[s]', 2 = '[p]', -3 = '[ss]', -1 = other)
        {
            string name = System.IO.Path.GetFileNameWithoutExtension(report_name);

            if (name.Length > 0)
            {
                if (name[0] == '-')
                {
                    return 0;
                }
            }

            if (name.Contains(@"[s]")) // single page TMPL
            {
                return 1;
            }

            if (name.Contains(@"[p]")) // multiple page PANEL
            {
                return 2;
            }
            if (name.Contains(@"[ss]")) // single side page TMPL
            {
                return -3;
            }
            return -1;
        }

        /// <summary>
        /// Strips the marker found by Report_Type and trims the ends. "Cover [s]" gives "Cover",
        /// and "-Draft" gives "Draft". "Plan [p] A" gives "Plan  A", keeping the inner double
        /// space. An unmarked name (-1) comes back unchanged, so callers pass names already
        /// stripped of folder and extension.
        /// </summary>
        string Report_SubName(string report_name) // name without type code
        {
            int report_type = Report_Type(report_name);
            string name = System.IO.Path.GetFileNameWithoutExtension(report_name);
            string subname = report_name;

            if (report_type == 0)
            {
                subname = name.Remove(0, 1).Trim();
                return subname;
            }
            if (report_type == 1)
            {
                int index = name.IndexOf(@"[s]");
                if (index >= 0)
                {
                    subname = name.Remove(index, 3).Trim();
                    return subname;
                }
            }
            if (report_type == 2)
            {
                int index = name.IndexOf(@"[p]");
                if (index >= 0)
                {
                    subname = name.Remove(index, 3).Trim();
                    return subname;
                }
            }
            if (report_type == -3)
            {
                int index = name.IndexOf(@"[ss]");
                if (index >= 0)
                {
                    subname = name.Remove(index, 4).Trim();
                    return subname;
                }
            }
            return subname;
        }


        /// <summary>
        /// Lists NST\*.rpx in the order Directory.GetFiles returns them and keeps single-sheet
        /// ([s]) and unmarked files. It adds the stripped name to the combo and the full path to
        /// sht_LIST at the same index. With no matches the group is unticked and disabled;
        /// unticking fires SHT_CHECK_CheckedChanged, which recomputes the OK button.
        /// </summary>
        void Load_SHT_Combo()
        {
            sht_LIST.Clear();
            sht_COMBO.Items.Clear();

            String nst_dir = GetReportsDirectory() + @"\NST";
            if (Directory.Exists(nst_dir))
            {
                string[] nst_file_list = Directory.GetFiles(nst_dir, "*.rpx");
                foreach (string nst_file_name in nst_file_list)
                {
                    string name = System.IO.Path.GetFileNameWithoutExtension(nst_file_name);
                    if (name.Length > 0)
                    {
                        int report_type = Report_Type(name);
                        if ((report_type == 1) || (report_type == -1))
                        {
                            string subname = Report_SubName(name);
                            sht_COMBO.Items.Add(subname);
                            sht_LIST.Add(nst_file_name);
                        }
                    }
                }
            }

            if (sht_COMBO.Items.Count > 1)
            {
                if (m_atp)
                {
                    sht_COMBO.SelectedIndex = 0;
                }
                else
                {
                    sht_COMBO.SelectedIndex = 1;
                }
            }
            else if (sht_COMBO.Items.Count > 0)
            {
                sht_COMBO.SelectedIndex = 0;
            }
            else
            {
                sht_CHECK.Checked = false;
                sht_COMBO.Enabled = false;
                sht_CHECK.Enabled = false;
            }
        }

        /// <summary>
        /// Same scheme as Load_SHT_Combo over the NPL folder, keeping panel ([p]) and unmarked
        /// files; the first entry is the default.
        /// </summary>
        void Load_PRT_Combo()
        {
            prt_LIST.Clear();
            prt_COMBO.Items.Clear();

            String npl_dir = GetReportsDirectory() + @"\NPL";
            if (Directory.Exists(npl_dir))
            {
                string[] npl_file_list = Directory.GetFiles(npl_dir, "*.rpx");
                foreach (string npl_file_name in npl_file_list)
                {
                    string name = System.IO.Path.GetFileNameWithoutExtension(npl_file_name);
                    if (name.Length > 0)
                    {
                        int report_type = Report_Type(name);
                        if ((report_type == 2) || (report_type == -1))
                        {
                            string subname = Report_SubName(name);
                            prt_COMBO.Items.Add(subname);
                            prt_LIST.Add(npl_file_name);
                        }
                    }
                }
            }

            if (prt_COMBO.Items.Count > 0)
            {
                prt_COMBO.SelectedIndex = 0;
            }
            else
            {
                prt_CHECK.Checked = false;
                prt_COMBO.Enabled = false;
                prt_CHECK.Enabled = false;
            }
        }

        /// <summary>
        /// Same scheme over the SST folder, keeping single-side ([ss]) and unmarked files.
        /// </summary>
        void Load_SST_Combo()
        {
            sst_LIST.Clear();
            sst_COMBO.Items.Clear();

            String sst_dir = GetReportsDirectory() + @"\SST";

            if (Directory.Exists(sst_dir))
            {
                string[] sst_file_list = Directory.GetFiles(sst_dir, "*.rpx");
                foreach (string sst_file_name in sst_file_list)
                {
                    string name = System.IO.Path.GetFileNameWithoutExtension(sst_file_name);
                    if (name.Length > 0)
                    {
                        int report_type = Report_Type(name);
                        if ((report_type == -3) || (report_type == -1))
                        {
                            string subname = Report_SubName(name);
                            sst_COMBO.Items.Add(subname);
                            sst_LIST.Add(sst_file_name);
                        }
                    }
                }
            }

            if (sst_COMBO.Items.Count > 0)
            {
                sst_COMBO.SelectedIndex = 0;
            }
            else
            {
                sst_CHECK.Checked = false;
                sst_COMBO.Enabled = false;
                sst_CHECK.Enabled = false;
            }
        }

        /// <summary>
        /// Scans the reports directory itself, not a subfolder. It keeps every file whose type is
        /// negative, that is unmarked or [ss], and shows the raw file name with any marker left in
        /// place.
        /// </summary>
        void Load_USE_Combo()
        {
            use_LIST.Clear();
            use_COMBO.Items.Clear();

            String usp_dir = GetReportsDirectory();

            if (Directory.Exists(usp_dir))
            {
                string[] usp_file_list = Directory.GetFiles(usp_dir, "*.rpx");
                foreach (string usp_file_name in usp_file_list)
                {
                    string name = System.IO.Path.GetFileNameWithoutExtension(usp_file_name);
                    if (name.Length > 0)
                    {
                        if (Report_Type(name) < 0)
                        {
                            use_COMBO.Items.Add(name);
                            use_LIST.Add(usp_file_name);
                        }
                    }
                }
            }

            if (use_COMBO.Items.Count > 0)
            {
                use_COMBO.SelectedIndex = 0;
            }
            else
            {
                use_CHECK.Checked = false;
                use_COMBO.Enabled = false;
                use_CHECK.Enabled = false;
            }
        }

        /// <summary>
        /// Replaces each default string with its localized value when the assembly's resources
        /// provide a non-empty one.
        /// </summary>
        private void LoadResources()
        {
            ResourceManager rm = new ResourceManager("ActiveReports_Viewer.Properties.Resources", Assembly.GetExecutingAssembly());
            m_file_not_found = this.ReadResource(rm, "file_not_found", "(file not found)");
            m_warning = this.ReadResource(rm, "warning", "Warning");
            m_select = this.ReadResource(rm, "select", "Select...");
            m_margins = this.ReadResource(rm, "margins", "Margins...");
            m_ok = this.ReadResource(rm, "ok", "OK");
            m_cancel = this.ReadResource(rm, "cancel", "Cancel");
            m_help = this.ReadResource(rm, "help", "Help");
            m_rpx = this.ReadResource(rm, "rpx", "RPX Files (*.rpx)|*.rpx");
            m_xml = this.ReadResource(rm, "xml", "XML Files (*.xml)|*.xml");
            m_open = this.ReadResource(rm, "open", "Open");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, applies per-control text and layout from the form's resource file,
        /// and wires every event handler below; it also hooks RunDialog_Load and sets OK and Cancel
        /// as the Enter and Escape buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RunDialog));
            this.bttnCANCEL = new System.Windows.Forms.Button();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.bttnOK = new System.Windows.Forms.Button();
            this.rBOX = new System.Windows.Forms.GroupBox();
            this.sst_MARGINS = new System.Windows.Forms.Button();
            this.sst_COMBO = new System.Windows.Forms.ComboBox();
            this.sst_CHECK = new System.Windows.Forms.CheckBox();
            this.use_MARGINS = new System.Windows.Forms.Button();
            this.prt_MARGINS = new System.Windows.Forms.Button();
            this.sht_MARGINS = new System.Windows.Forms.Button();
            this.use_COMBO = new System.Windows.Forms.ComboBox();
            this.prt_COMBO = new System.Windows.Forms.ComboBox();
            this.sht_COMBO = new System.Windows.Forms.ComboBox();
            this.use_CHECK = new System.Windows.Forms.CheckBox();
            this.prt_CHECK = new System.Windows.Forms.CheckBox();
            this.sht_CHECK = new System.Windows.Forms.CheckBox();
            this.imageList2 = new System.Windows.Forms.ImageList(this.components);
            this.xBOX = new System.Windows.Forms.GroupBox();
            this.xml_SELECT = new System.Windows.Forms.Button();
            this.xml_CHECK = new System.Windows.Forms.CheckBox();
            this.rpx_SELECT = new System.Windows.Forms.Button();
            this.rpx_EDIT = new System.Windows.Forms.TextBox();
            this.rpx_CHECK = new System.Windows.Forms.CheckBox();
            this.xml_EDIT = new System.Windows.Forms.TextBox();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.bttnHelp = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.rBOX.SuspendLayout();
            this.xBOX.SuspendLayout();
            this.SuspendLayout();
            // 
            // bttnCANCEL
            // 
            this.bttnCANCEL.BackColor = System.Drawing.SystemColors.Control;
            this.bttnCANCEL.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.bttnCANCEL, "bttnCANCEL");
            this.bttnCANCEL.ImageList = this.imageList1;
            this.bttnCANCEL.Name = "bttnCANCEL";
            this.bttnCANCEL.UseVisualStyleBackColor = false;
            this.bttnCANCEL.Click += new System.EventHandler(this.bttnCANCEL_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Silver;
            this.imageList1.Images.SetKeyName(0, "");
            this.imageList1.Images.SetKeyName(1, "");
            this.imageList1.Images.SetKeyName(2, "");
            this.imageList1.Images.SetKeyName(3, "margins.bmp");
            // 
            // bttnOK
            // 
            this.bttnOK.BackColor = System.Drawing.SystemColors.Control;
            this.bttnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.bttnOK, "bttnOK");
            this.bttnOK.ImageList = this.imageList1;
            this.bttnOK.Name = "bttnOK";
            this.bttnOK.UseVisualStyleBackColor = false;
            this.bttnOK.Click += new System.EventHandler(this.bttnOK_Click);
            // 
            // rBOX
            // 
            this.rBOX.Controls.Add(this.sst_MARGINS);
            this.rBOX.Controls.Add(this.sst_COMBO);
            this.rBOX.Controls.Add(this.sst_CHECK);
            this.rBOX.Controls.Add(this.use_MARGINS);
            this.rBOX.Controls.Add(this.prt_MARGINS);
            this.rBOX.Controls.Add(this.sht_MARGINS);
            this.rBOX.Controls.Add(this.use_COMBO);
            this.rBOX.Controls.Add(this.prt_COMBO);
            this.rBOX.Controls.Add(this.sht_COMBO);
            this.rBOX.Controls.Add(this.use_CHECK);
            this.rBOX.Controls.Add(this.prt_CHECK);
            this.rBOX.Controls.Add(this.sht_CHECK);
            resources.ApplyResources(this.rBOX, "rBOX");
            this.rBOX.Name = "rBOX";
            this.rBOX.TabStop = false;
            // 
            // sst_MARGINS
            // 
            this.sst_MARGINS.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.sst_MARGINS, "sst_MARGINS");
            this.sst_MARGINS.ImageList = this.imageList1;
            this.sst_MARGINS.Name = "sst_MARGINS";
            this.sst_MARGINS.UseVisualStyleBackColor = false;
            this.sst_MARGINS.Click += new System.EventHandler(this.SST_Margins_Click);
            // 
            // sst_COMBO
            // 
            this.sst_COMBO.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.sst_COMBO.FormattingEnabled = true;
            resources.ApplyResources(this.sst_COMBO, "sst_COMBO");
            this.sst_COMBO.Name = "sst_COMBO";
            // 
            // sst_CHECK
            // 
            resources.ApplyResources(this.sst_CHECK, "sst_CHECK");
            this.sst_CHECK.Name = "sst_CHECK";
            this.sst_CHECK.UseVisualStyleBackColor = true;
            this.sst_CHECK.CheckedChanged += new System.EventHandler(this.SST_CHECK_CheckedChanged);
            // 
            // use_MARGINS
            // 
            this.use_MARGINS.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.use_MARGINS, "use_MARGINS");
            this.use_MARGINS.ImageList = this.imageList1;
            this.use_MARGINS.Name = "use_MARGINS";
            this.use_MARGINS.UseVisualStyleBackColor = false;
            this.use_MARGINS.Click += new System.EventHandler(this.USE_Margins_Click);
            // 
            // prt_MARGINS
            // 
            this.prt_MARGINS.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.prt_MARGINS, "prt_MARGINS");
            this.prt_MARGINS.ImageList = this.imageList1;
            this.prt_MARGINS.Name = "prt_MARGINS";
            this.prt_MARGINS.UseVisualStyleBackColor = false;
            this.prt_MARGINS.Click += new System.EventHandler(this.PRT_Margins_Click);
            // 
            // sht_MARGINS
            // 
            this.sht_MARGINS.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.sht_MARGINS, "sht_MARGINS");
            this.sht_MARGINS.ImageList = this.imageList1;
            this.sht_MARGINS.Name = "sht_MARGINS";
            this.sht_MARGINS.UseVisualStyleBackColor = false;
            this.sht_MARGINS.Click += new System.EventHandler(this.SHT_Margins_Click);
            // 
            // use_COMBO
            // 
            this.use_COMBO.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.use_COMBO.FormattingEnabled = true;
            resources.ApplyResources(this.use_COMBO, "use_COMBO");
            this.use_COMBO.Name = "use_COMBO";
            // 
            // prt_COMBO
            // 
            this.prt_COMBO.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.prt_COMBO.FormattingEnabled = true;
            resources.ApplyResources(this.prt_COMBO, "prt_COMBO");
            this.prt_COMBO.Name = "prt_COMBO";
            // 
            // sht_COMBO
            // 
            this.sht_COMBO.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.sht_COMBO.FormattingEnabled = true;
            resources.ApplyResources(this.sht_COMBO, "sht_COMBO");
            this.sht_COMBO.Name = "sht_COMBO";
            // 
            // use_CHECK
            // 
            resources.ApplyResources(this.use_CHECK, "use_CHECK");
            this.use_CHECK.Name = "use_CHECK";
            this.use_CHECK.UseVisualStyleBackColor = true;
            this.use_CHECK.CheckedChanged += new System.EventHandler(this.USE_CHECK_CheckedChanged);
            // 
            // prt_CHECK
            // 
            resources.ApplyResources(this.prt_CHECK, "prt_CHECK");
            this.prt_CHECK.Name = "prt_CHECK";
            this.prt_CHECK.UseVisualStyleBackColor = true;
            this.prt_CHECK.CheckedChanged += new System.EventHandler(this.PRT_CHECK_CheckedChanged);
            // 
            // sht_CHECK
            // 
            resources.ApplyResources(this.sht_CHECK, "sht_CHECK");
            this.sht_CHECK.Name = "sht_CHECK";
            this.sht_CHECK.UseVisualStyleBackColor = true;
            this.sht_CHECK.CheckedChanged += new System.EventHandler(this.SHT_CHECK_CheckedChanged);
            // 
            // imageList2
            // 
            this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
            this.imageList2.TransparentColor = System.Drawing.Color.Silver;
            this.imageList2.Images.SetKeyName(0, "selfile.bmp");
            // 
            // xBOX
            // 
            this.xBOX.Controls.Add(this.xml_SELECT);
            this.xBOX.Controls.Add(this.xml_CHECK);
            this.xBOX.Controls.Add(this.rpx_SELECT);
            this.xBOX.Controls.Add(this.rpx_EDIT);
            this.xBOX.Controls.Add(this.rpx_CHECK);
            this.xBOX.Controls.Add(this.xml_EDIT);
            resources.ApplyResources(this.xBOX, "xBOX");
            this.xBOX.Name = "xBOX";
            this.xBOX.TabStop = false;
            // 
            // xml_SELECT
            // 
            resources.ApplyResources(this.xml_SELECT, "xml_SELECT");
            this.xml_SELECT.ImageList = this.imageList2;
            this.xml_SELECT.Name = "xml_SELECT";
            this.xml_SELECT.UseVisualStyleBackColor = true;
            this.xml_SELECT.Click += new System.EventHandler(this.XML_SELECT_Click);
            // 
            // xml_CHECK
            // 
            resources.ApplyResources(this.xml_CHECK, "xml_CHECK");
            this.xml_CHECK.Name = "xml_CHECK";
            this.xml_CHECK.UseVisualStyleBackColor = true;
            this.xml_CHECK.CheckedChanged += new System.EventHandler(this.XML_CHECK_CheckedChanged);
            // 
            // rpx_SELECT
            // 
            resources.ApplyResources(this.rpx_SELECT, "rpx_SELECT");
            this.rpx_SELECT.ImageList = this.imageList2;
            this.rpx_SELECT.Name = "rpx_SELECT";
            this.rpx_SELECT.UseVisualStyleBackColor = true;
            this.rpx_SELECT.Click += new System.EventHandler(this.RPX_SELECT_Click);
            // 
            // rpx_EDIT
            // 
            resources.ApplyResources(this.rpx_EDIT, "rpx_EDIT");
            this.rpx_EDIT.Name = "rpx_EDIT";
            this.rpx_EDIT.TextChanged += new System.EventHandler(this.RPX_EDIT_TextChanged);
            // 
            // rpx_CHECK
            // 
            resources.ApplyResources(this.rpx_CHECK, "rpx_CHECK");
            this.rpx_CHECK.Name = "rpx_CHECK";
            this.rpx_CHECK.UseVisualStyleBackColor = true;
            this.rpx_CHECK.CheckedChanged += new System.EventHandler(this.RPX_CHECK_CheckedChanged);
            // 
            // xml_EDIT
            // 
            resources.ApplyResources(this.xml_EDIT, "xml_EDIT");
            this.xml_EDIT.Name = "xml_EDIT";
            this.xml_EDIT.TextChanged += new System.EventHandler(this.XML_EDIT_TextChanged);
            // 
            // openFileDialog
            // 
            this.openFileDialog.DefaultExt = "xml";
            this.openFileDialog.FileName = "*";
            resources.ApplyResources(this.openFileDialog, "openFileDialog");
            this.openFileDialog.FilterIndex = 0;
            this.openFileDialog.InitialDirectory = "\\";
            // 
            // bttnHelp
            // 
            this.bttnHelp.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.bttnHelp, "bttnHelp");
            this.bttnHelp.ImageList = this.imageList1;
            this.bttnHelp.Name = "bttnHelp";
            this.bttnHelp.UseVisualStyleBackColor = false;
            this.bttnHelp.Click += new System.EventHandler(this.bttnHelp_Click);
            // 
            // RunDialog
            // 
            this.AcceptButton = this.bttnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bttnCANCEL;
            this.Controls.Add(this.bttnHelp);
            this.Controls.Add(this.bttnCANCEL);
            this.Controls.Add(this.bttnOK);
            this.Controls.Add(this.rBOX);
            this.Controls.Add(this.xBOX);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RunDialog";
            this.Load += new System.EventHandler(this.RunDialog_Load);
            this.rBOX.ResumeLayout(false);
            this.rBOX.PerformLayout();
            this.xBOX.ResumeLayout(false);
            this.xBOX.PerformLayout();
            this.ResumeLayout(false);

        }

        #region ClickEvents

        /// <summary>
        /// OK may be pressed only when at least one source is both ticked and enabled; the XML tick
        /// never counts. A custom-report tick left checked but disabled in run mode does not enable
        /// OK on its own.
        /// </summary>
        private bool OK_Enabled()
        {
            bool rpx_ok = (rpx_CHECK.Checked && rpx_CHECK.Enabled);
            bool sht_ok = (sht_CHECK.Checked && sht_CHECK.Enabled);
            bool prt_ok = (prt_CHECK.Checked && prt_CHECK.Enabled);
            bool sst_ok = (sst_CHECK.Checked && sst_CHECK.Enabled);
            bool use_ok = (use_CHECK.Checked && use_CHECK.Enabled);
            return (rpx_ok || sht_ok || prt_ok || sst_ok || use_ok);
        }

        /// <summary>
        /// Runs once when the form first loads. Assigning Checked here fires the CheckedChanged
        /// handlers, which set Enabled from Checked alone, so the full enabling rules are
        /// recomputed at the end and override them.
        /// </summary>
        private void RunDialog_Load(object sender, EventArgs e)
        {
            toolTip1.SetToolTip(xml_SELECT, m_select);
            toolTip1.SetToolTip(rpx_SELECT, m_select);
            toolTip1.SetToolTip(sht_MARGINS, m_margins);
            toolTip1.SetToolTip(prt_MARGINS, m_margins);
            toolTip1.SetToolTip(sst_MARGINS, m_margins);
            toolTip1.SetToolTip(use_MARGINS, m_margins);
            toolTip1.SetToolTip(bttnOK, m_ok);
            toolTip1.SetToolTip(bttnCANCEL, m_cancel);
            toolTip1.SetToolTip(bttnHelp, m_help);

            openFileDialog.InitialDirectory = GetReportsDirectory();
            xml_CHECK.Checked = m_regData.rd.XML_Active;

            rpx_CHECK.Checked = m_regData.rd.RPX_Active;

            rpx_CHECK.Checked = false;
            sht_CHECK.Checked = m_regData.rd.SHT_Active;
            prt_CHECK.Checked = m_regData.rd.PRT_Active;
            // The single-side group excludes single-sheet and panel, so it is forced off in the
            // stored settings before being read back.
            if (sht_CHECK.Checked || prt_CHECK.Checked)
            {
                m_regData.rd.SST_Active = false;
            }
            sst_CHECK.Checked = m_regData.rd.SST_Active;
            use_CHECK.Checked = m_regData.rd.USE_Active;
            xml_EDIT.Text = m_regData.rd.XML_Text;
            rpx_EDIT.Text = m_regData.rd.RPX_Text;


            // Combos are filled after the ticks are restored; a group with no files gets unticked
            // and disabled regardless of the stored tick.
            Load_SHT_Combo();
            Load_PRT_Combo();
            Load_SST_Combo();
            Load_USE_Combo();

            // Restores the stored choice by its stripped name. FindString is a case-insensitive
            // prefix match on the first item, so stored "Cover" would select "Cover Large" if that
            // comes first. With no match, index 0 is selected and the group is unticked; an empty
            // stored path also unticks it.
            if ((sht_COMBO.Items.Count > 0) && (m_regData.rd.SHT_Text != null) && (m_regData.rd.SHT_Text.Length > 0))
            {
                string name = System.IO.Path.GetFileNameWithoutExtension(m_regData.rd.SHT_Text);
                string subname = Report_SubName(name);
                sht_COMBO.SelectedIndex = sht_COMBO.FindString(subname);
                if (sht_COMBO.SelectedIndex < 0)
                {
                    sht_COMBO.SelectedIndex = 0;
                    sht_CHECK.Checked = false;
                }
            }
            else
            {
                sht_CHECK.Checked = false;
            }

            if ((prt_COMBO.Items.Count > 0) && (m_regData.rd.PRT_Text != null) && (m_regData.rd.PRT_Text.Length > 0))
            {
                string name = System.IO.Path.GetFileNameWithoutExtension(m_regData.rd.PRT_Text);
                string subname = Report_SubName(name);
                prt_COMBO.SelectedIndex = prt_COMBO.FindString(subname);
                if (prt_COMBO.SelectedIndex < 0)
                {
                    prt_COMBO.SelectedIndex = 0;
                    prt_CHECK.Checked = false;
                }
            }
            else
            {
                prt_CHECK.Checked = false;
            }

            if ((sst_COMBO.Items.Count > 0) && (m_regData.rd.SST_Text != null) && (m_regData.rd.SST_Text.Length > 0))
            {
                string name = System.IO.Path.GetFileNameWithoutExtension(m_regData.rd.SST_Text);
                string subname = Report_SubName(name);
                sst_COMBO.SelectedIndex = sst_COMBO.FindString(subname);
                if (sst_COMBO.SelectedIndex < 0)
                {
                    sst_COMBO.SelectedIndex = 0;
                    sst_CHECK.Checked = false;
                }
            }
            else
            {
                sst_CHECK.Checked = false;
            }

            if ((use_COMBO.Items.Count > 0) && (m_regData.rd.USE_Text != null) && (m_regData.rd.USE_Text.Length > 0))
            {
                string name = System.IO.Path.GetFileNameWithoutExtension(m_regData.rd.USE_Text);
                string subname = Report_SubName(name);
                use_COMBO.SelectedIndex = use_COMBO.FindString(subname);
                if (use_COMBO.SelectedIndex < 0)
                {
                    use_COMBO.SelectedIndex = 0;
                    use_CHECK.Checked = false;
                }
            }
            else
            {
                use_CHECK.Checked = false;
            }

            // Text boxes and browse buttons follow their ticks here, before run mode may disable
            // them again.
            xml_EDIT.Enabled = xml_CHECK.Checked;
            xml_SELECT.Enabled = xml_CHECK.Checked;
            rpx_EDIT.Enabled = rpx_CHECK.Checked;
            rpx_SELECT.Enabled = rpx_CHECK.Checked;

            // In run mode, XML_CHECK_CheckedChanged writes m_RegRun_Folder into the text box when
            // the tick changes, so the text is cleared after unticking to leave it empty.
            if (m_regRun)
            {
                xml_CHECK.Checked = false;
                xml_EDIT.Text = "";
                xml_CHECK.Enabled = false;
                xml_EDIT.Enabled = false;
                xml_SELECT.Enabled = false;

                // Only the first rr.x entry is used. Example: "C:\Runs\A\Job1" is lowercased to
                // "c:\runs\a\job1", keeps its own folder and gains ".xml", giving file
                // "c:\runs\a\job1.xml" and folder "c:\runs", the parent of the file's folder; a
                // relative "a\job1" gives an empty folder. A bare "Job1" gets the XML directory as
                // prefix instead. The XML tick is re-enabled but left off, so the box shows the
                // folder.
                if (m_regData.rr.x.Count > 0)
                {
                    string new_xml = m_regData.rr.x[0].ToString();
                    string new_xml_trimmed = new_xml.Trim();
                    if (new_xml_trimmed.Length > 0)
                    {
                        new_xml = new_xml_trimmed.ToLower();
                        m_RegRun_File = Add_Prefix_Suffix(new_xml, GetXmlDirectory(), ".xml");

                        new_xml = System.IO.Path.GetDirectoryName(m_RegRun_File);
                        int index = new_xml.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
                        m_RegRun_Folder = new_xml.Remove(Math.Max(index, 0));
                        xml_EDIT.Text = m_RegRun_Folder;
                        xml_CHECK.Enabled = true;
                    }
                }

                // The run lists are emptied here, so they are consumed by a single load of this
                // dialog.
                m_regData.rr.x.Clear();
                m_regData.rr.r.Clear();
                m_regData.rr.t.Clear();

                rpx_CHECK.Checked = false;
                rpx_CHECK.Enabled = false;

                rpx_EDIT.Text = "";
                rpx_EDIT.Enabled = false;
                rpx_SELECT.Enabled = false;
            }

            // Re-enables the custom-report tick even when run mode disabled it just above, and
            // shuts off the single-side group.
            if (m_nestingOnly)
            {
                rpx_CHECK.Enabled = true;
                sst_CHECK.Checked = false;
                sst_CHECK.Enabled = false;
                sst_COMBO.Enabled = false;
                sst_MARGINS.Enabled = false;
            }

            // A group's tick is usable only while no custom report is ticked and its combo has
            // files. Its combo and margin button need the tick both checked and enabled.
            // RPX_CHECK_CheckedChanged repeats the same rules.
            sht_CHECK.Enabled = !rpx_CHECK.Checked && (sht_COMBO.Items.Count > 0);
            prt_CHECK.Enabled = !rpx_CHECK.Checked && (prt_COMBO.Items.Count > 0);
            sst_CHECK.Enabled = !rpx_CHECK.Checked && (sst_COMBO.Items.Count > 0) && !m_nestingOnly;
            use_CHECK.Enabled = !rpx_CHECK.Checked && (use_COMBO.Items.Count > 0);

            sht_COMBO.Enabled = sht_CHECK.Checked && sht_CHECK.Enabled;
            sht_MARGINS.Enabled = sht_CHECK.Checked && sht_CHECK.Enabled;
            prt_COMBO.Enabled = prt_CHECK.Checked && prt_CHECK.Enabled;
            prt_MARGINS.Enabled = prt_CHECK.Checked && prt_CHECK.Enabled;
            sst_COMBO.Enabled = sst_CHECK.Checked && sst_CHECK.Enabled;
            sst_MARGINS.Enabled = sst_CHECK.Checked && sst_CHECK.Enabled;
            use_COMBO.Enabled = use_CHECK.Checked && use_CHECK.Enabled;
            use_MARGINS.Enabled = use_CHECK.Checked && use_CHECK.Enabled;

            bttnOK.Enabled = OK_Enabled();
        }

        /// <summary>
        /// In run mode, ticking shows the stored file path and unticking shows the folder.
        /// XML_EDIT_TextChanged copies edits into m_RegRun_File only while ticked, so a path typed
        /// while ticked is shown again after unticking and re-ticking.
        /// </summary>
        private void XML_CHECK_CheckedChanged(object sender, EventArgs e)
        {

            xml_EDIT.Enabled = xml_CHECK.Checked;
            xml_SELECT.Enabled = xml_CHECK.Checked;

            if (m_regRun)
            {
                if (xml_CHECK.Checked)
                {
                    xml_EDIT.Text = m_RegRun_File;
                }
                else
                {
                    xml_EDIT.Text = m_RegRun_Folder;
                }
            }

            bttnOK.Enabled = OK_Enabled();
        }

        /// <summary>
        /// The folder text shown while unticked is never written back, so m_RegRun_Folder keeps its
        /// value from Load.
        /// </summary>
        private void XML_EDIT_TextChanged(object sender, EventArgs e)
        {
            if (m_regRun)
            {
                if (xml_CHECK.Checked)
                {
                    m_RegRun_File = xml_EDIT.Text;
                }
            }
        }

        /// <summary>
        /// Starts browsing in the folder of the current text when that folder exists, otherwise in
        /// the XML directory. With text "c:\runs" the file name becomes "runs" and the start folder
        /// "c:\". The chosen path replaces the text, which fires XML_EDIT_TextChanged.
        /// </summary>
        private void XML_SELECT_Click(object sender, EventArgs e)
        {
            openFileDialog.Filter = m_xml;
            openFileDialog.DefaultExt = "xml";
            if (xml_EDIT.Text.Length == 0)
            {
                openFileDialog.InitialDirectory = GetXmlDirectory();
                openFileDialog.FileName = "*";
            }
            else
            {
                openFileDialog.FileName = System.IO.Path.GetFileName(xml_EDIT.Text);
                string new_dir = System.IO.Path.GetDirectoryName(xml_EDIT.Text);
                if (Directory.Exists(new_dir))
                {
                    openFileDialog.InitialDirectory = new_dir;
                }
                else
                {
                    openFileDialog.InitialDirectory = GetXmlDirectory();
                }
            }
            openFileDialog.Title = m_open;
            if (openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                xml_EDIT.Text = openFileDialog.FileName;
                xml_EDIT.Invalidate();
            }
        }

        /// <summary>
        /// Ticking a custom report disables every template group without changing their ticks;
        /// OK_Enabled ignores those disabled ticks, and unticking restores the groups as they were.
        /// </summary>
        private void RPX_CHECK_CheckedChanged(object sender, EventArgs e)
        {
            rpx_EDIT.Enabled = rpx_CHECK.Checked;
            rpx_SELECT.Enabled = rpx_CHECK.Checked;

            sht_CHECK.Enabled = !rpx_CHECK.Checked && (sht_COMBO.Items.Count > 0);
            prt_CHECK.Enabled = !rpx_CHECK.Checked && (prt_COMBO.Items.Count > 0);
            sst_CHECK.Enabled = !rpx_CHECK.Checked && (sst_COMBO.Items.Count > 0) && !m_nestingOnly;
            use_CHECK.Enabled = !rpx_CHECK.Checked && (use_COMBO.Items.Count > 0);

            sht_COMBO.Enabled = sht_CHECK.Checked && sht_CHECK.Enabled;
            sht_MARGINS.Enabled = sht_CHECK.Checked && sht_CHECK.Enabled;
            prt_COMBO.Enabled = prt_CHECK.Checked && prt_CHECK.Enabled;
            prt_MARGINS.Enabled = prt_CHECK.Checked && prt_CHECK.Enabled;
            sst_COMBO.Enabled = sst_CHECK.Checked && sst_CHECK.Enabled;
            sst_MARGINS.Enabled = sst_CHECK.Checked && sst_CHECK.Enabled;
            use_COMBO.Enabled = use_CHECK.Checked && use_CHECK.Enabled;
            use_MARGINS.Enabled = use_CHECK.Checked && use_CHECK.Enabled;

            bttnOK.Enabled = OK_Enabled();
        }

        private void RPX_EDIT_TextChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Same browsing logic as XML_SELECT_Click, using the report filter and falling back to the
        /// reports directory.
        /// </summary>
        private void RPX_SELECT_Click(object sender, EventArgs e)
        {
            openFileDialog.Filter = m_rpx;
            openFileDialog.DefaultExt = "rpx";
            if (rpx_EDIT.Text.Length == 0)
            {
                openFileDialog.InitialDirectory = GetReportsDirectory();
                openFileDialog.FileName = "*";
            }
            else
            {
                openFileDialog.FileName = System.IO.Path.GetFileName(rpx_EDIT.Text);
                string new_dir = System.IO.Path.GetDirectoryName(rpx_EDIT.Text);
                if (Directory.Exists(new_dir))
                {
                    openFileDialog.InitialDirectory = new_dir;
                }
                else
                {
                    openFileDialog.InitialDirectory = GetReportsDirectory();
                }
            }
            openFileDialog.Title = m_open;
            if (openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                rpx_EDIT.Text = openFileDialog.FileName;
                rpx_EDIT.Invalidate();
            }
        }

        /// <summary>
        /// Ticking single-sheet unticks single-side when that tick is enabled. The resulting
        /// SST_CHECK_CheckedChanged call sees an unticked box and changes nothing, so the two
        /// handlers do not loop.
        /// </summary>
        private void SHT_CHECK_CheckedChanged(object sender, EventArgs e)
        {
            sht_COMBO.Enabled = sht_CHECK.Checked;
            sht_MARGINS.Enabled = sht_CHECK.Checked;
            if (sht_CHECK.Checked && sst_CHECK.Enabled)
            {
                sst_MARGINS.Enabled = false;
                sst_COMBO.Enabled = false;
                sst_CHECK.Checked = false;
            }
            bttnOK.Enabled = OK_Enabled();
        }

        /// <summary>
        /// Same exclusivity as the single-sheet handler: ticking panel clears single-side.
        /// </summary>
        private void PRT_CHECK_CheckedChanged(object sender, EventArgs e)
        {
            prt_COMBO.Enabled = prt_CHECK.Checked;
            prt_MARGINS.Enabled = prt_CHECK.Checked;
            if (prt_CHECK.Checked && sst_CHECK.Enabled)
            {
                sst_MARGINS.Enabled = false;
                sst_COMBO.Enabled = false;
                sst_CHECK.Checked = false;
            }
            bttnOK.Enabled = OK_Enabled();
        }

        /// <summary>
        /// Ticking single-side clears both single-sheet and panel, each only when its tick is
        /// enabled; a disabled tick keeps its state but OK_Enabled ignores it.
        /// </summary>
        private void SST_CHECK_CheckedChanged(object sender, EventArgs e)
        {
            sst_COMBO.Enabled = sst_CHECK.Checked;
            sst_MARGINS.Enabled = sst_CHECK.Checked;
            if (sst_CHECK.Checked && sht_CHECK.Enabled)
            {
                sht_MARGINS.Enabled = false;
                sht_COMBO.Enabled = false;
                sht_CHECK.Checked = false;
            }
            if (sst_CHECK.Checked && prt_CHECK.Enabled)
            {
                prt_MARGINS.Enabled = false;
                prt_COMBO.Enabled = false;
                prt_CHECK.Checked = false;
            }
            bttnOK.Enabled = OK_Enabled();
        }

        /// <summary>
        /// The user group has no exclusivity rule and can run alongside any other group.
        /// </summary>
        private void USE_CHECK_CheckedChanged(object sender, EventArgs e)
        {
            use_COMBO.Enabled = use_CHECK.Checked;
            use_MARGINS.Enabled = use_CHECK.Checked;
            bttnOK.Enabled = OK_Enabled();
        }

        /// <summary>
        /// Copies ticks and texts into m_regData.rd. The button's DialogResult makes the caller's
        /// ShowDialog return OK, and Close ends the dialog.
        /// </summary>
        private void bttnOK_Click(object sender, EventArgs e)
        {
            m_regData.rd.XML_Active = xml_CHECK.Checked;
            m_regData.rd.RPX_Active = rpx_CHECK.Checked;
            m_regData.rd.SHT_Active = sht_CHECK.Checked;
            m_regData.rd.PRT_Active = prt_CHECK.Checked;
            // Enforces the single-side exclusivity again before saving, whichever way the ticks
            // were reached; this also fires SST_CHECK_CheckedChanged.
            if (sht_CHECK.Checked || prt_CHECK.Checked)
            {
                sst_CHECK.Checked = false;
            }
            if (m_nestingOnly)
            {
                sst_CHECK.Checked = false;
            }
            m_regData.rd.SST_Active = sst_CHECK.Checked;
            m_regData.rd.USE_Active = use_CHECK.Checked;
            m_regData.rd.XML_Text = xml_EDIT.Text;
            m_regData.rd.RPX_Text = rpx_EDIT.Text;

            object item;
            // A valid combo index saves the full path from the parallel list. Otherwise the combo
            // text is saved, which is empty when the combo has no items.
            if ((sht_COMBO.SelectedIndex >= 0) && (sht_COMBO.SelectedIndex < sht_LIST.Count))
            {
                item = sht_LIST[sht_COMBO.SelectedIndex];
                m_regData.rd.SHT_Text = item.ToString();
            }
            else
            {
                m_regData.rd.SHT_Text = sht_COMBO.Text;
            }

            if ((prt_COMBO.SelectedIndex >= 0) && (prt_COMBO.SelectedIndex < prt_LIST.Count))
            {
                item = prt_LIST[prt_COMBO.SelectedIndex];
                m_regData.rd.PRT_Text = item.ToString();
            }
            else
            {
                m_regData.rd.PRT_Text = prt_COMBO.Text;
            }

            if ((sst_COMBO.SelectedIndex >= 0) && (sst_COMBO.SelectedIndex < sst_LIST.Count))
            {
                item = sst_LIST[sst_COMBO.SelectedIndex];
                m_regData.rd.SST_Text = item.ToString();
            }
            else
            {
                m_regData.rd.SST_Text = sst_COMBO.Text;
            }

            if ((use_COMBO.SelectedIndex >= 0) && (use_COMBO.SelectedIndex < use_LIST.Count))
            {
                item = use_LIST[use_COMBO.SelectedIndex];
                m_regData.rd.USE_Text = item.ToString();
            }
            else
            {
                m_regData.rd.USE_Text = use_COMBO.Text;
            }

            Close();
        }

        /// <summary>
        /// Shows the help page through Help.HelpBrowser and leaves the dialog open.
        /// </summary>
        private void bttnHelp_Click(object sender, EventArgs e)
        {
            Help.HelpBrowser.Show("Machine/ActiveReports_Selection.htm");
        }

        /// <summary>
        /// The button's DialogResult makes ShowDialog return Cancel; m_regData.rd is left
        /// unchanged, though margins already accepted in a margin dialog stay in m_regData.
        /// </summary>
        private void bttnCANCEL_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Seeds a MarginDialog with the five stored margins and writes them back only when it
        /// returns OK. The values land in m_regData at once, whether the main dialog later ends
        /// with OK or Cancel.
        /// </summary>
        private void SHT_Margins_Click(object sender, EventArgs e)
        {
            MarginDialog dlg = new MarginDialog();
            dlg.m_T = m_regData.SHT_Margins.top;
            dlg.m_L = m_regData.SHT_Margins.left;
            dlg.m_R = m_regData.SHT_Margins.right;
            dlg.m_B = m_regData.SHT_Margins.bottom;
            dlg.m_G = m_regData.SHT_Margins.gutter;
            if (dlg.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }
            m_regData.SHT_Margins.top = dlg.m_T;
            m_regData.SHT_Margins.left = dlg.m_L;
            m_regData.SHT_Margins.right = dlg.m_R;
            m_regData.SHT_Margins.bottom = dlg.m_B;
            m_regData.SHT_Margins.gutter = dlg.m_G;
        }

        /// <summary>
        /// Same seed-and-write-back pattern for the panel margins.
        /// </summary>
        private void PRT_Margins_Click(object sender, EventArgs e)
        {
            MarginDialog dlg = new MarginDialog();
            dlg.m_T = m_regData.PRT_Margins.top;
            dlg.m_L = m_regData.PRT_Margins.left;
            dlg.m_R = m_regData.PRT_Margins.right;
            dlg.m_B = m_regData.PRT_Margins.bottom;
            dlg.m_G = m_regData.PRT_Margins.gutter;
            if (dlg.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }
            m_regData.PRT_Margins.top = dlg.m_T;
            m_regData.PRT_Margins.left = dlg.m_L;
            m_regData.PRT_Margins.right = dlg.m_R;
            m_regData.PRT_Margins.bottom = dlg.m_B;
            m_regData.PRT_Margins.gutter = dlg.m_G;
        }

        /// <summary>
        /// Same pattern for the single-side margins; the button is enabled only while that group is
        /// ticked and usable.
        /// </summary>
        private void SST_Margins_Click(object sender, EventArgs e)
        {
            MarginDialog dlg = new MarginDialog();
            dlg.m_T = m_regData.SST_Margins.top;
            dlg.m_L = m_regData.SST_Margins.left;
            dlg.m_R = m_regData.SST_Margins.right;
            dlg.m_B = m_regData.SST_Margins.bottom;
            dlg.m_G = m_regData.SST_Margins.gutter;
            if (dlg.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }
            m_regData.SST_Margins.top = dlg.m_T;
            m_regData.SST_Margins.left = dlg.m_L;
            m_regData.SST_Margins.right = dlg.m_R;
            m_regData.SST_Margins.bottom = dlg.m_B;
            m_regData.SST_Margins.gutter = dlg.m_G;
        }

        /// <summary>
        /// Same pattern for the user-report margins.
        /// </summary>
        private void USE_Margins_Click(object sender, EventArgs e)
        {
            MarginDialog dlg = new MarginDialog();
            dlg.m_T = m_regData.USE_Margins.top;
            dlg.m_L = m_regData.USE_Margins.left;
            dlg.m_R = m_regData.USE_Margins.right;
            dlg.m_B = m_regData.USE_Margins.bottom;
            dlg.m_G = m_regData.USE_Margins.gutter;
            if (dlg.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }
            m_regData.USE_Margins.top = dlg.m_T;
            m_regData.USE_Margins.left = dlg.m_L;
            m_regData.USE_Margins.right = dlg.m_R;
            m_regData.USE_Margins.bottom = dlg.m_B;
            m_regData.USE_Margins.gutter = dlg.m_G;
        }
        #endregion

    }
}
