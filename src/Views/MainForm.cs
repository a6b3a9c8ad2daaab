using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using ActiveReports_Viewer.Help;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Export.Pdf.Section;
using GrapeCity.ActiveReports.Export.Word.Section;
using GrapeCity.ActiveReports.SectionReportModel;
using Image = System.Drawing.Image;
using Label = GrapeCity.ActiveReports.SectionReportModel.Label;
using TextBox = GrapeCity.ActiveReports.SectionReportModel.TextBox;

namespace ActiveReports_Viewer.Views
{
  /// <summary>
  /// Summary description for MainForm.
  /// </summary>
  public class MainForm : Form
  {
    #region Constructor and Destructor

    /// <summary>
    /// The argument lists and m_regForm are created before InitializeComponent and the menu
    /// loading, because LoadReportsMenu, GetReportsDirectory and Main's argument parsing all use
    /// them.
    /// </summary>
    public MainForm()
    {
      m_argMarginIndexList = new ArrayList();
      m_argList = new ArrayList();
      m_rpxList = new ArrayList();
      m_regForm = new regFORM();

      // A culture is rebuilt from the current formatting culture's LCID and set as both the UI
      // culture and the culture, so resource lookups in LoadResources follow the regional setting.
      var ci = new System.Globalization.CultureInfo(System.Threading.Thread.CurrentThread.CurrentCulture.LCID);
      System.Threading.Thread.CurrentThread.CurrentUICulture = ci;
      System.Threading.Thread.CurrentThread.CurrentCulture = ci;

      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      // The menus are filled from the reports directory only after InitializeComponent has created
      // mnuDocuments and mnuReports.
      string docFolder = GetReportsDirectory();
      LoadDocumentsMenu(docFolder);
      LoadReportsMenu(docFolder);

      // LoadResources runs last: it overwrites the menu texts applied from the designer resources
      // and sets m_folder, which the menu click handlers join with item names.
      LoadResources();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #endregion Constructor and Destructor

    #region Public Attributes

    public string Add_Prefix_Suffix(string filename, string prefix, string suffix)
    {
      string fn;

      // A folder is added only to a bare file name and only when prefix is not empty. The suffix
      // is added only when there is no extension. Example: ("rep", "C:\R", ".rpx") gives
      // "C:\R\rep.rpx", while "D:\x\rep.rdf" is returned as is.
      // The result is matched to the disk through OnDisk.
      if (Path.GetDirectoryName(filename).Length == 0)
      {
        if (prefix.Length > 0)
        {
          fn = prefix + "\\" + filename;
        }
        else
        {
          fn = filename;
        }
      }
      else
      {
        fn = filename;
      }
      // Path.HasExtension looks only at the final name, so a dot in a folder name does not stop
      // the suffix, and a name ending in a bare dot such as "rep." counts as having no extension.
      if (Path.HasExtension(fn).Equals(false))
      {
        fn += suffix;
      }

      return OnDisk(fn);
    }

    /// <summary>
    /// The path as it stands on disk, its folders and name matched without regard to case as on
    /// Windows, so that the lower-cased names made here are found elsewhere too. A path that
    /// matches nothing is returned as it is.
    /// </summary>
    private static string OnDisk(string path)
    {
      string folder = Path.GetDirectoryName(path);
      // Recursion stops at a path that already exists as written, or at a bare name or a root,
      // whose folder part is empty or null.
      if (File.Exists(path) || Directory.Exists(path) || string.IsNullOrEmpty(folder))
      {
        return path;
      }

      // Parent folders are resolved first, one level per call. Example on a case-sensitive disk
      // holding ...\R\NST\Job.rpx: a request for ...\r\nst\job.rpx resolves "r" to "R", then finds
      // "NST" in it, then "Job.rpx", and returns ...\R\NST\Job.rpx.
      folder = OnDisk(folder);
      string name = Path.GetFileName(path);
      if (Directory.Exists(folder))
      {
        // The first entry whose name matches without regard to case is returned; if several
        // entries differ only in case, the one GetFileSystemEntries lists first wins.
        foreach (string entry in Directory.GetFileSystemEntries(folder))
        {
          if (string.Equals(Path.GetFileName(entry), name, StringComparison.OrdinalIgnoreCase))
          {
            return entry;
          }
        }
      }

      // When the folder or the name cannot be matched, the path comes back unchanged, so the
      // callers' File.Exists checks simply fail.
      return path;
    }

    #endregion Public Attributes

    #region Private Attributes

    private MainMenu mnuMain;
    private OpenFileDialog dlgOpenFile;
    private PrintDialog dlgPrint;
    private MenuItem mnuFile;
    private MenuItem mnuFileOpen;
    private MenuItem mnuFileRun;
    private MenuItem mnuFileExit;
    private MenuItem mnuDocuments;
    private MenuItem mnuReports;
    private MenuItem mnuWindow;
    private MenuItem mnuHelp;
    private MenuItem mnuAbout;
    private IContainer components;

    /// <summary>
    /// XML file the user picked in CheckRPT after a data file was not found; later missing data
    /// sources in the same Load_Report use it instead of asking again. Load_Report resets it to
    /// empty.
    /// </summary>
    private string m_xml_override = "";
    /// <summary>
    /// When not empty, CheckRPT writes this path into every XMLDataSource before resolving it, in
    /// the top report and in each subreport.
    /// </summary>
    private string m_xmlString = "";
    /// <summary>
    /// Window title for the next loaded report; it is used only when longer than one character,
    /// otherwise the report's display name is used.
    /// </summary>
    private string m_txtString = "";
    /// <summary>
    /// Folder shown in the Documents and Reports menus; the click handlers join it with the item
    /// name, and the Open dialog starts there.
    /// </summary>
    private string m_folder = "";
    /// <summary>
    /// Output folders taken from .pdf and .rtf command-line arguments; an empty value sends the
    /// exports to the TMP folder.
    /// </summary>
    private string m_pdf_folder = "";
    private string m_rtf_folder = "";
    /// <summary>
    /// Parallel to m_argList: entry i is the margin index for report i, where 1 to 4 select a
    /// stored margin set in CheckRPT and -1 keeps the layout's margins.
    /// </summary>
    private ArrayList m_argMarginIndexList;
    /// <summary>
    /// Queue of report and XML names from the command line or the run dialog, consumed and cleared
    /// by RunTheDialog and MainForm_Load.
    /// </summary>
    private ArrayList m_argList;
    /// <summary>
    /// Report file names in the same order as the Reports menu items, so a clicked item's Index
    /// selects its file.
    /// </summary>
    private readonly ArrayList m_rpxList;
    private readonly regFORM m_regForm;

    /// <summary>
    /// /atp flag, passed on to read_data, write_data and RunDialog.
    /// </summary>
    private bool m_atp;
    private bool m_regrun;
    /// <summary>
    /// /pdf and /rtf flags: Load_Report exports every shown document to these formats.
    /// </summary>
    private bool m_pdf;
    private bool m_rtf;
    /// <summary>
    /// When set, MainForm_Load disables the Run menu.
    /// </summary>
    private bool m_noRun;
    /// <summary>
    /// 0 when /p was not given, 1 after /p, and 2 once Main has handled the prompt; MainForm_Load
    /// opens queued arguments only for 0 or 2.
    /// </summary>
    private int m_prompt;
    /// <summary>
    /// /x flag: in Main it ends a batch without showing the form when /atp is off, and in
    /// MainForm_Load it closes the form after the queue.
    /// </summary>
    private bool m_exit;

    /// <summary>
    /// Looks for a file by its full name in innPrefix, comparing upper-cased names, and optionally
    /// in every subfolder. Returns null for a null or empty name, a name without a base part or
    /// without an extension, or a missing folder.
    /// </summary>
    private string PleaseFindThisFile(string innPrefix, string innFilename, bool recursive)
    {
      if ((innFilename == null) || (innFilename.Length < 1))
      {
        return null;
      }

      var filenameNoExtension = Path.GetFileNameWithoutExtension(innFilename);
      if ((filenameNoExtension == null) || (filenameNoExtension.Length < 1))
      {
        return null;
      }

      var filenameExtension = Path.GetExtension(innFilename);
      if ((filenameExtension == null) || (filenameExtension.Length < 1))
      {
        return null;
      }

      if (Directory.Exists(innPrefix) == false)
      {
        return null;
      }

      // The upper-cased name is also what the recursive call receives, so every level compares
      // against the same text.
      string filenameUP = (filenameNoExtension + filenameExtension).ToUpper();
      string fn;

      // Every file is listed, as a pattern's case matters off Windows. Names are compared
      // case-insensitively, and the full name must match.
      string[] files = Directory.GetFiles(innPrefix);
      foreach (string filepath in files)
      {
        fn = Path.GetFileName(filepath);
        if ((fn.Length > 0) && (fn.ToUpper().CompareTo(filenameUP) == 0))
        {
          return filepath;
        }
      }

      // The search is depth-first: all files of a folder are checked before its subfolders, and
      // the first hit in folder order is returned.
      if (recursive)
      {
        string[] directories = Directory.GetDirectories(innPrefix);
        foreach (string directory in directories)
        {
          string foundPath = PleaseFindThisFile(directory, filenameUP, recursive);
          if (foundPath != null)
          {
            return foundPath;
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Maps a path that does not exist onto a copy under the reports directory. A path inside a
    /// SAMPLES\&lt;machine&gt; folder is looked up by file name only in the matching SST\SAMPLES
    /// folder, and any name containing ".BMP" in the IMG folder. Only that one folder is searched,
    /// not its subfolders, and other paths give null.
    /// </summary>
    private string PleaseFindThisFile(string innFilename)
    {
      // Matching is on the upper-cased path. Example: "d:\old\samples\mill\part.xml" contains
      // "\SAMPLES\MILL\" and is searched as PART.XML in <reports>\SST\SAMPLES\MILL.
      string innFilenameUP = innFilename.ToUpper();

      if (innFilenameUP.Contains(@"\SAMPLES\LATHE\"))
      {
        string innPrefix = GetReportsDirectory() + "\\SST\\SAMPLES\\LATHE";
        return PleaseFindThisFile(innPrefix, innFilename, false);
      }
      if (innFilenameUP.Contains(@"\SAMPLES\MILL\"))
      {
        string innPrefix = GetReportsDirectory() + "\\SST\\SAMPLES\\MILL";
        return PleaseFindThisFile(innPrefix, innFilename, false);
      }
      // The trailing backslash in each pattern keeps "\SAMPLES\MILL\" from matching a MILLTURN
      // path, so the order of these two tests does not matter.
      if (innFilenameUP.Contains(@"\SAMPLES\MILLTURN\"))
      {
        string innPrefix = GetReportsDirectory() + "\\SST\\SAMPLES\\MILLTURN";
        return PleaseFindThisFile(innPrefix, innFilename, false);
      }

      if (innFilenameUP.Contains(@"\SAMPLES\ROUTER\"))
      {
        string innPrefix = GetReportsDirectory() + "\\SST\\SAMPLES\\ROUTER";
        return PleaseFindThisFile(innPrefix, innFilename, false);
      }

      if (innFilenameUP.Contains(@"\SAMPLES\WIRE\"))
      {
        string innPrefix = GetReportsDirectory() + "\\SST\\SAMPLES\\WIRE";
        return PleaseFindThisFile(innPrefix, innFilename, false);
      }

      // Any path containing ".BMP" goes to IMG; CheckForIMAGE appends ".BMP" to image names
      // without an extension, which routes them here.
      if (innFilenameUP.Contains(".BMP"))
      {
        string innPrefix = GetReportsDirectory() + "\\IMG";
        return PleaseFindThisFile(innPrefix, innFilename, false);
      }

      return null;
    }

    /// <summary>
    /// Classifies a report by its base file name. A leading '-' gives 0, then the first tag found
    /// among "[s]", "[p]" and "[ss]" gives 1, 2 or -3, and an untagged name gives -1. Tags are
    /// case-sensitive, and "[ss]" does not contain "[s]". Example: "Job [p]" gives 2, while
    /// "-Header [s]" gives 0 because the dash is tested first.
    /// </summary>
    private int Report_Type(string report_name)
    {
      string fn = Path.GetFileNameWithoutExtension(report_name);
      if (fn.Length > 0 && fn[0] == '-')
      {
        return 0;
      }

      if (fn.Contains("[s]"))
      {
        return 1;
      }

      if (fn.Contains("[p]"))
      {
        return 2;
      }

      if (fn.Contains("[ss]"))
      {
        return -3;
      }

      return -1;
    }

    private int Report_TypeOrFolder(string report_name)
    {
      // The name-based type wins whenever it is not -1, so only untagged names are placed by
      // folder: NST 11, NPL 22, SST 33, otherwise -1.
      int r = Report_Type(report_name);
      if (r != -1)
      {
        return r;
      }

      // Appending "\" lets a file directly inside NST match "\NST\". Example: "C:\R\NST\Job.rpx"
      // returns 11. Off Windows the folder comes back with '/', which is turned into '\'.
      string name = (Path.GetDirectoryName(report_name) + "\\").Replace('/', '\\').ToUpper();
      if (name.Contains("\\NST\\"))
      {
        return 11;
      }

      if (name.Contains("\\NPL\\"))
      {
        return 22;
      }

      if (name.Contains("\\SST\\"))
      {
        return 33;
      }

      return -1;
    }

    /// <summary>
    /// Gives the menu and window name of a report. For a typed name it is the base file name with
    /// the leading '-' or the tag removed and trimmed, so "Cut list [s].rpx" gives "Cut list". An
    /// untagged name comes back unchanged, with any folder and extension it had.
    /// </summary>
    private string Report_SubName(string report_name)
    {
      int type = Report_Type(report_name);

      string fn = Path.GetFileNameWithoutExtension(report_name);

      string result = report_name;
      if (type == 0)
      {
        result = fn.Remove(0, 1).Trim();
        return result;
      }

      if (type == 1)
      {
        int pos = fn.IndexOf("[s]");
        if (pos >= 0)
        {
          result = fn.Remove(pos, 3).Trim();
          return result;
        }
      }

      if (type == 2)
      {
        int pos = fn.IndexOf("[p]");
        if (pos >= 0)
        {
          result = fn.Remove(pos, 3).Trim();
          return result;
        }
      }

      if (type == -3)
      {
        int pos = fn.IndexOf("[ss]");
        if (pos >= 0)
        {
          result = fn.Remove(pos, 4).Trim();
          return result;
        }
      }

      return result;
    }

    /// <summary>
    /// Finds the .rpx file for a report name and returns its full path, or "" when none exists. The
    /// start folder is the name's own folder, else myPrefix, else the reports directory; a second
    /// pass repeats the search from the reports directory.
    /// </summary>
    private string ReportFileExists(string rpxFilename, string myPrefix)
    {
      string rpxFilepath;
      string name;
      string pref;
      string repName = Path.GetFileNameWithoutExtension(rpxFilename);

      pref = Path.GetDirectoryName(rpxFilename);
      if (pref.Length < 1)
      {
        pref = myPrefix;
      }

      if (pref.Length < 1)
      {
        pref = GetReportsDirectory();
      }

      // Each pass tries the folder itself, then the subfolders allowed by the name's type: NST for
      // untagged, '-' and [s] names, NPL for untagged, '-' and [p] names, SST for untagged, '-'
      // and [ss] names, and MSC only for untagged and '-' names. Example: "Job [p]" from C:\R
      // tries C:\R\Job [p].rpx, then C:\R\NPL\Job [p].rpx, then the same two under the reports
      // directory.
      for (int i = 0; i < 2; ++i)
      {
        // Only the base name is kept, so any extension given, .rdf included, is replaced by .rpx
        // in the lookup.
        repName = Path.GetFileNameWithoutExtension(rpxFilename);
        rpxFilepath = Add_Prefix_Suffix(repName, pref, ".rpx");
        if (File.Exists(rpxFilepath))
        {
          return rpxFilepath;
        }

        int type = Report_Type(rpxFilename);
        if (type == 0 || type == 1 || type == -1)
        {
          name = pref + "\\NST";
          rpxFilepath = Add_Prefix_Suffix(repName, name, ".rpx");
          if (File.Exists(rpxFilepath))
          {
            return rpxFilepath;
          }
        }

        if (type == 0 || type == 2 || type == -1)
        {
          name = pref + "\\NPL";
          rpxFilepath = Add_Prefix_Suffix(repName, name, ".rpx");
          if (File.Exists(rpxFilepath))
          {
            return rpxFilepath;
          }
        }

        if (type == 0 || type == -3 || type == -1)
        {
          name = pref + "\\SST";
          rpxFilepath = Add_Prefix_Suffix(repName, name, ".rpx");
          if (File.Exists(rpxFilepath))
          {
            return rpxFilepath;
          }
        }

        if (type == 0 || type == -1)
        {
          name = pref + "\\MSC";
          rpxFilepath = Add_Prefix_Suffix(repName, name, ".rpx");
          if (File.Exists(rpxFilepath))
          {
            return rpxFilepath;
          }
        }

        // When the start folder already is the reports directory, the second pass repeats the same
        // checks.
        pref = GetReportsDirectory();
      }

      return "";
    }

    #endregion Private Attributes

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      components = new Container();
      var resources = new ComponentResourceManager(typeof(MainForm));
      mnuMain = new MainMenu(components);
      mnuFile = new MenuItem();
      mnuFileOpen = new MenuItem();
      mnuFileRun = new MenuItem();
      mnuFileExit = new MenuItem();
      mnuDocuments = new MenuItem();
      mnuReports = new MenuItem();
      mnuWindow = new MenuItem();
      mnuHelp = new MenuItem();
      mnuAbout = new MenuItem();
      dlgOpenFile = new OpenFileDialog();
      dlgPrint = new PrintDialog();
      SuspendLayout();
      // 
      // mnuMain
      // 
      mnuMain.MenuItems.AddRange(new[] { mnuFile, mnuDocuments, mnuReports, mnuWindow, mnuHelp, mnuAbout });
      // 
      // mnuFile
      // 
      mnuFile.Index = 0;
      mnuFile.MenuItems.AddRange(new[] { mnuFileOpen, mnuFileRun, mnuFileExit });
      mnuFile.MergeType = MenuMerge.MergeItems;
      resources.ApplyResources(mnuFile, "mnuFile");
      // 
      // mnuFileOpen
      // 
      mnuFileOpen.Index = 0;
      resources.ApplyResources(mnuFileOpen, "mnuFileOpen");
      mnuFileOpen.Click += new EventHandler(mnuFileOpen_Click);
      // 
      // mnuFileRun
      // 
      mnuFileRun.Index = 1;
      mnuFileRun.MergeOrder = 2;
      resources.ApplyResources(mnuFileRun, "mnuFileRun");
      mnuFileRun.Click += new EventHandler(mnuFileRun_Click);
      // 
      // mnuFileExit
      // 
      mnuFileExit.Index = 2;
      mnuFileExit.MergeOrder = 3;
      resources.ApplyResources(mnuFileExit, "mnuFileExit");
      mnuFileExit.Click += new EventHandler(mnuFileExit_Click);
      // 
      // mnuDocuments
      // 
      mnuDocuments.Index = 1;
      resources.ApplyResources(mnuDocuments, "mnuDocuments");
      // 
      // mnuReports
      // 
      mnuReports.Index = 2;
      resources.ApplyResources(mnuReports, "mnuReports");
      // 
      // mnuWindow
      // 
      mnuWindow.Index = 3;
      mnuWindow.MdiList = true;
      resources.ApplyResources(mnuWindow, "mnuWindow");
      // 
      // mnuHelp
      // 
      mnuHelp.Index = 4;
      resources.ApplyResources(mnuHelp, "mnuHelp");
      mnuHelp.Click += new EventHandler(mnuHelp_Click);
      // 
      // mnuAbout
      // 
      mnuAbout.Index = 5;
      resources.ApplyResources(mnuAbout, "mnuAbout");
      mnuAbout.Click += new EventHandler(mnuAbout_Click);
      // 
      // MainForm
      // 
      resources.ApplyResources(this, "$this");
      IsMdiContainer = true;
      Menu = mnuMain;
      Name = "MainForm";
      WindowState = FormWindowState.Maximized;
      FormClosing += new FormClosingEventHandler(MainForm_FormClosing);
      Load += new EventHandler(MainForm_Load);
      ResumeLayout(false);
    }

    #endregion Windows Form Designer generated code

    #region Public Methods

    /// <summary>
    /// Fills the Reports menu with the .rpx files directly in folder, sorted by display name, and
    /// rebuilds m_rpxList in the same order.
    /// </summary>
    public void LoadReportsMenu(string folder)
    {
      int index;
      int k;
      string fn;
      string ss;
      string prefix;
      var sortingArray = new ArrayList();

      // Both lists are cleared even if the folder is missing, so a bad folder leaves an empty
      // menu.
      mnuReports.MenuItems.Clear();
      m_rpxList.Clear();
      if (Directory.Exists(folder))
      {
        string[] menuList = Directory.GetFiles(folder, "*.rpx");
        index = -1;
        foreach (string filepath in menuList)
        {
          // index counts every file, skipped ones too, so it always stays the file's position in
          // menuList.
          ++index;
          fn = Path.GetFileNameWithoutExtension(filepath);
          if (fn.Length > 0)
          {
            // '-' names, which Load_Report refuses to open, are kept out of the menu.
            if (fn[0] == '-')
            {
              continue;
            }
          }

          prefix = Report_SubName(fn);
          // The display name carries its file position after "@@@" through the sort. Example: "B
          // [s].rpx" at 0 and "A.rpx" at 1 become "B@@@0" and "A@@@1", sort to "A@@@1", "B@@@0",
          // and give items "A" and "B" with m_rpxList holding "A" and "B [s]".
          fn = prefix + "@@@" + index;
          sortingArray.Add(fn);
        }

        // ArrayList.Sort compares whole strings, so two equal display names are ordered by their
        // position text, where "@@@10" sorts before "@@@2".
        sortingArray.Sort();
        index = 0;
        foreach (object obj in sortingArray)
        {
          var mnu = new MenuItem {Index = index++};

          ss = obj.ToString();
          k = ss.IndexOf("@@@");
          mnu.Text = ss.Remove(k, ss.Length - k);
          mnu.Click += new EventHandler(mnuReports_Click);
          mnuReports.MenuItems.Add(mnu);

          // The text from the first "@@@" on, minus its three characters, is parsed back into the
          // menuList position.
          prefix = ss.Substring(k, ss.Length - k);
          k = int.Parse(prefix.Remove(0, 3));
          fn = Path.GetFileNameWithoutExtension(menuList[k]);
          m_rpxList.Add(fn);
        }
      }
    }

    /// <summary>
    /// Fills the Documents menu with the sorted .rdf file names in folder, extension included,
    /// leaving out '-' names. The item text is all mnuDocuments_Click needs, because it joins that
    /// text with m_folder.
    /// </summary>
    public void LoadDocumentsMenu(string folder)
    {
      string fn;
      var sortingArray = new ArrayList();
      int index = 0;
      mnuDocuments.MenuItems.Clear();
      if (Directory.Exists(folder))
      {
        string[] menuList = Directory.GetFiles(folder, "*.rdf");
        foreach (string filepath in menuList)
        {
          fn = Path.GetFileNameWithoutExtension(filepath);
          if (fn.Length > 0)
          {
            if (fn[0] == '-')
            {
              continue;
            }
          }

          fn += ".rdf";
          sortingArray.Add(fn);
        }
      }

      sortingArray.Sort();
      foreach (object obj in sortingArray)
      {
        var mnu = new MenuItem {Index = index++};

        mnu.Text = obj.ToString();
        mnu.Click += new EventHandler(mnuDocuments_Click);
        mnuDocuments.MenuItems.Add(mnu);
      }
    }

    public string GetLastPath()
    {
      return m_regForm.GetLastPath();
    }

    public bool SetLastPath(string value)
    {
      return m_regForm.SetLastPath(value);
    }

    #endregion Public Methods

    #region Private Methods

    private string GetReportsDirectory()
    {
      return m_regForm.GetReportsDirectory();
    }

    /// <summary>
    /// Returns the TMP folder under the reports directory, creating it on first use; if it still
    /// does not exist after the create call, the reports directory itself is used.
    /// </summary>
    private string GetTmpDirectory()
    {
      string name = GetReportsDirectory() + "\\TMP";
      if (Directory.Exists(name))
      {
        return name;
      }

      Directory.CreateDirectory(name);
      if (Directory.Exists(name))
      {
        return name;
      }

      return GetReportsDirectory();
    }

    /// <summary>
    /// Same as GetTmpDirectory for the XML folder, which is the default folder for data files.
    /// </summary>
    private string GetXmlDirectory()
    {
      string name = GetReportsDirectory() + "\\XML";
      if (Directory.Exists(name))
      {
        return name;
      }

      Directory.CreateDirectory(name);
      if (Directory.Exists(name))
      {
        return name;
      }

      return GetReportsDirectory();
    }

    /// <summary>
    /// Shows the upper-cased name above the localized not-found text.
    /// </summary>
    private void FileNotFound(string filename)
    {
      MessageBox.Show(filename.ToUpper() + "\n" + m_file_not_found, m_warning, MessageBoxButtons.OK,
                      MessageBoxIcon.Warning);
    }

    /// <summary>
    /// Returns the resource string, or the built-in text when the resource is missing or empty.
    /// </summary>
    private string ReadResource(ResourceManager rm, string ids, string text)
    {
      string ret = rm.GetString(ids);
      if (ret != null && ret.Length > 0)
      {
        return ret;
      }

      return text;
    }

    /// <summary>
    /// Loads the localized message and menu texts; each message default equals the field's initial
    /// value, so a missing resource leaves that message as it was.
    /// </summary>
    private void LoadResources()
    {
      var rm = new ResourceManager("ActiveReports_Viewer.Properties.Resources", Assembly.GetExecutingAssembly());
      m_file_not_found = ReadResource(rm, "file_not_found", "(file not found)");
      m_warning = ReadResource(rm, "warning", "Warning");
      m_textbox = ReadResource(rm, "textbox", "must be a TextBox");
      m_picture = ReadResource(rm, "picture", "must be a Picture");
      m_label = ReadResource(rm, "label", "must be a Label");
      m_no_datasource = ReadResource(rm, "no_datasource", "DataSource not set!");
      m_no_pattern = ReadResource(rm, "no_pattern", "DataSource.Pattern not set!");
      m_no_controls = ReadResource(rm, "no_controls", "No controls defined!");
      m_renameDetail = ReadResource(rm, "renameDetail", "Rename DETAIL section to 'Detail'");
      m_rpx_warning = ReadResource(rm, "rpx_warning", "should contain RPX file name");
      m_bad_start = ReadResource(rm, "bad_start", "should start with '-'");
      m_subreport = ReadResource(rm, "subreport", "Loading of SubReport not allowed");
      m_docs = ReadResource(rm, "docs", "Reports (*.rpx)|*.rpx|Documents (*.rdf)|*.rdf||");
      m_open = ReadResource(rm, "open", "Open");
      m_rpx = ReadResource(rm, "rpx", "RPX Files (*.rpx)|*.rpx");
      m_xml = ReadResource(rm, "xml", "XML Files (*.xml)|*.xml");
      mnuFile.Text = ReadResource(rm, "mnuFile", "&File");
      mnuFileOpen.Text = ReadResource(rm, "mnuOpen", "&Open...");
      mnuFileRun.Text = ReadResource(rm, "mnuRun", "&Run...");
      mnuFileExit.Text = ReadResource(rm, "mnuExit", "E&xit");
      mnuDocuments.Text = ReadResource(rm, "mnuDocuments", "&Documents");
      mnuReports.Text = ReadResource(rm, "mnuReports", "&rReports");
      mnuWindow.Text = ReadResource(rm, "mnuWindow", "&Window");
      mnuHelp.Text = ReadResource(rm, "mnuHelp", "&Help");
      mnuAbout.Text = ReadResource(rm, "mnuAbout", "&About");
      Text = ReadResource(rm, "titleViewer", "ActiveReports Viewer");
      // m_folder starts as the reports directory, the same folder the constructor used for the
      // menus.
      m_folder = GetReportsDirectory();
    }

    #endregion Private Methods

    #region Main

    /// <summary>
    /// Parses the command line, optionally runs a stored batch or the prompt before the form is on
    /// screen, and then runs the message loop.
    /// </summary>
    [STAThread]
    private static void Main()
    {
      // The first element is the program path, which the ".exe" test below uses to drop it.
      string[] args = Environment.GetCommandLineArgs();
      var clean_args = new ArrayList();
      var form1 = new MainForm();
      string clean_arg;
      string ext;
      string option = "";

      foreach (string ss in args)
      {
        clean_arg = ss.Trim().Replace('@', ' ').ToLower();
        if (clean_arg.CompareTo("/atp") == 0)
        {
          form1.m_atp = true;
        }
        else if (clean_arg.CompareTo("/pdf") == 0)
        {
          form1.m_pdf = true;
        }
        else if (clean_arg.CompareTo("/rtf") == 0)
        {
          form1.m_rtf = true;
        }
        else if (clean_arg.CompareTo("/rr") == 0)
        {
          form1.m_regrun = true;
        }
        else if (clean_arg.CompareTo("/p") == 0)
        {
          form1.m_prompt = 1;
        }
        else if (clean_arg.CompareTo("/x") == 0)
        {
          form1.m_exit = true;
        }
        else if (ss[0] != '/')
        {
          clean_args.Add(clean_arg);
        }
      }

      option = "";

      // Words are joined with spaces until one has an extension, so a name the shell split is put
      // back together. Example: "cut" then "list.rpx" queue "cut list.rpx" with margin index -1. A
      // .pdf or .rtf word sets the export folder from its folder part instead of being queued.
      foreach (object arg in clean_args)
      {
        clean_arg = arg.ToString().ToLower();
        if (option.Length > 0)
        {
          option += " ";
        }

        option += clean_arg;

        ext = Path.GetExtension(clean_arg).ToLower();
        if (ext.Length == 0)
        {
          continue;
        }

        if (ext == ".pdf")
        {
          form1.m_pdf_folder = Path.GetDirectoryName(clean_arg);
        }
        else if (ext == ".rtf")
        {
          form1.m_rtf_folder = Path.GetDirectoryName(clean_arg);
        }
        else
        {
          // The program path ends in .exe, and the words gathered so far are dropped with it.
          if (ext == ".exe")
          {
            option = "";
          }

          if (option.Length == 0)
          {
            continue;
          }

          form1.m_argMarginIndexList.Add(-1);
          form1.m_argList.Add(option);
          option = "";
        }
      }

      clean_args.Clear();

      // /rr runs the stored batch, with the run dialog first when /p was given; if that fails,
      // Main returns and the form never opens.
      if (form1.m_regrun)
      {
        if (form1.m_prompt == 1)
        {
          if (form1.Process_RegRun_Prompt() == false)
          {
            return;
          }
        }
        else
        {
          if (form1.Process_RegRun() == false)
          {
            return;
          }
        }

        // With /x and without /atp, Main returns after the batch without showing the main form.
        if (form1.m_exit && form1.m_atp == false)
        {
          return;
        }

        // m_prompt 2 tells MainForm_Load that the prompt step is done, and under /atp the Run menu
        // is disabled.
        form1.m_noRun = form1.m_atp;
        form1.m_prompt = 2;
      }
      else
      {
        // Without /rr, /p or /x goes through Process_Prompt. The dialog is shown only for /p, so
        // /x alone runs the stored or command-line selection directly.
        if (form1.m_prompt == 1 || form1.m_exit)
        {
          if (form1.Process_Prompt(form1.m_prompt == 1) == false)
          {
            return;
          }

          form1.m_prompt = 2;
        }
      }

      Application.Run(form1);
    }

    #endregion Main

    #region Load Report

    /// <summary>
    /// Binds one image set of a Detail row. IMAGE_FILENAME+suffix must be a TextBox holding a file
    /// name, IMAGE_HOLDER+suffix a Picture that receives the image, and IMAGE_NOT_FOUND+suffix an
    /// optional Label shown while no image is loaded. Returns false when either required control is
    /// missing, cannot be looked up or has the wrong type, and true otherwise, even when the file
    /// is not found. The event handler uses this to find numbered sets.
    /// </summary>
    private bool CheckForIMAGE(Detail detail, string suffix)
    {
      ARControl ctrl_image = null;
      ARControl ctrl_holder = null;
      ARControl ctrl_not_found = null;

      TextBox txt_iname = null;
      Picture pic_iholder = null;
      Label lab_not_found = null;

      string pic_ctrl = "IMAGE_FILENAME";
      string pic_ctrl_holder = "IMAGE_HOLDER";
      string pic_ctrl_not_found = "IMAGE_NOT_FOUND";
      // A one-character suffix, such as the handler's " ", means the plain names; "_2" gives
      // IMAGE_FILENAME_2 and so on.
      if (suffix.Length > 1)
      {
        pic_ctrl += suffix;
        pic_ctrl_holder += suffix;
        pic_ctrl_not_found += suffix;
      }

      string pic_path = null;

      // m_image is reset on each call, so it holds only the image of the last set bound.
      m_image = null;

      try
      {
        // Any failure of the lookup counts as the set being absent.
        ctrl_image = detail.Controls[pic_ctrl];
      }
      catch (OutOfMemoryException)
      {
        return false;
      }
      catch (ArgumentNullException)
      {
        return false;
      }
      catch (ArgumentException)
      {
        return false;
      }
      catch (Exception)
      {
        return false;
      }

      if (ctrl_image == null)
      {
        return false;
      }

      try
      {
        ctrl_holder = detail.Controls[pic_ctrl_holder];
      }
      catch (OutOfMemoryException)
      {
        return false;
      }
      catch (ArgumentNullException)
      {
        return false;
      }
      catch (ArgumentException)
      {
        return false;
      }
      catch (Exception)
      {
        return false;
      }

      if (ctrl_holder == null)
      {
        return false;
      }

      try
      {
        // The not-found label is optional; a failed lookup just leaves it out.
        ctrl_not_found = detail.Controls[pic_ctrl_not_found];
      }
      catch (OutOfMemoryException)
      {
        ctrl_not_found = null;
      }
      catch (ArgumentNullException)
      {
        ctrl_not_found = null;
      }
      catch (ArgumentException)
      {
        ctrl_not_found = null;
      }
      catch (Exception)
      {
        ctrl_not_found = null;
      }

      // The type is checked by its full name, so only that exact class passes, not a subclass. The
      // name field itself is hidden in the output.
      if (ctrl_image.GetType().ToString() == "GrapeCity.ActiveReports.SectionReportModel.TextBox")
      {
        txt_iname = ctrl_image as TextBox;
        if (null != txt_iname)
        {
          txt_iname.Visible = false;
        }
      }
      else
      {
        MessageBox.Show("IMAGE_FILENAME " + m_textbox, m_warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return false;
      }

      if (ctrl_holder.GetType().ToString() == "GrapeCity.ActiveReports.SectionReportModel.Picture")
      {
        pic_iholder = ctrl_holder as Picture;
        if (null != pic_iholder)
        {
          pic_iholder.Visible = true;
        }
      }
      else
      {
        MessageBox.Show("IMAGE_HOLDER " + m_picture, m_warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return false;
      }

      if (ctrl_not_found != null)
      {
        if (ctrl_not_found.GetType().ToString() == "GrapeCity.ActiveReports.SectionReportModel.Label")
        {
          lab_not_found = ctrl_not_found as Label;
          if (null != lab_not_found)
          {
            // The label is made visible first and is hidden again below only if an image loads.
            lab_not_found.Visible = true;
          }
        }
        else
        {
          MessageBox.Show("IMAGE_NOT_FOUND " + m_label, m_warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
      }

      if (null != txt_iname)
      {
        if (txt_iname.Value != null)
        {
          try
          {
            string ss = txt_iname.Value.ToString();
            if (ss != null)
            {
              string filename = ss.Trim();
              if ((filename != null) && (filename.Length >= 1))
              {
                // A name without an extension gets ".BMP", which also sends a failed lookup to the
                // IMG folder. Example: "part7" becomes "part7.BMP"; if that is not found relative
                // to the current folder, PART7.BMP is searched in <reports>\IMG.
                if (Path.HasExtension(filename) == false)
                {
                  filename += ".BMP";
                }

                if (File.Exists(filename) == false)
                {
                  string newFilename = PleaseFindThisFile(filename);
                  if (newFilename != null)
                  {
                    filename = newFilename;
                  }
                }

                if (File.Exists(filename))
                {
                  pic_path = filename;
                }
                else
                {
                  // A missing file is reported each time the row is formatted, and the picture is
                  // cleared below.
                  FileNotFound(filename);
                }
              }
            }
          }
          catch (OutOfMemoryException)
          {
            pic_path = null;
          }
          catch (ArgumentNullException)
          {
            pic_path = null;
          }
          catch (ArgumentException)
          {
            pic_path = null;
          }
          catch (Exception)
          {
            pic_path = null;
          }
        }
      }

      if (pic_path != null)
      {
        try
        {
          // A relative name is made absolute against the current folder; a file that cannot be
          // read as an image leaves m_image null.
          m_image = Image.FromFile(Path.GetFullPath(pic_path));
        }
        catch (OutOfMemoryException)
        {
          m_image = null;
        }
        catch (ArgumentNullException)
        {
          m_image = null;
        }
        catch (ArgumentException)
        {
          m_image = null;
        }
        catch (Exception)
        {
          m_image = null;
        }
      }

      if (m_image != null)
      {
        if (null != lab_not_found)
        {
          lab_not_found.Visible = false;
        }

        if (null != pic_iholder)
        {
          pic_iholder.Image = m_image;
        }
      }
      else if (null != pic_iholder)
      {
        // Without an image the picture is cleared, so an earlier row's image does not remain.
        pic_iholder.Image = null;
      }

      return true;
    }

    /// <summary>
    /// Detail.Format handler, run for each detail row. The unsuffixed set is tried first and, only
    /// when it is absent, sets _1, _2 and so on until one is missing. Example: a section with
    /// IMAGE_FILENAME_1/IMAGE_HOLDER_1 and _2 tries " ", "_1", "_2" and "_3", and stops at "_3".
    /// </summary>
    private void CheckForIMAGE(object sender, EventArgs eArgs)
    {
      string suffix = " ";
      var detail = (Detail)sender;

      if (CheckForIMAGE(detail, suffix))
      {
        return;
      }

      bool more = true;
      int jj = 1;
      while (more)
      {
        suffix = "_" + jj.ToString();
        more = CheckForIMAGE(detail, suffix);
        ++jj;
      }
    }

    /// <summary>
    /// Lets the user pick an XML file, starting in the XML folder; returns "" on cancel.
    /// </summary>
    private string GetXML()
    {
      dlgOpenFile.Filter = m_xml;
      dlgOpenFile.DefaultExt = "xml";
      dlgOpenFile.InitialDirectory = GetXmlDirectory();
      dlgOpenFile.CheckFileExists = true;
      dlgOpenFile.FileName = "*";
      dlgOpenFile.Title = m_open;

      if (dlgOpenFile.ShowDialog(this) == DialogResult.OK)
      {
        return dlgOpenFile.FileName;
      }

      return "";
    }

    /// <summary>
    /// Prepares a loaded layout before it runs and reports any problem with a message box and
    /// false. margin_index 1, 2, 3 and 4 copy the SHT, PRT, SST or USE margin set from
    /// m_regForm.m_data, and any other value keeps the layout's margins. Then the XML data source
    /// is resolved, the Detail section is checked, the image handler is hooked, and each subreport
    /// is loaded from its .rpx and checked the same way, recursively.
    /// </summary>
    private bool CheckRPT(string prefix, SectionReport rpt, int margin_index)
    {
      // set margins

      if (margin_index == 1)
      {
        rpt.PageSettings.Margins.Top = m_regForm.m_data.SHT_Margins.top;
        rpt.PageSettings.Margins.Bottom = m_regForm.m_data.SHT_Margins.bottom;
        rpt.PageSettings.Margins.Left = m_regForm.m_data.SHT_Margins.left;
        rpt.PageSettings.Margins.Right = m_regForm.m_data.SHT_Margins.right;
        rpt.PageSettings.Gutter = m_regForm.m_data.SHT_Margins.gutter;
        if (rpt.PageSettings.Orientation == GrapeCity.ActiveReports.Document.Section.PageOrientation.Portrait)
        {
          // In portrait the print width is set to fill the paper between the new margins: paper
          // 8.5 with margins 1 and 0.75 gives 6.75. Landscape layouts keep their width.
          rpt.PrintWidth = rpt.PageSettings.PaperWidth - rpt.PageSettings.Margins.Left - rpt.PageSettings.Margins.Right;
        }
      }

      if (margin_index == 2)
      {
        rpt.PageSettings.Margins.Top = m_regForm.m_data.PRT_Margins.top;
        rpt.PageSettings.Margins.Bottom = m_regForm.m_data.PRT_Margins.bottom;
        rpt.PageSettings.Margins.Left = m_regForm.m_data.PRT_Margins.left;
        rpt.PageSettings.Margins.Right = m_regForm.m_data.PRT_Margins.right;
        rpt.PageSettings.Gutter = m_regForm.m_data.PRT_Margins.gutter;
        if (rpt.PageSettings.Orientation == GrapeCity.ActiveReports.Document.Section.PageOrientation.Portrait)
        {
          rpt.PrintWidth = rpt.PageSettings.PaperWidth - rpt.PageSettings.Margins.Left - rpt.PageSettings.Margins.Right;
        }
      }

      if (margin_index == 3)
      {
        rpt.PageSettings.Margins.Top = m_regForm.m_data.SST_Margins.top;
        rpt.PageSettings.Margins.Bottom = m_regForm.m_data.SST_Margins.bottom;
        rpt.PageSettings.Margins.Left = m_regForm.m_data.SST_Margins.left;
        rpt.PageSettings.Margins.Right = m_regForm.m_data.SST_Margins.right;
        rpt.PageSettings.Gutter = m_regForm.m_data.SST_Margins.gutter;
        if (rpt.PageSettings.Orientation == GrapeCity.ActiveReports.Document.Section.PageOrientation.Portrait)
        {
          rpt.PrintWidth = rpt.PageSettings.PaperWidth - rpt.PageSettings.Margins.Left - rpt.PageSettings.Margins.Right;
        }
      }

      if (margin_index == 4)
      {
        rpt.PageSettings.Margins.Top = m_regForm.m_data.USE_Margins.top;
        rpt.PageSettings.Margins.Bottom = m_regForm.m_data.USE_Margins.bottom;
        rpt.PageSettings.Margins.Left = m_regForm.m_data.USE_Margins.left;
        rpt.PageSettings.Margins.Right = m_regForm.m_data.USE_Margins.right;
        rpt.PageSettings.Gutter = m_regForm.m_data.USE_Margins.gutter;
        if (rpt.PageSettings.Orientation == GrapeCity.ActiveReports.Document.Section.PageOrientation.Portrait)
        {
          rpt.PrintWidth = rpt.PageSettings.PaperWidth - rpt.PageSettings.Margins.Left - rpt.PageSettings.Margins.Right;
        }
      }

      // Mirror margins are switched on for every report, whatever the margin index.
      rpt.PageSettings.MirrorMargins = true;

      // XMLDataSource

      if (rpt.DataSource == null)
      {
        MessageBox.Show(m_no_datasource, m_warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return false;
      }

      // Only an exact XMLDataSource is resolved; other data sources pass unchanged.
      if (rpt.DataSource.GetType() == typeof(XMLDataSource))
      {
        var rptDataSource = (XMLDataSource)rpt.DataSource;
        if (m_xmlString.Length > 0)
        {
          rptDataSource.FileURL = m_xmlString;
        }

        // The original name is kept for the not-found message.
        string saveFileURL = rptDataSource.FileURL;
        // Resolution order: the given name (a bare one placed in the XML folder, .xml added), then
        // the SAMPLES or IMG remap, then the base name in the XML folder and its remap, then this
        // load's earlier pick, and finally a file dialog. Example: FileURL "parts" first tries
        // <reports>\XML\parts.xml.
        string xmlFilename = Add_Prefix_Suffix(rptDataSource.FileURL, GetXmlDirectory(), ".xml");

        if (File.Exists(xmlFilename) == false)
        {
          string newFilename = PleaseFindThisFile(xmlFilename);
          if (newFilename != null)
          {
            xmlFilename = newFilename;
          }
        }

        if (File.Exists(xmlFilename) == false)
        {
          string xmlFilenameOnly = Path.GetFileNameWithoutExtension(xmlFilename);
          string xmlFilename2 = Add_Prefix_Suffix(xmlFilenameOnly, GetXmlDirectory(), ".xml");

          if (File.Exists(xmlFilename2) == false)
          {
            string newFilename = PleaseFindThisFile(xmlFilename2);
            if (newFilename != null)
            {
              xmlFilename2 = newFilename;
            }
          }

          if (File.Exists(xmlFilename2))
          {
            xmlFilename = xmlFilename2;
          }
          else
          {
            // An earlier pick in this Load_Report is reused without asking.
            if (m_xml_override.Length > 1)
            {
              xmlFilename = m_xml_override;
            }
            else
            {
              FileNotFound(saveFileURL);

              xmlFilenameOnly = GetXML();

              if (xmlFilenameOnly.Length < 1)
              {
                return false;
              }

              xmlFilename2 = Add_Prefix_Suffix(xmlFilenameOnly, GetXmlDirectory(), ".xml");
              if (File.Exists(xmlFilename2))
              {
                // Only the first pick is stored, so the remaining subreports of this load reuse
                // it.
                if (m_xml_override.Length < 1)
                {
                  m_xml_override = xmlFilename2;
                }

                xmlFilename = xmlFilename2;
              }
              else
              {
                FileNotFound(xmlFilename2);
                return false;
              }
            }
          }
        }

        // The recordset pattern is checked only after the file is found.
        if (rptDataSource.RecordsetPattern.Length <= 0)
        {
          MessageBox.Show(m_no_pattern, m_warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
          return false;
        }

        // The resolved path is written back so that the run reads that file.
        rptDataSource.FileURL = xmlFilename;
      }

      // Detail Section

      Detail detail = (Detail)rpt.Sections["Detail"];
      // A layout without a section found under the name Detail is refused with a rename hint.
      if (detail == null)
      {
        MessageBox.Show(m_renameDetail, m_warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return false;
      }

      int numControls = detail.Controls.Count;

      if (numControls <= 0)
      {
        MessageBox.Show(m_no_controls, m_warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return false;
      }

      // The image handler is hooked on every report checked, subreports included, so image fields
      // work at each level.
      detail.Format += new EventHandler(CheckForIMAGE);

      for (int jj = 0; jj < numControls; ++jj)
      {
        var ctrl = detail.Controls[jj];
        // Only subreport controls are processed, matched by exact type name.
        if (ctrl.GetType().ToString() != "GrapeCity.ActiveReports.SectionReportModel.SubReport")
        {
          continue;
        }

        var subreport = (SubReport)ctrl;
        if (subreport.ReportName == null)
        {
          MessageBox.Show("SubReport.ReportName " + m_rpx_warning, m_warning, MessageBoxButtons.OK,
                          MessageBoxIcon.Warning);
          continue;
        }

        string sr_fn = Path.GetFileNameWithoutExtension(subreport.ReportName);
        // A subreport name should start with '-'; a name that does not only draws a warning and is
        // still loaded.
        if (sr_fn.Length > 0 && sr_fn[0] != '-')
        {
          MessageBox.Show("SubReport.ReportName (" + sr_fn + ") " + m_bad_start, m_warning, MessageBoxButtons.OK,
                          MessageBoxIcon.Warning);
        }

        string rpxFilename = subreport.ReportName;
        // An empty prefix adds no folder, only .rpx when the name lacks an extension.
        rpxFilename = Add_Prefix_Suffix(rpxFilename, "", ".rpx");

        // The file is searched from the parent report's folder first, then from the reports
        // directory.
        string rpxFilepath = ReportFileExists(rpxFilename, prefix);

        if (rpxFilepath.Length < 1)
        {
          // The message shows the name placed in the reports directory, and the whole check fails.
          rpxFilename = Add_Prefix_Suffix(rpxFilename, GetReportsDirectory(), ".rpx");
          FileNotFound(rpxFilename);
          return false;
        }

        try
        {
          // prefix now names this subreport's folder; the nested CheckRPT and the subreports after
          // it in this loop search from there.
          prefix = Path.GetDirectoryName(rpxFilepath);

          var srptTrg = new SectionReport();
          using (var tr = XmlReader.Create(rpxFilepath))
          {
            srptTrg.LoadLayout(tr);
          }
          // The layout is attached before it is checked, so the nested check changes the same
          // object the subreport runs.
          subreport.Report = srptTrg;

          // A failure anywhere in the nested chain fails the parent.
          if (false == CheckRPT(prefix, srptTrg, margin_index))
          {
            return false;
          }
        }
        catch (ReportException ex)
        {
          // A report error is shown and the remaining subreports are still processed. Any other
          // exception is shown and makes the whole check fail.
          MessageBox.Show(ex.ToString());
        }
        catch (OutOfMemoryException ex)
        {
          MessageBox.Show(ex.ToString());
          return false;
        }
        catch (ArgumentNullException ex)
        {
          MessageBox.Show(ex.ToString());
          return false;
        }
        catch (ArgumentException ex)
        {
          MessageBox.Show(ex.ToString());
          return false;
        }
        catch (Exception ex)
        {
          MessageBox.Show(ex.ToString());
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Builds a path in the TMP folder, adding the extension only when Filename has none. Example:
    /// ("-TEMP", ".RDF") gives &lt;reports&gt;\TMP\-TEMP.RDF, while a title such as "rev1.2"
    /// already counts as having the extension ".2" and gets no ".pdf".
    /// </summary>
    private string TempName(string Filename, string Ext)
    {
      string tmpDir = GetTmpDirectory();
      return Add_Prefix_Suffix(Filename, tmpDir, Ext);
    }

    /// <summary>
    /// Opens one report in a ViewForm child. An .rpx layout is checked by CheckRPT with
    /// margin_index, run, saved as a temporary .rdf and loaded back as a document; an .rdf is
    /// loaded directly. Errors are shown in message boxes and are not thrown to the caller.
    /// </summary>
    private void Load_Report(string report_name, int margin_index)
    {
      // Each report starts without an earlier XML pick.
      m_xml_override = "";

      string fn = Path.GetFileNameWithoutExtension(report_name);
      // '-' names are refused with the subreport message.
      if (fn.Length > 0 && fn[0] == '-')
      {
        MessageBox.Show(m_subreport + "\n(" + fn.ToLower() + ")", m_warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return;
      }

      try
      {
        // A bare name is placed in the reports directory and given .rpx.
        report_name = Add_Prefix_Suffix(report_name, GetReportsDirectory(), ".rpx");
        string ext = Path.GetExtension(report_name);
        string rpxFilepath = report_name;
        // Only a lowercase ".rpx" extension goes through the folder search; any other file, such
        // as an .rdf, is used as given.
        if (ext.CompareTo(".rpx") == 0)
        {
          rpxFilepath = ReportFileExists(report_name, GetReportsDirectory());
        }

        if (rpxFilepath.Length < 1)
        {
          report_name = Add_Prefix_Suffix(report_name, GetReportsDirectory(), ".rpx");
          FileNotFound(report_name);
          return;
        }
        else
        {
          Cursor saveCursor = Cursor;
          Cursor = Cursors.WaitCursor;

          string prefix = Path.GetDirectoryName(rpxFilepath);

          string rdfName = Path.GetFileNameWithoutExtension(rpxFilepath);

          report_name = rpxFilepath;

          try
          {
            bool rptTest = Path.GetExtension(report_name).ToLower().CompareTo(".rpx") == 0;
            var doc = new SectionDocument();

            if (rptTest)
            {
              var report = new SectionReport();
              using (var tr = XmlReader.Create(report_name))
              {
                report.LoadLayout(tr);
              }
              if (false == CheckRPT(prefix, report, margin_index))
              {
                Cursor = saveCursor;
                return;
              }

              // The report is run, its document is saved to <reports>\TMP\-TEMP.RDF and loaded
              // back, so layouts and saved documents reach the viewer the same way. The same
              // temporary name is reused and deleted once ViewForm has the document.
              report.Run();

              report_name = TempName("-TEMP", ".RDF");

              report.Document.Save(report_name);
            }
            else
            {
              rdfName += ".rdf";
            }

            doc.Load(report_name);

            // The title is the display name from Report_SubName, so an untagged .rdf keeps its
            // extension; m_txtString replaces it when longer than one character.
            rdfName = Report_SubName(rdfName);
            if (m_txtString.Length > 1)
            {
              rdfName = m_txtString;
            }

            var viewForm = new ViewForm(doc, this, rdfName, m_folder);
            if (rptTest)
            {
              File.Delete(report_name);
            }

            // Exports go to TMP\<title>.pdf or .rtf, or to the folder given on the command line;
            // an existing file of that name is deleted first.
            if (m_pdf)
            {
              var exportPdf = new PdfExport();
              string temp_pdf = TempName(rdfName, ".pdf");
              if (m_pdf_folder.Length > 0)
              {
                temp_pdf = m_pdf_folder + "\\" + rdfName + ".pdf";
              }

              File.Delete(temp_pdf);
              exportPdf.Export(doc, temp_pdf);
            }

            if (m_rtf)
            {
              var exportRtf = new RtfExport();
              string temp_rtf = TempName(rdfName, ".rtf");
              if (m_rtf_folder.Length > 0)
              {
                temp_rtf = m_rtf_folder + "\\" + rdfName + ".rtf";
              }

              File.Delete(temp_rtf);
              exportRtf.Export(doc, temp_rtf);
            }

            viewForm.Show();
          }
          catch (ReportException ex)
          {
            MessageBox.Show(ex.ToString());
          }
          catch (OutOfMemoryException ex)
          {
            MessageBox.Show(ex.ToString());
          }
          catch (ArgumentNullException ex)
          {
            MessageBox.Show(ex.ToString());
          }
          catch (ArgumentException ex)
          {
            MessageBox.Show(ex.ToString());
          }
          catch (Exception ex)
          {
            MessageBox.Show(ex.ToString());
          }
          finally
          {
            Cursor = saveCursor;
          }
        }
      }
      catch (ReportException ex)
      {
        MessageBox.Show(ex.ToString());
      }
      catch (OutOfMemoryException ex)
      {
        MessageBox.Show(ex.ToString());
      }
      catch (ArgumentNullException ex)
      {
        MessageBox.Show(ex.ToString());
      }
      catch (ArgumentException ex)
      {
        MessageBox.Show(ex.ToString());
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.ToString());
      }
    }

    #endregion Load Report

    #region Local Attributes

    /// <summary>
    /// Last image loaded by CheckForIMAGE; null when the last set bound had none.
    /// </summary>
    private System.Drawing.Image m_image;

    /// <summary>
    /// Built-in defaults, replaced by LoadResources when the resources have text.
    /// </summary>
    private string m_file_not_found = "(file not found)";
    private string m_warning = "Warning";
    private string m_textbox = "must be a TextBox";
    private string m_picture = "must be a Picture";
    private string m_label = "must be a Label";
    private string m_no_datasource = "DataSource not set!";
    private string m_no_pattern = "DataSource.Pattern not set!";
    private string m_no_controls = "No controls defined!";
    private string m_renameDetail = "Rename DETAIL section to 'Detail'";
    private string m_rpx_warning = "should contain RPX file name";
    private string m_bad_start = "should start with '-'";
    private string m_subreport = "Loading of SubReport not allowed";
    private string m_docs = "Reports (*.rpx)|*.rpx|Documents (*.rdf)|*.rdf||";
    private string m_rpx = "RPX Files (*.rpx)|*.rpx";
    private string m_xml = "XML Files (*.xml)|*.xml";
    private string m_open = "Open";

    #endregion Local Attributes

    #region Event Handlers

    /// <summary>
    /// Opening a file makes its folder the menu folder: both menus are rebuilt there before the
    /// file is loaded with the layout's own margins.
    /// </summary>
    private void mnuFileOpen_Click(object sender, EventArgs e)
    {
      dlgOpenFile.Filter = m_docs;
      dlgOpenFile.DefaultExt = "rpx";
      dlgOpenFile.InitialDirectory = m_folder;
      dlgOpenFile.CheckFileExists = true;
      dlgOpenFile.FileName = "*";
      dlgOpenFile.Title = m_open;
      if (dlgOpenFile.ShowDialog(this) == DialogResult.OK)
      {
        m_folder = Path.GetDirectoryName(dlgOpenFile.FileName);
        LoadDocumentsMenu(m_folder);
        LoadReportsMenu(m_folder);
        Load_Report(dlgOpenFile.FileName, -1);
      }
    }

    /// <summary>
    /// Shows the run dialog (or, when disp is false, takes its data without showing it), stores the
    /// result with write_data, queues the chosen reports with their margin indexes and loads them.
    /// RPX takes priority, then SHT and PRT together, then SST, and USE is added in every case.
    /// Returns whether any report was queued.
    /// </summary>
    private bool RunTheDialog(bool disp, bool nestingOnly)
    {
      string name;
      string ss;
      int k;

      // Stored data is read fresh and clear_rr is called before the dialog is built from it.
      m_regForm.read_data(m_atp);

      m_regForm.clear_rr();

      var runDlg = new RunDialog(m_atp, m_regrun, nestingOnly, m_regForm.m_data);
      if (disp && runDlg.ShowDialog(this) != DialogResult.OK)
      {
        return false;
      }

      // Accepted data is written back before any report runs.
      m_regForm.m_data = runDlg.m_regData;

      m_regForm.write_data(m_atp);

      m_argMarginIndexList.Clear();
      m_argList.Clear();

      m_xmlString = "";
      // An existing XML file chosen here is forced on every report loaded in this run; a missing
      // one is reported and ignored.
      if (runDlg.m_regData.rd.XML_Active && runDlg.m_regData.rd.XML_Text != null)
      {
        name = runDlg.m_regData.rd.XML_Text.Trim();
        if (name.Length > 0)
        {
          ss = name.ToLower();
          name = Add_Prefix_Suffix(ss, GetXmlDirectory(), ".xml");
          if (File.Exists(name))
          {
            m_xmlString = name;
          }
          else
          {
            m_xmlString = "";
            FileNotFound(name);
          }
        }
      }

      if (runDlg.m_regData.rd.RPX_Active)
      {
        if (runDlg.m_regData.rd.RPX_Active && runDlg.m_regData.rd.RPX_Text != null)
        {
          name = runDlg.m_regData.rd.RPX_Text.Trim();
          if (name.Length > 0)
          {
            ss = name.ToLower();
            name = Add_Prefix_Suffix(ss, GetReportsDirectory(), ".rpx");

            string rpxFilepath = ReportFileExists(name, GetReportsDirectory());

            if (rpxFilepath.Length < 1)
            {
              name = Add_Prefix_Suffix(name, GetReportsDirectory(), ".rpx");
              FileNotFound(name);
            }

            // The RPX entry keeps the layout's own margins.
            m_argMarginIndexList.Add(-1);
            m_argList.Add(rpxFilepath);
          }
        }
      }
      else if (runDlg.m_regData.rd.SHT_Active || runDlg.m_regData.rd.PRT_Active)
      {
        if (runDlg.m_regData.rd.SHT_Active && runDlg.m_regData.rd.SHT_Text != null)
        {
          name = runDlg.m_regData.rd.SHT_Text.Trim();
          if (name.Length > 0)
          {
            ss = name.ToLower();
            name = Add_Prefix_Suffix(ss, GetReportsDirectory(), ".rpx");

            string rpxFilepath = ReportFileExists(name, GetReportsDirectory());

            if (rpxFilepath.Length < 1)
            {
              name = Add_Prefix_Suffix(name, GetReportsDirectory(), ".rpx");
              FileNotFound(name);
            }
            else
            {
              // SHT and PRT reports use margin sets 1 and 2; a report that is not found is
              // reported and not queued.
              m_argMarginIndexList.Add(1);
              m_argList.Add(rpxFilepath);
            }
          }
        }

        if (runDlg.m_regData.rd.PRT_Active && runDlg.m_regData.rd.PRT_Text != null)
        {
          name = runDlg.m_regData.rd.PRT_Text.Trim();
          if (name.Length > 0)
          {
            ss = name.ToLower();
            name = Add_Prefix_Suffix(ss, GetReportsDirectory(), ".rpx");

            string rpxFilepath = ReportFileExists(name, GetReportsDirectory());

            if (rpxFilepath.Length < 1)
            {
              name = Add_Prefix_Suffix(name, GetReportsDirectory(), ".rpx");
              FileNotFound(name);
            }
            else
            {
              m_argMarginIndexList.Add(2);
              m_argList.Add(rpxFilepath);
            }
          }
        }
      }
      else if (runDlg.m_regData.rd.SST_Active && runDlg.m_regData.rd.SST_Text != null)
      {
        name = runDlg.m_regData.rd.SST_Text.Trim();
        if (name.Length > 0)
        {
          ss = name.ToLower();
          name = Add_Prefix_Suffix(ss, GetReportsDirectory(), ".rpx");

          string rpxFilepath = ReportFileExists(name, GetReportsDirectory());

          if (rpxFilepath.Length < 1)
          {
            name = Add_Prefix_Suffix(name, GetReportsDirectory(), ".rpx");
            FileNotFound(name);
          }
          else
          {
            // SST uses margin set 3 and USE below uses 4, matching the sets in CheckRPT.
            m_argMarginIndexList.Add(3);
            m_argList.Add(rpxFilepath);
          }
        }
      }

      if (runDlg.m_regData.rd.USE_Active && runDlg.m_regData.rd.USE_Text != null)
      {
        name = runDlg.m_regData.rd.USE_Text.Trim();
        if (name.Length > 0)
        {
          ss = name.ToLower();
          name = Add_Prefix_Suffix(ss, GetReportsDirectory(), ".rpx");

          string rpxFilepath = ReportFileExists(name, GetReportsDirectory());

          if (rpxFilepath.Length < 1)
          {
            name = Add_Prefix_Suffix(name, GetReportsDirectory(), ".rpx");
            FileNotFound(name);
          }
          else
          {
            m_argMarginIndexList.Add(4);
            m_argList.Add(rpxFilepath);
          }
        }
      }

      bool rptTest = m_argList.Count > 0;
      if (rptTest)
      {
        int jj = 0;
        foreach (object arg in m_argList)
        {
          k = (int)m_argMarginIndexList[jj++];

          name = arg.ToString();
          ss = name.ToLower();

          // Load_Report gets the path lowercased; OnDisk and the case-insensitive searches find
          // the file again on a case-sensitive disk.
          Load_Report(ss, k);
        }
      }

      // The queue and the XML override are cleared, so MainForm_Load and later runs start empty.
      m_argMarginIndexList.Clear();
      m_argList.Clear();
      m_xmlString = "";
      return rptTest;
    }

    private void mnuFileRun_Click(object sender, EventArgs e)
    {
      RunTheDialog(true, false);
    }

    private void mnuFileExit_Click(object sender, EventArgs e)
    {
      Application.Exit();
    }

    /// <summary>
    /// The item text is the .rdf file name, so the document in m_folder is opened directly.
    /// </summary>
    private void mnuDocuments_Click(object sender, EventArgs e)
    {
      string fn;
      fn = ((MenuItem)sender).Text;
      Load_Report(m_folder + "\\" + fn, -1);
    }

    /// <summary>
    /// The item Index picks the file name from m_rpxList. The name has no extension, so Load_Report
    /// adds .rpx, and an index outside the list is ignored.
    /// </summary>
    private void mnuReports_Click(object sender, EventArgs e)
    {
      var mnu = (MenuItem)sender;
      if (mnu.Index < 0 || mnu.Index >= m_rpxList.Count)
      {
        return;
      }

      string fn = m_rpxList[mnu.Index].ToString();
      string path = m_folder + "\\" + fn;
      Load_Report(path, -1);
    }

    #endregion Event Handlers

    #region Public Methods

    /// <summary>
    /// Batch with the dialog. A second regFORM reads the stored list of XML files (rr.x) and labels
    /// (rr.t), and the dialog, opened with nestingOnly true, picks SHT, PRT and USE reports, which
    /// are checked and stored. Every XML file is then run with every active report. Returns false
    /// when the list is empty, the dialog is cancelled, no report remains or a file is missing.
    /// </summary>
    public bool Process_RegRun_Prompt()
    {
      string name;
      string ss;

      m_argList.Clear();
      m_argMarginIndexList.Clear();

      var rfInput = new regFORM();
      rfInput.read_data(m_atp);

      if (rfInput.m_data.rr.x.Count <= 0)
      {
        return false;
      }

      rfInput.fill_txt();

      m_regForm.read_data(m_atp);

      var runDlg = new RunDialog(m_atp, m_regrun, true, m_regForm.m_data);
      if (runDlg.ShowDialog(this) != DialogResult.OK)
      {
        return false;
      }

      m_regForm.m_data = runDlg.m_regData;

      m_regForm.clear_rr();

      // A null text switches its report off, so the checks below never read it.
      if (m_regForm.m_data.rd.SHT_Text == null)
      {
        m_regForm.m_data.rd.SHT_Active = false;
      }

      if (m_regForm.m_data.rd.SHT_Active)
      {
        name = m_regForm.m_data.rd.SHT_Text.Trim();
        if (name.Length > 0)
        {
          ss = name;
          name = name.ToLower();
          name = Add_Prefix_Suffix(name, GetReportsDirectory(), ".rpx");

          string rpxFilepath = ReportFileExists(name, GetReportsDirectory());

          // A found report keeps its text as typed; a missing one is switched off and reported.
          if (rpxFilepath.Length > 1)
          {
            m_regForm.m_data.rd.SHT_Text = ss;
          }
          else
          {
            name = Add_Prefix_Suffix(name, GetReportsDirectory(), ".rpx");
            m_regForm.m_data.rd.SHT_Active = false;
            FileNotFound(name);
          }
        }
      }

      if (m_regForm.m_data.rd.PRT_Text == null)
      {
        m_regForm.m_data.rd.PRT_Active = false;
      }

      if (m_regForm.m_data.rd.PRT_Active)
      {
        name = m_regForm.m_data.rd.PRT_Text.Trim();
        if (name.Length > 0)
        {
          ss = name;
          name = name.ToLower();
          name = Add_Prefix_Suffix(name, GetReportsDirectory(), ".rpx");

          string rpxFilepath = ReportFileExists(name, GetReportsDirectory());

          if (rpxFilepath.Length > 1)
          {
            m_regForm.m_data.rd.PRT_Text = ss;
          }
          else
          {
            name = Add_Prefix_Suffix(name, GetReportsDirectory(), ".rpx");
            m_regForm.m_data.rd.PRT_Active = false;
            FileNotFound(name);
          }
        }
      }

      // SST is always off in this batch.
      m_regForm.m_data.rd.SST_Active = false;

      if (m_regForm.m_data.rd.USE_Text == null)
      {
        m_regForm.m_data.rd.USE_Active = false;
      }

      if (m_regForm.m_data.rd.USE_Active)
      {
        name = m_regForm.m_data.rd.USE_Text.Trim();
        if (name.Length > 0)
        {
          ss = name;
          name = name.ToLower();
          name = Add_Prefix_Suffix(name, GetReportsDirectory(), ".rpx");

          string rpxFilepath = ReportFileExists(name, GetReportsDirectory());

          if (rpxFilepath.Length > 1)
          {
            m_regForm.m_data.rd.USE_Text = ss;
          }
          else
          {
            name = Add_Prefix_Suffix(name, GetReportsDirectory(), ".rpx");
            m_regForm.m_data.rd.USE_Active = false;
            FileNotFound(name);
          }
        }
      }

      // No data is written back when no report is left.
      if (m_regForm.m_data.rd.SHT_Active == false && m_regForm.m_data.rd.PRT_Active == false &&
          m_regForm.m_data.rd.USE_Active == false)
      {
        return false;
      }

      m_regForm.write_data(m_atp);

      var srcXml = new ArrayList();
      var srcRpx = new ArrayList();
      var srcLbl = new ArrayList();

      if (m_regForm.m_data.rd.XML_Text == null)
      {
        m_regForm.m_data.rd.XML_Active = false;
      }

      // An active XML choice in the dialog replaces the stored list with that single file; its
      // label is still taken from rr.t at the same index.
      if (m_regForm.m_data.rd.XML_Active)
      {
        rfInput.m_data.rr.x.Clear();
        name = m_regForm.m_data.rd.XML_Text;
        rfInput.m_data.rr.x.Add(name);
      }

      // Order is by XML file, then SHT, PRT and USE. Example: two files with SHT and USE active
      // queue x0-SHT, x0-USE, x1-SHT, x1-USE, with margin sets 1, 4, 1, 4.
      for (int ii = 0; ii < rfInput.m_data.rr.x.Count; ++ii)
      {
        for (int iRPT = 1; iRPT <= 3; ++iRPT)
        {
          if ((iRPT == 1 && m_regForm.m_data.rd.SHT_Active == false) ||
              (iRPT == 2 && m_regForm.m_data.rd.PRT_Active == false) ||
              (iRPT == 3 && m_regForm.m_data.rd.USE_Active == false))
          {
            continue;
          }

          string xmlFilename = rfInput.m_data.rr.x[ii].ToString();
          xmlFilename = xmlFilename.Trim();
          string xfi = xmlFilename.ToLower();
          xmlFilename = Add_Prefix_Suffix(xfi, GetXmlDirectory(), ".xml");

          // Any missing XML or report file ends the batch before any report is opened.
          if (File.Exists(xmlFilename) == false)
          {
            FileNotFound(xmlFilename);
            return false;
          }

          string rptName;

          if (iRPT == 1 && m_regForm.m_data.rd.SHT_Text.Length > 1)
          {
            rptName = m_regForm.m_data.rd.SHT_Text;
            m_argMarginIndexList.Add(1);
            srcXml.Add(xmlFilename);
          }
          else if (iRPT == 2 && m_regForm.m_data.rd.PRT_Text.Length > 1)
          {
            rptName = m_regForm.m_data.rd.PRT_Text;
            m_argMarginIndexList.Add(2);
            srcXml.Add(xmlFilename);
          }
          else if (iRPT == 3 && m_regForm.m_data.rd.USE_Text.Length > 1)
          {
            rptName = m_regForm.m_data.rd.USE_Text;
            m_argMarginIndexList.Add(4);
            srcXml.Add(xmlFilename);
          }
          else
          {
            return false;
          }

          name = rptName;
          name = name.Trim();
          string fi = name.ToLower();
          rptName = Add_Prefix_Suffix(fi, GetReportsDirectory(), ".rpx");

          string rpxFilepath = ReportFileExists(rptName, GetReportsDirectory());

          if (rpxFilepath.Length < 1)
          {
            rptName = Add_Prefix_Suffix(rptName, GetReportsDirectory(), ".rpx");
            FileNotFound(rptName);
            return false;
          }

          srcRpx.Add(rpxFilepath);

          fi = Path.GetFileNameWithoutExtension(name);
          fi = fi.Trim();
          string lbl = rfInput.m_data.rr.t[ii].ToString();
          lbl = lbl.Trim();
          // The window title is the report's base name, with the label in parentheses when the
          // label has more than one character, e.g. "cut list (Part 7)".
          if (lbl.Length > 1)
          {
            srcLbl.Add(fi + " (" + lbl + ")");
          }
          else
          {
            srcLbl.Add(fi);
          }
        }
      }

      if (srcRpx.Count <= 0)
      {
        return false;
      }

      // srcXml, srcRpx, srcLbl and m_argMarginIndexList are filled together, so index ii describes
      // one run; each run sets m_txtString and m_xmlString before Load_Report.
      for (int ii = 0; ii < srcRpx.Count; ++ii)
      {
        int margin_index = (int)m_argMarginIndexList[ii];
        m_txtString = srcLbl[ii].ToString();
        m_xmlString = srcXml[ii].ToString();
        string rpxFilepath = srcRpx[ii].ToString().ToLower();

        Load_Report(rpxFilepath, margin_index);
      }

      m_argMarginIndexList.Clear();
      m_argList.Clear();
      m_xmlString = "";
      m_txtString = "";
      srcXml.Clear();
      srcRpx.Clear();
      srcLbl.Clear();
      return true;
    }

    /// <summary>
    /// Batch without a dialog. Entry i of the stored lists pairs XML file rr.x[i] with report
    /// rr.r[i] and label rr.t[i]. All files are checked first, then each report is opened with its
    /// XML file and the layout's own margins. Returns false for empty lists or at the first missing
    /// file.
    /// </summary>
    public bool Process_RegRun()
    {
      string name;
      string ss;

      m_argList.Clear();
      m_argMarginIndexList.Clear();

      m_regForm.read_data(m_atp);

      if (m_regForm.m_data.rr.x.Count <= 0)
      {
        return false;
      }

      if (m_regForm.m_data.rr.r.Count <= 0)
      {
        return false;
      }

      m_regForm.make_xml_modal();

      m_regForm.fill_txt();

      var srcXml = new ArrayList();
      var srcRpx = new ArrayList();
      var srcLbl = new ArrayList();

      // The loop runs over the report list and reads the XML file and label at the same index.
      for (int ii = 0; ii < m_regForm.m_data.rr.r.Count; ++ii)
      {
        name = m_regForm.m_data.rr.x[ii].ToString();
        name = name.Trim();

        string xfi = name.ToLower();
        name = Add_Prefix_Suffix(xfi, GetXmlDirectory(), ".xml");

        if (File.Exists(name) == false)
        {
          FileNotFound(name);
          return false;
        }

        m_argMarginIndexList.Add(-1);
        srcXml.Add(name);

        ss = m_regForm.m_data.rr.r[ii].ToString();
        ss = ss.Trim();
        string fi = ss.ToLower();
        name = Add_Prefix_Suffix(fi, GetReportsDirectory(), ".rpx");

        string rpxFilepath = ReportFileExists(name, GetReportsDirectory());

        if (rpxFilepath.Length < 1)
        {
          name = Add_Prefix_Suffix(name, GetReportsDirectory(), ".rpx");
          FileNotFound(name);
          return false;
        }

        srcRpx.Add(rpxFilepath);

        fi = Path.GetFileNameWithoutExtension(name);
        fi = fi.Trim();
        // The label slot ends up empty unless the stored text is longer than one character, and an
        // empty label leaves Load_Report to use the report's display name.
        srcLbl.Add(fi);
        srcLbl[ii] = "";

        ss = m_regForm.m_data.rr.t[ii].ToString();
        ss = ss.Trim();
        if (ss.Length > 1)
        {
          srcLbl[ii] = ss;
        }
      }

      for (int ii = 0; ii < srcRpx.Count; ++ii)
      {
        int margin_index = (int)m_argMarginIndexList[ii];

        m_txtString = srcLbl[ii].ToString();

        m_xmlString = srcXml[ii].ToString();

        string rpxFilepath = srcRpx[ii].ToString().ToLower();

        Load_Report(rpxFilepath, margin_index);
      }

      m_argMarginIndexList.Clear();
      m_xmlString = "";
      m_txtString = "";
      srcXml.Clear();
      srcRpx.Clear();
      srcLbl.Clear();

      return true;
    }

    /// <summary>
    /// Builds the run selection from the command line when it names usable reports or XML files,
    /// stores it with write_data and hands over to RunTheDialog in nesting mode. With nothing
    /// usable on the command line, the stored selection is run as it is. Slots 1 to 5 of runit and
    /// fn stand for XML, SHT, PRT, SST and USE.
    /// </summary>
    public bool Process_Prompt(bool disp)
    {
      string name;
      string ss;
      var runit = new bool[7];
      runit[1] = runit[2] = runit[3] = runit[4] = runit[5] = runit[6] = false;
      var fn = new string[7];
      fn[1] = fn[2] = fn[3] = fn[4] = fn[5] = fn[6] = "";
      bool new_runit = false;
      bool xml_clear = false;

      // Without /p the Run menu is disabled later, in MainForm_Load.
      m_noRun = !disp;

      foreach (object obj in m_argList)
      {
        name = obj.ToString();
        ss = name.ToLower();
        if (Path.GetExtension(ss).ToLower() == ".xml")
        {
          continue;
        }
        name = Add_Prefix_Suffix(ss, GetReportsDirectory(), ".rpx");

        string rpxFilepath = ReportFileExists(name, GetReportsDirectory());

        if (rpxFilepath.Length < 1)
        {
          name = Add_Prefix_Suffix(name, GetReportsDirectory(), ".rpx");
          FileNotFound(name);
          continue;
        }

        // [s] or NST goes to SHT, [p] or NPL to PRT, and [ss] or SST to SST. Only non-negative
        // types stop here, so a '-' name (0) fills nothing and any negative type also fills the
        // USE slot. Example: "<reports>\NPL\Job.rpx" has type 22 and fills PRT only.
        int rpt_type = Report_TypeOrFolder(rpxFilepath);
        if (rpt_type == 1 || rpt_type == 11)
        {
          new_runit = true;
          fn[2] = rpxFilepath;
          runit[2] = true;
        }

        if (rpt_type == 2 || rpt_type == 22)
        {
          new_runit = true;
          fn[3] = rpxFilepath;
          runit[3] = true;
        }

        if (rpt_type == -3 || rpt_type == 33)
        {
          new_runit = true;
          fn[4] = rpxFilepath;
          runit[4] = true;
        }

        if (rpt_type >= 0)
        {
          continue;
        }

        new_runit = true;
        runit[5] = true;
        fn[5] = rpxFilepath;
      }

      // Reports named on the command line replace the whole stored selection; otherwise the stored
      // selection is read and its slots are kept.
      if (new_runit)
      {
        xml_clear = true;
      }
      else
      {
        m_regForm.read_data(m_atp);
        m_regForm.clear_rr();
        runit[1] = m_regForm.m_data.rd.XML_Active;
        runit[2] = m_regForm.m_data.rd.SHT_Active;
        runit[3] = m_regForm.m_data.rd.PRT_Active;
        runit[4] = m_regForm.m_data.rd.SST_Active;
        runit[5] = m_regForm.m_data.rd.USE_Active;
        fn[1] = m_regForm.m_data.rd.XML_Text;
        fn[2] = m_regForm.m_data.rd.SHT_Text;
        fn[3] = m_regForm.m_data.rd.PRT_Text;
        fn[4] = m_regForm.m_data.rd.SST_Text;
        fn[5] = m_regForm.m_data.rd.USE_Text;
      }

      // The last existing XML argument fills the XML slot.
      foreach (object obj in m_argList)
      {
        name = obj.ToString();
        ss = name.ToLower();
        if (Path.GetExtension(ss).ToLower() != ".xml")
        {
          continue;
        }

        name = Add_Prefix_Suffix(ss, GetXmlDirectory(), ".xml");

        if (File.Exists(name) == false)
        {
          FileNotFound(name);
          continue;
        }

        xml_clear = true;
        runit[1] = true;
        fn[1] = name;
      }

      // When the command line changed nothing, nothing is written and the dialog runs on the
      // stored data.
      if (xml_clear == false)
      {
        return RunTheDialog(disp, true);
      }

      m_regForm.m_data.rd.XML_Active = runit[1];
      m_regForm.m_data.rd.SHT_Active = runit[2];
      m_regForm.m_data.rd.PRT_Active = runit[3];
      m_regForm.m_data.rd.SST_Active = runit[4];
      m_regForm.m_data.rd.USE_Active = runit[5];
      m_regForm.m_data.rd.XML_Text = fn[1];
      m_regForm.m_data.rd.SHT_Text = fn[2];
      m_regForm.m_data.rd.PRT_Text = fn[3];
      m_regForm.m_data.rd.SST_Text = fn[4];
      m_regForm.m_data.rd.USE_Text = fn[5];
      m_regForm.write_data(m_atp);

      return RunTheDialog(disp, true);
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// Disables Run after an /atp batch or a prompt without /p, then opens any arguments still
    /// queued. RunTheDialog clears the queue, so after a prompt nothing is opened twice.
    /// </summary>
    private void MainForm_Load(object sender, EventArgs e)
    {
      if (m_noRun)
      {
        mnuFileRun.Enabled = false;
      }

      if (m_prompt == 0 || m_prompt == 2)
      {
        string name;
        string ss;
        int k;

        // The last existing XML argument becomes m_xmlString for every report below; a missing one
        // is reported and clears it.
        foreach (object arg in m_argList)
        {
          name = arg.ToString();
          ss = name.ToLower();
          if (Path.GetExtension(ss).ToLower() != ".xml")
          {
            continue;
          }

          name = Add_Prefix_Suffix(ss, GetXmlDirectory(), ".xml");

          if (File.Exists(name) == false)
          {
            m_xmlString = "";
            FileNotFound(name);
            continue;
          }

          m_xmlString = name;
        }

        k = 0;
        foreach (object arg in m_argList)
        {
          // k walks m_argMarginIndexList in step with m_argList, XML entries included.
          int jj = (int)m_argMarginIndexList[k++];

          name = arg.ToString();
          ss = name.ToLower();
          if (Path.GetExtension(ss).ToLower() != ".xml")
          {
            name = Add_Prefix_Suffix(ss, GetReportsDirectory(), ".rpx");

            string rpxFilepath = ReportFileExists(name, GetReportsDirectory());

            if (rpxFilepath.Length < 1)
            {
              name = Add_Prefix_Suffix(name, GetReportsDirectory(), ".rpx");
              FileNotFound(name);
              continue;
            }

            Load_Report(rpxFilepath, jj);
            continue;
          }
        }
      }

      m_argMarginIndexList.Clear();
      m_argList.Clear();
      m_xmlString = "";

      // /x closes the viewer once the queued reports have been opened and exported. The close is
      // posted, as Mono cannot close a form while it is still being shown.
      if (m_exit)
      {
        BeginInvoke(new MethodInvoker(Close));
      }
    }

    private void mnuHelp_Click(object sender, EventArgs e)
    {
      HelpBrowser.Show("Machine/ActiveReports_Viewer.htm");
    }

    private void mnuAbout_Click(object sender, EventArgs e)
    {
      var aboutForm = new About();
      aboutForm.Show(this);
    }

    private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      // Closing clears the stored LastFileName setting and saves the settings.
      Properties.Settings.Default.LastFileName = string.Empty;
      Properties.Settings.Default.Save();
    }

    #endregion Private Methods
  }
}
