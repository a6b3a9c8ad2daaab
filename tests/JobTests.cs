/*
 * Drives the viewer's main form, its child views and its dialogs against a fresh copy of the
 * example reports folder that ReportsTest prepares in Folder. Each test writes layouts, XML data
 * or saved documents into Folder, opens a MainForm and clicks its menu items, then checks the
 * lines of the child views' documents, the returned message texts, the stored registry values and
 * settings, and the files written. Dialogs are answered by handlers that set their controls and
 * click their buttons. J11 and J13 instead start the built program under mono, with Folder as the
 * working directory, and check the files it exports.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ActiveReports_Viewer.Classes;
using ActiveReports_Viewer.Views;
using GrapeCity.ActiveReports.Document;
using Xunit;

/// <summary>
/// One test a job of JOBS.md, through the program's own forms.
/// </summary>
public class JobTests : ReportsTest
{
    /// <summary>
    /// Empty files are enough, since only their names feed the menus. The test expects tags such as
    /// [p] and [ss] to be dropped from report names, and the rpx names to be sorted next to the
    /// example folder's Tool List. An rdf whose name starts with '-' is expected to be left out of
    /// Documents.
    /// </summary>
    [Fact]
    public void J1_MainWindowListsReportsAndDocuments()
    {
        File.WriteAllText(Path.Combine(Folder, "Beta[p].rpx"), "");
        File.WriteAllText(Path.Combine(Folder, "Alpha [ss].rpx"), "");
        File.WriteAllText(Path.Combine(Folder, "Job.rdf"), "");
        File.WriteAllText(Path.Combine(Folder, "-Hidden.rdf"), "");
        var form = new MainForm();

        // The main form is expected to be a maximized MDI parent with these six top menus in this
        // order, and its File menu holds three items.
        Assert.True(form.IsMdiContainer);
        Assert.Equal(FormWindowState.Maximized, form.WindowState);
        Assert.Equal(new[] { "&File", "Documents", "&Report Packages", "&Window", "He&lp", "&About.." },
            Ui.Get<MainMenu>(form, "mnuMain").MenuItems.Cast<MenuItem>().Select(item => item.Text));
        Assert.Equal(3, Menu(form, "mnuFile").MenuItems.Count);
        Assert.Equal(new[] { "Alpha", "Beta", "Tool List" }, Menu(form, "mnuReports").MenuItems.Cast<MenuItem>().Select(item => item.Text));
        Assert.Equal(new[] { "Job.rdf" }, Menu(form, "mnuDocuments").MenuItems.Cast<MenuItem>().Select(item => item.Text));
    }

    /// <summary>
    /// Clicking Tool List is expected to raise no message and to open exactly one view, titled with
    /// the report name. Its lines come from the example job: each tool is followed by its holder.
    /// </summary>
    [Fact]
    public void J2_ReportsMenuRunsTheLayout()
    {
        MainForm form = Main();

        Assert.Empty(Ui.Modal(() => Menu(form, "mnuReports", "Tool List").PerformClick()));

        ViewForm view = Views(form).Single();
        Assert.Equal("Tool List", view.Text);
        Assert.Equal(new[] { "Flat endmill", "Holder BT40 collet chuck", "Ball endmill", "Holder BT40 collet chuck" }, Lines(view));
    }

    [Fact]
    public void J3_FileOpenRunsALayoutOrShowsADocument()
    {
        // The layout and the saved document go into a subfolder, so every way of opening them has
        // to reach the chosen folder and not Folder itself.
        string other = Path.Combine(Folder, "Other");
        // Extra.rpx uses Layout's defaults, the //Tool pattern and job1.xml, and has no subreport,
        // so it yields the two tools without holders.
        Layout("Other/Extra.rpx", "<Detail Name=\"Detail\"><TextBox Name=\"Tool\" DataField=\"@name\"/></Detail>");
        // A one-line SectionDocument is saved as rdf so that it can be shown back unchanged.
        var saved = new SectionDocument();
        saved.Lines.Add(new DocumentLine());
        saved.Lines[0].Texts.Add("Saved line");
        saved.Save(Path.Combine(other, "Saved.rdf"));
        MainForm form = Main();
        // The menus that the user sees while the new view is up: Mono merges them once, as the
        // view is activated, and keeps them on the view.
        MenuItem[] shown = null;
        // The handler fills shown on the first activation only, so later views opened from these
        // menus do not replace it. It uses the parent's MergedMenu and falls back to the active
        // child's when that is null.
        form.MdiChildActivate += delegate { shown = shown ?? (form.MergedMenu ?? form.ActiveMdiChild.MergedMenu).MenuItems.Cast<MenuItem>().ToArray(); };

        // The open dialog is answered with Extra.rpx, and the view's title is expected to drop the
        // extension.
        Ui.Modal(() => Menu(form, "mnuFileOpen").PerformClick(), dialog => Dialogs.Choose(dialog, Path.Combine(other, "Extra.rpx")));
        ViewForm view = Views(form).Single();
        Assert.Equal("Extra", view.Text);
        Assert.Equal(new[] { "Flat endmill", "Ball endmill" }, Lines(view));

        // Each of them opens the chosen folder's file.
        Assert.Empty(Ui.Modal(() => shown.Single(item => item.Text == "&Report Packages").MenuItems.Cast<MenuItem>().Single(item => item.Text == "Extra").PerformClick()));
        Assert.Equal(new[] { "Flat endmill", "Ball endmill" }, Lines(Views(form).Last()));
        Assert.Empty(Ui.Modal(() => shown.Single(item => item.Text == "Documents").MenuItems.Cast<MenuItem>().Single(item => item.Text == "Saved.rdf").PerformClick()));
        Assert.Equal(new[] { "Saved line" }, Lines(Views(form).Last()));

        // Opening the rdf through the dialog adds a fourth view. The views are Extra from the
        // dialog, Extra and Saved.rdf from the merged menus, and this one, so a file that is
        // already shown still gets a new view.
        Ui.Modal(() => Menu(form, "mnuFileOpen").PerformClick(), dialog => Dialogs.Choose(dialog, Path.Combine(other, "Saved.rdf")));
        Assert.Equal(new[] { "Saved line" }, Lines(Views(form).Last()));
        Assert.Equal(4, Views(form).Length);
    }

    [Fact]
    public void J4_DocumentsMenuShowsASavedDocument()
    {
        // Job.rdf is a valid saved document. Cut.rdf is cut off after an opening tag.
        var saved = new SectionDocument();
        saved.Lines.Add(new DocumentLine());
        saved.Lines[0].Texts.Add("Saved line");
        saved.Save(Path.Combine(Folder, "Job.rdf"));
        File.WriteAllText(Path.Combine(Folder, "Cut.rdf"), "<Document><Line>");
        MainForm form = Main();

        // The broken Cut.rdf is expected to give exactly one message and to open no view. Job.rdf
        // is then the only view, titled with its file name including the extension.
        Assert.Single(Ui.Modal(() => Menu(form, "mnuDocuments", "Cut.rdf").PerformClick()));
        Menu(form, "mnuDocuments", "Job.rdf").PerformClick();

        ViewForm view = Views(form).Single();
        Assert.Equal("Job.rdf", view.Text);
        Assert.Equal(new[] { "Saved line" }, Lines(view));
    }

    [Fact]
    public void J5_SubreportsAreFoundCheckedAndNested()
    {
        // The //Tool[1] pattern limits Parent to the first tool. That record is followed by the
        // holder from the example -Holders layout and then by the Ops records.
        Layout("Parent.rpx", "<Detail Name=\"Detail\"><TextBox Name=\"Tool\" DataField=\"@name\"/>"
            + "<SubReport Name=\"Own\" ReportName=\"-Holders\"/><SubReport Name=\"Tagged\" ReportName=\"Ops\"/></Detail>", "//Tool[1]");
        // Ops is put in MSC and -Inner in NST, while the layouts name them by bare report name, so
        // the run has to find them in those subfolders.
        Layout("MSC/Ops.rpx", "<Detail Name=\"Detail\"><TextBox Name=\"Op\" DataField=\"@comment\"/><SubReport Name=\"Inner\" ReportName=\"-Inner\"/></Detail>", "//Operation");
        // /Job matches one record, so -Inner adds one 'inner' line after each Operation: Contour,
        // inner, Pocket, inner.
        Layout("NST/-Inner.rpx", "<Detail Name=\"Detail\"><Label Name=\"Mark\" Text=\"inner\"/></Detail>", "/Job");
        MainForm form = Main();

        var texts = Ui.Modal(() => Menu(form, "mnuReports", "Parent").PerformClick());

        // A subreport named without a leading '-' is expected to give a single notice starting
        // with this text, while the report is still shown.
        Assert.StartsWith("SubReport.ReportName (Ops) Report was generated", texts.Single());
        Assert.Equal(new[] { "Flat endmill", "Holder BT40 collet chuck", "Contour", "inner", "Pocket", "inner" }, Lines(Views(form).Single()));

        // Once -Inner.rpx is deleted, the last message is the upper-cased path of -inner.rpx
        // directly in Folder, with '(file not found)' below it. Slashes are compared as
        // backslashes. No second view is added, so a report with a missing subreport is not shown.
        File.Delete(Path.Combine(Folder, "NST", "-Inner.rpx"));
        texts = Ui.Modal(() => Menu(form, "mnuReports", "Parent").PerformClick());
        Assert.Equal(Path.Combine(Folder, "-inner.rpx").Replace('/', '\\').ToUpper() + "\n(file not found)", texts.Last().Replace('/', '\\'));
        Assert.Single(Views(form));
    }

    [Fact]
    public void J6_PicturesAreLoadedPerRecord()
    {
        // There are three records: a bare picture name without an extension, a file that does not
        // exist, and an absolute path from another machine that ends in SAMPLES\MILL.
        File.WriteAllText(Path.Combine(Folder, "XML", "job1.xml"),
            "<Job><Tool name=\"a\" image=\"endmill\"/><Tool name=\"b\" image=\"missing.bmp\"/><Tool name=\"c\" image=\"C:\\Shop\\SAMPLES\\MILL\\part.bmp\"/></Job>");
        // The copy puts part.bmp under Folder's SST sample tree, where c's path is expected to be
        // resolved by its SAMPLES\MILL tail.
        Directory.CreateDirectory(Path.Combine(Folder, "SST", "SAMPLES", "MILL"));
        File.Copy(Path.Combine(Folder, "IMG", "endmill.bmp"), Path.Combine(Folder, "SST", "SAMPLES", "MILL", "part.bmp"));
        // The picture controls share the suffix _1 with the file name field. The label's text is
        // expected to appear only in a line whose picture was not found.
        Layout("Pictures.rpx", "<Detail Name=\"Detail\"><TextBox Name=\"Tool\" DataField=\"@name\"/><TextBox Name=\"IMAGE_FILENAME_1\" DataField=\"@image\"/>"
            + "<Picture Name=\"IMAGE_HOLDER_1\"/><Label Name=\"IMAGE_NOT_FOUND_1\" Text=\"(no picture)\"/></Detail>");
        MainForm form = Main();

        var texts = Ui.Modal(() => Menu(form, "mnuReports", "Pictures").PerformClick());

        // Only the missing file is reported, by its upper-cased name. The bare name 'endmill' is
        // found without any message.
        Assert.Equal(new[] { "MISSING.BMP\n(file not found)" }, texts);
        // Records a and c each get one image, and b gets none but carries the label's text.
        var lines = Ui.Get<SectionDocument>(Views(form).Single(), "doc").Lines;
        Assert.Equal(new[] { "a", "b (no picture)", "c" }, lines.Select(line => line.Text));
        Assert.Single(lines[0].Images);
        Assert.Empty(lines[1].Images);
        Assert.Single(lines[2].Images);
    }

    [Fact]
    public void J7_XmlDataIsSearchedForThenAskedForOnce()
    {
        const string detail = "<Detail Name=\"Detail\"><TextBox Name=\"Tool\" DataField=\"@name\"/><SubReport Name=\"Sub\" ReportName=\"-Lost\"/></Detail>";
        // The absolute source path does not exist, yet the report is expected to run with no
        // message, using job1.xml from the reports folder.
        Layout("Moved.rpx", "<Detail Name=\"Detail\"><TextBox Name=\"Tool\" DataField=\"@name\"/></Detail>", "//Tool", "C:\\Jobs\\job1.xml");
        Layout("Lost.rpx", detail, "//Tool", "lost.xml");
        // The subreport names the same missing lost.xml. The two texts expected below show that
        // the user is asked once per run, and the chosen file serves both the report and the
        // subreport.
        Layout("-Lost.rpx", "<Detail Name=\"Detail\"><TextBox Name=\"Holder\" DataField=\"@name\"/></Detail>", "//Holder", "lost.xml");
        MainForm form = Main();

        Assert.Empty(Ui.Modal(() => Menu(form, "mnuReports", "Moved").PerformClick()));
        Assert.Equal(new[] { "Flat endmill", "Ball endmill" }, Lines(Views(form).Single()));

        var texts = Ui.Modal(() => Menu(form, "mnuReports", "Lost").PerformClick(), dialog => Dialogs.Choose(dialog, Path.Combine(Folder, "XML", "job1.xml")));
        Assert.Equal(new[] { "LOST.XML\n(file not found)", "Open..." }, texts);
        // Each tool is followed by the name of the holder matched by //Holder in the chosen
        // job1.xml.
        Assert.Equal(new[] { "Flat endmill", "BT40 collet chuck", "Ball endmill", "BT40 collet chuck" }, Lines(Views(form).Last()));

        // A second run of Lost with no answer to its dialog again gives two texts and adds no
        // view, so the file chosen before is not kept between runs.
        Assert.Equal(2, Ui.Modal(() => Menu(form, "mnuReports", "Lost").PerformClick()).Count);
        Assert.Equal(2, Views(form).Length);
    }

    [Fact]
    public void J8_FaultyLayoutsAreNamedAndNotShown()
    {
        // Four faulty layouts: source: null writes no XMLDataSource, an empty pattern, a detail
        // section named in upper case, and a detail with no controls.
        Layout("NoSource.rpx", "<Detail Name=\"Detail\"><Label Name=\"A\" Text=\"a\"/></Detail>", source: null);
        Layout("NoPattern.rpx", "<Detail Name=\"Detail\"><Label Name=\"A\" Text=\"a\"/></Detail>", "");
        Layout("NoDetail.rpx", "<Detail Name=\"DETAIL\"><Label Name=\"A\" Text=\"a\"/></Detail>");
        Layout("Empty.rpx", "<Detail Name=\"Detail\"/>");
        MainForm form = Main();

        // Report names and expected messages are paired by grouping on index / 2. First is the
        // menu text and Last is the single message expected for that report.
        foreach (var fault in new[] { "NoSource", "(no data source)", "NoPattern", "(no pattern)", "NoDetail", "Detail", "Empty", "(no controls)" }
            .Select((text, i) => new { text, i }).GroupBy(x => x.i / 2, x => x.text))
        {
            Assert.Equal(new[] { fault.Last() }, Ui.Modal(() => Menu(form, "mnuReports", fault.First()).PerformClick()));
        }
        // None of the faulty layouts is shown.
        Assert.Empty(Views(form));
    }

    [Fact]
    public void J9_RunDialogRunsTheChosenReportsAndKeepsTheChoices()
    {
        // job2.xml replaces the layouts' own source through xml_CHECK and xml_EDIT.
        File.WriteAllText(Path.Combine(Folder, "XML", "job2.xml"), "<Job><Tool number=\"7\" name=\"Drill\"/><Holder name=\"ER32\"/></Job>");
        MainForm form = Main();

        Ui.Modal(() => Menu(form, "mnuFileRun").PerformClick(), dialog =>
        {
            Ui.Get<CheckBox>(dialog, "sht_CHECK").Checked = true;
            Ui.Get<CheckBox>(dialog, "use_CHECK").Checked = true;
            Ui.Get<CheckBox>(dialog, "xml_CHECK").Checked = true;
            Ui.Get<TextBox>(dialog, "xml_EDIT").Text = Path.Combine(Folder, "XML", "job2.xml");
            Ui.Get<Button>(dialog, "bttnOK").PerformClick();
            return true;
        });

        // The sht group is expected to give Setup and the use group Tool List, in that order.
        Assert.Equal(new[] { "Setup", "Tool List" }, Views(form).Select(view => view.Text));
        Assert.Equal(new[] { "Tool 7 Drill" }, Lines(Views(form)[0]));
        // The job2 tool has no picture, so the label's text follows its name, and its holder line
        // comes next.
        Assert.Equal(new[] { "Drill (no picture)", "Holder ER32" }, Lines(Views(form)[1]));

        // A second main form's Run dialog is only read. The groups chosen above are expected to be
        // kept, with prt and sst still off.
        var checks = new bool[0];
        Ui.Modal(() => Menu(Main(), "mnuFileRun").PerformClick(), dialog =>
        {
            checks = new[] { "sht_CHECK", "prt_CHECK", "sst_CHECK", "use_CHECK", "xml_CHECK" }.Select(name => Ui.Get<CheckBox>(dialog, name).Checked).ToArray();
            return false;
        });
        Assert.Equal(new[] { true, false, false, true, true }, checks);
    }

    [Fact]
    public void J10_MarginsAreEditedStoredAndApplied()
    {
        var shown = new string[0];
        RunDialog run = null;
        MainForm form = Main();

        Ui.Modal(() => Menu(form, "mnuFileRun").PerformClick(), dialog =>
        {
            // One handler serves both dialogs: the RunDialog comes first, and the MarginDialog
            // comes second, once the sht_MARGINS click has opened it.
            var margins = dialog as MarginDialog;
            if (margins == null)
            {
                run = (RunDialog)dialog;
                Ui.Get<CheckBox>(run, "sht_CHECK").Checked = true;
                // BeginInvoke delays the click until this handler has returned, so the margin
                // dialog opens from the run dialog's message loop instead of inside the handler.
                run.BeginInvoke((MethodInvoker)(() => Ui.Get<Button>(run, "sht_MARGINS").PerformClick()));
                return true;
            }
            // The defaults shown are expected to be 1.0 for each margin and 0.0 for the gutter.
            shown = new[] { "mTop", "mLeft", "mRight", "mBottom", "mGutter" }.Select(name => Ui.Get<TextBox>(margins, name).Text).ToArray();
            Ui.Get<TextBox>(margins, "mLeft").Text = "0.5";
            // -2 and x are expected to be rejected, leaving Right at 1 and Gutter at 0, while Left
            // takes 0.5.
            Ui.Get<TextBox>(margins, "mRight").Text = "-2";
            Ui.Get<TextBox>(margins, "mGutter").Text = "x";
            Ui.Get<Button>(margins, "bttnOK").PerformClick();
            // The run dialog is confirmed only after the margin dialog has closed.
            run.BeginInvoke((MethodInvoker)(() => Ui.Get<Button>(run, "bttnOK").PerformClick()));
            return true;
        });

        Assert.Equal(new[] { "1.0", "1.0", "1.0", "1.0", "0.0" }, shown);
        // The new left margin is stored under the main key as well as applied.
        Assert.Equal("0.5", Stored("SHT_Margins.left"));
        var document = Ui.Get<SectionDocument>(Views(form).Single(), "doc");
        Assert.Equal(new[] { 1f, 0.5f, 1f, 1f, 0f }, new[] { document.PageSettings.Margins.Top, document.PageSettings.Margins.Left,
            document.PageSettings.Margins.Right, document.PageSettings.Margins.Bottom, document.PageSettings.Gutter });
        // PrintWidth follows the page width less the margins: 8.5 - 0.5 left - 1 right = 7.
        Assert.Equal(7f, document.PrintWidth);
    }

    /// <summary>
    /// Starts the program as its users do, and waits for it to end.
    /// </summary>
    void Start(string arguments)
    {
        // The exe is looked for next to the test assembly. Because the working directory is
        // Folder, relative names in the arguments resolve inside the copied reports folder.
        string exe = Path.Combine(Path.GetDirectoryName(new Uri(typeof(JobTests).Assembly.CodeBase).LocalPath), "ActiveReports_Viewer.exe");
        using (Process program = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments) { UseShellExecute = false, WorkingDirectory = Folder }))
        {
            // A run that has not ended within 60 seconds, or that ends with a non-zero code, fails
            // the test.
            Assert.True(program.WaitForExit(60000));
            Assert.Equal(0, program.ExitCode);
        }
    }

    [Fact]
    public void J11_CommandLineRunsAndExports()
    {
        Directory.CreateDirectory(Path.Combine(Folder, "out"));

        // /pdf alone writes into Folder's TMP. For the rtf path only the folder is used and the
        // file is named after the report, so out/job.rtf gives out/Setup.rtf.
        Start("setup[s].rpx job1.xml /pdf /rtf out/job.rtf /x");

        // The PDF text operator and the RTF paragraph mark each show that the setup lines for
        // tools 1 and 2 were rendered.
        Assert.Contains("(Tool 1 Flat endmill) Tj", File.ReadAllText(Path.Combine(Folder, "TMP", "Setup.pdf")));
        Assert.Contains("Tool 2 Ball endmill\\par", File.ReadAllText(Path.Combine(Folder, "out", "Setup.rtf")));
    }

    [Fact]
    public void J12_PromptedStartFillsTheRunDialog()
    {
        var form = new MainForm();
        // Private fields are set directly to give the form the state that a prompted command line
        // would leave it in.
        Ui.Set(form, "m_prompt", 1);
        Ui.Get<System.Collections.ArrayList>(form, "m_argList").AddRange(new[] { "tools[p].rpx", "setup[s].rpx" });
        var combos = new string[0];

        Ui.Modal(() => form.Process_Prompt(true), dialog =>
        {
            combos = new[] { "sht", "prt", "sst", "use" }.Select(group => Ui.Get<CheckBox>(dialog, group + "_CHECK").Checked + " " + Ui.Get<ComboBox>(dialog, group + "_COMBO").Text).ToArray();
            Ui.Get<Button>(dialog, "bttnOK").PerformClick();
            return true;
        });

        // Groups named in the arguments come up checked and show their report's name. The others
        // stay unchecked and show the default names.
        Assert.Equal(new[] { "True Setup", "True Tools", "False Operations", "False Tool List" }, combos);
        // Only the two checked groups open views, sht first.
        Assert.Equal(new[] { "Setup", "Tools" }, Views(form).Select(view => view.Text));
    }

    [Fact]
    public void J13_BatchFromTheRegistry()
    {
        const string atp = Key + "\\ATP";
        File.WriteAllText(Path.Combine(Folder, "XML", "job2.xml"), "<Job><Tool number=\"7\" name=\"Drill\"/></Job>");
        // Three lists are stored under the ATP subkey only, so a run that finds them must have
        // used that subkey.
        Store("rr.x", new[] { "job1", "job2" }, atp);
        Store("rr.r", new[] { "setup[s]", "tools[p]", "setup[s]" }, atp);
        Store("rr.t", new[] { "First" }, atp);

        Start("/rr /atp /pdf /x");

        // Three PDFs are expected in TMP, and Setup.pdf holds the job2 tool.
        Assert.Equal(new[] { "First.pdf", "Setup.pdf", "Tools.pdf" }, Directory.GetFiles(Path.Combine(Folder, "TMP")).Select(Path.GetFileName).OrderBy(name => name));
        Assert.Contains("(Tool 7 Drill) Tj", File.ReadAllText(Path.Combine(Folder, "TMP", "Setup.pdf")));

        Directory.CreateDirectory(Path.Combine(Folder, "runs"));
        File.Copy(Path.Combine(Folder, "XML", "job1.xml"), Path.Combine(Folder, "runs", "job1.xml"));
        // 'runs\job1' is relative, so the current directory is set to Folder for the in-process
        // run that uses the main key.
        Environment.CurrentDirectory = Folder;
        Store("rr.x", new[] { "runs\\job1", "job2" });
        Store("rr.t", new[] { "Left", "Right" });
        var form = new MainForm();
        Ui.Set(form, "m_regrun", true);
        Ui.Modal(() => form.Process_RegRun_Prompt(), dialog =>
        {
            Ui.Get<CheckBox>(dialog, "sht_CHECK").Checked = true;
            Ui.Get<CheckBox>(dialog, "use_CHECK").Checked = true;
            Ui.Get<Button>(dialog, "bttnOK").PerformClick();
            return true;
        });
        // Each checked group runs once for each of the two stored entries. Each title carries the
        // entry in parentheses, which gives four views.
        Assert.Equal(new[] { "Setup[s] (Left)", "Tool List (Left)", "Setup[s] (Right)", "Tool List (Right)" }, Views(form).Select(view => view.Text));

        form = new MainForm();
        // With m_noRun set before Show, the Run item is expected to be disabled.
        Ui.Set(form, "m_noRun", true);
        form.Show();
        Assert.False(Menu(form, "mnuFileRun").Enabled);
    }

    [Fact]
    public void J14_SaveAsWritesEachFormatAndOffersTheFolderNextTime()
    {
        string saved = Path.Combine(Folder, "saved");
        Directory.CreateDirectory(saved);
        MainForm form = Main();
        Menu(form, "mnuReports", "Tool List").PerformClick();
        ViewForm view = Views(form).Single();
        var offered = new List<string>();

        foreach (string format in new[] { "RDF", "PDF", "HTM", "RTF", "TXT", "TIF", "XLS" })
        {
            // Each file is named after its format, so the name offered by the next dialog shows
            // whether the previous choice was remembered.
            string path = Path.Combine(saved, "tools-" + format + "." + format.ToLower());
            var texts = Ui.Modal(() => Menu(view, "mnu" + format).PerformClick(), dialog =>
            {
                FileDialog save = Dialogs.Of(dialog);
                // Only dialogs that yield a FileDialog are recorded, by initial folder and file
                // name. Every dialog is answered with path.
                if (save != null) offered.Add(save.InitialDirectory + "|" + save.FileName);
                return Dialogs.Choose(dialog, path);
            });
            // Each save is expected to show a Save text and then File Saved.
            Assert.Equal(new[] { "Save", "File Saved" }, texts);
            if (format == "TIF")
            {
                // TIF is binary, so only the image height is checked.
                using (var tiff = System.Drawing.Image.FromFile(path)) Assert.Equal(1056, tiff.Height);
            }
            else
            {
                Assert.Contains("Flat endmill", File.ReadAllText(path));
            }
        }
        // The first dialog offers Folder and the view title. The second offers the folder chosen
        // for RDF and that file's name without the extension.
        Assert.Equal(Folder + "|Tool List", offered[0]);
        Assert.Equal(saved + "|tools-RDF", offered[1]);
        // The folder is stored in the registry and the last name in the user settings.
        Assert.Equal(saved, Stored("LastPath"));
        Assert.Equal("tools-XLS", Settings["LastFileName"]);

        // With no file chosen only the Save text appears. A 300-character name is expected to fail
        // with a second message other than File Saved.
        Assert.Equal(new[] { "Save" }, Ui.Modal(() => Menu(view, "mnuPDF").PerformClick()));
        var failed = Ui.Modal(() => Menu(view, "mnuPDF").PerformClick(), dialog => Dialogs.Choose(dialog, Path.Combine(saved, new string('x', 300) + ".pdf")));
        Assert.Equal(2, failed.Count);
        Assert.NotEqual("File Saved", failed[1]);
    }

    [Fact]
    public void J15_HelpOpensTheMatchingPage()
    {
        string log = Path.Combine(Folder, "browser.log");
        string browser = Path.Combine(Folder, "browser.sh");
        // The script appends each URL it is given to browser.log. The test expects help to be
        // opened through the program named in BROWSER, so the calls can be counted without a real
        // browser.
        File.WriteAllText(browser, "#!/bin/sh\necho \"$1\" >> '" + log + "'\n");
        Process.Start("chmod", "+x " + browser).WaitForExit();
        Environment.SetEnvironmentVariable("BROWSER", browser);
        MainForm form = Main();
        Menu(form, "mnuReports", "Tool List").PerformClick();
        var run = new RunDialog(false, false, false, new RegDATA());
        var margins = new MarginDialog();
        run.Show();
        margins.Show();

        Menu(form, "mnuHelp").PerformClick();
        // The last item of the viewer's toolbar is clicked as the view's help button.
        Ui.Get<GrapeCity.ActiveReports.Viewer.Win.Viewer>(Views(form).Single(), "arvMain").Toolbar.ToolStrip.Items.Cast<ToolStripItem>().Last().PerformClick();
        Ui.Get<Button>(run, "bttnHelp").PerformClick();
        Ui.Get<Button>(margins, "bttnHelp").PerformClick();
        // HelpBrowser.Show is reached by reflection with an empty page. default.htm is among the
        // pages expected.
        typeof(MainForm).Assembly.GetType("ActiveReports_Viewer.Help.HelpBrowser").GetMethod("Show").Invoke(null, new object[] { "" });

        // The script runs in separate processes, so the test waits up to 100 × 100 ms for five
        // logged lines.
        for (int wait = 0; wait < 100 && (!File.Exists(log) || File.ReadAllLines(log).Length < 5); wait++) System.Threading.Thread.Sleep(100);
        Uri[] uris = File.ReadAllLines(log).Select(uri => new Uri(uri)).ToArray();
        // Each URL must be a local file URI with no host, and each page must exist on disk.
        Assert.All(uris, uri => Assert.Equal("", uri.Host));
        string[] pages = uris.Select(uri => uri.LocalPath).ToArray();
        Assert.Equal(new[] { "ActiveReports_Report_Margins.htm", "ActiveReports_Selection.htm", "ActiveReports_Viewer.htm", "ActiveReports_Viewer_Report_Window.htm", "default.htm" },
            pages.Select(Path.GetFileName).OrderBy(name => name));
        Assert.All(pages, page => Assert.True(File.Exists(page)));
    }

    [Fact]
    public void J16_AboutWindowListAndExit()
    {
        MainForm form = Main();
        Menu(form, "mnuReports", "Tool List").PerformClick();

        Menu(form, "mnuAbout").PerformClick();
        // The About window is expected as an owned form whose single label names the program.
        Assert.Contains("ActiveReports_Viewer", form.OwnedForms.OfType<About>().Single().Controls.OfType<Label>().Single().Text);

        // The Window list is filled by calling PopulateWindowMenu directly, and it lists the one
        // open view, numbered.
        Ui.Call(Menu(form, "mnuWindow"), "PopulateWindowMenu");
        Assert.Equal(new[] { "&1 Tool List" }, Menu(form, "mnuWindow").MenuItems.Cast<MenuItem>().Select(item => item.Text));

        // LastFileName is set just before exit so that the test can see the exit reset it to
        // empty.
        Settings["LastFileName"] = "tools";
        Menu(form, "mnuFileExit").PerformClick();
        // DoEvents lets the close finish before IsDisposed is checked.
        Application.DoEvents();
        Assert.True(form.IsDisposed);
        Assert.Equal("", Settings["LastFileName"]);
    }
}
