using System.IO;
using System.Linq;
using System.Windows.Forms;
using ActiveReports_Viewer.Views;
using GrapeCity.ActiveReports.Document;
using Xunit;

/// <summary>
/// One test a job of JOBS.md, through the program's own forms.
/// </summary>
public class JobTests : ReportsTest
{
    [Fact]
    public void J1_MainWindowListsReportsAndDocuments()
    {
        File.WriteAllText(Path.Combine(Folder, "Beta[p].rpx"), "");
        File.WriteAllText(Path.Combine(Folder, "Alpha [ss].rpx"), "");
        File.WriteAllText(Path.Combine(Folder, "Job.rdf"), "");
        File.WriteAllText(Path.Combine(Folder, "-Hidden.rdf"), "");
        var form = new MainForm();

        Assert.True(form.IsMdiContainer);
        Assert.Equal(FormWindowState.Maximized, form.WindowState);
        Assert.Equal(new[] { "&File", "Documents", "&Report Packages", "&Window", "He&lp", "&About.." },
            Ui.Get<MainMenu>(form, "mnuMain").MenuItems.Cast<MenuItem>().Select(item => item.Text));
        Assert.Equal(3, Menu(form, "mnuFile").MenuItems.Count);
        Assert.Equal(new[] { "Alpha", "Beta", "Tool List" }, Menu(form, "mnuReports").MenuItems.Cast<MenuItem>().Select(item => item.Text));
        Assert.Equal(new[] { "Job.rdf" }, Menu(form, "mnuDocuments").MenuItems.Cast<MenuItem>().Select(item => item.Text));
    }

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
        MainForm form = Main();
        string nst = Path.Combine(Folder, "NST");

        Ui.Modal(() => Menu(form, "mnuFileOpen").PerformClick(), dialog => Dialogs.Choose(dialog, Path.Combine(nst, "Setup[s].rpx")));
        ViewForm view = Views(form).Single();
        Assert.Equal("Setup", view.Text);
        Assert.Equal(new[] { "Tool 1 Flat endmill", "Tool 2 Ball endmill" }, Lines(view));
        Assert.Equal(new[] { "Setup" }, Menu(form, "mnuReports").MenuItems.Cast<MenuItem>().Select(item => item.Text));

        Ui.Get<SectionDocument>(view, "doc").Save(Path.Combine(nst, "Saved.rdf"));
        Ui.Modal(() => Menu(form, "mnuFileOpen").PerformClick(), dialog => Dialogs.Choose(dialog, Path.Combine(nst, "Saved.rdf")));
        Assert.Equal(new[] { "Tool 1 Flat endmill", "Tool 2 Ball endmill" }, Lines(Views(form).Last()));
        Assert.Equal(new[] { "Saved.rdf" }, Menu(form, "mnuDocuments").MenuItems.Cast<MenuItem>().Select(item => item.Text));
    }

    [Fact]
    public void J4_DocumentsMenuShowsASavedDocument()
    {
        var saved = new SectionDocument();
        saved.Lines.Add(new DocumentLine());
        saved.Lines[0].Texts.Add("Saved line");
        saved.Save(Path.Combine(Folder, "Job.rdf"));
        MainForm form = Main();

        Menu(form, "mnuDocuments", "Job.rdf").PerformClick();

        ViewForm view = Views(form).Single();
        Assert.Equal("Job.rdf", view.Text);
        Assert.Equal(new[] { "Saved line" }, Lines(view));
    }

    [Fact]
    public void J5_SubreportsAreFoundCheckedAndNested()
    {
        Layout("Parent.rpx", "<Detail Name=\"Detail\"><TextBox Name=\"Tool\" DataField=\"@name\"/>"
            + "<SubReport Name=\"Own\" ReportName=\"-Holders\"/><SubReport Name=\"Tagged\" ReportName=\"Ops\"/></Detail>", "//Tool[1]");
        Layout("MSC/Ops.rpx", "<Detail Name=\"Detail\"><TextBox Name=\"Op\" DataField=\"@comment\"/><SubReport Name=\"Inner\" ReportName=\"-Inner\"/></Detail>", "//Operation");
        Layout("NST/-Inner.rpx", "<Detail Name=\"Detail\"><Label Name=\"Mark\" Text=\"inner\"/></Detail>", "/Job");
        MainForm form = Main();

        var texts = Ui.Modal(() => Menu(form, "mnuReports", "Parent").PerformClick());

        Assert.StartsWith("SubReport.ReportName (Ops) Report was generated", texts.Single());
        Assert.Equal(new[] { "Flat endmill", "Holder BT40 collet chuck", "Contour", "inner", "Pocket", "inner" }, Lines(Views(form).Single()));

        File.Delete(Path.Combine(Folder, "NST", "-Inner.rpx"));
        texts = Ui.Modal(() => Menu(form, "mnuReports", "Parent").PerformClick());
        Assert.Equal(Path.Combine(Folder, "-inner.rpx").Replace('/', '\\').ToUpper() + "\n(file not found)", texts.Last().Replace('/', '\\'));
        Assert.Single(Views(form));
    }

    [Fact]
    public void J6_PicturesAreLoadedPerRecord()
    {
        File.WriteAllText(Path.Combine(Folder, "XML", "job1.xml"),
            "<Job><Tool name=\"a\" image=\"endmill\"/><Tool name=\"b\" image=\"missing.bmp\"/><Tool name=\"c\" image=\"C:\\Shop\\SAMPLES\\MILL\\part.bmp\"/></Job>");
        Directory.CreateDirectory(Path.Combine(Folder, "SST", "SAMPLES", "MILL"));
        File.Copy(Path.Combine(Folder, "IMG", "endmill.bmp"), Path.Combine(Folder, "SST", "SAMPLES", "MILL", "part.bmp"));
        Layout("Pictures.rpx", "<Detail Name=\"Detail\"><TextBox Name=\"Tool\" DataField=\"@name\"/><TextBox Name=\"IMAGE_FILENAME_1\" DataField=\"@image\"/>"
            + "<Picture Name=\"IMAGE_HOLDER_1\"/><Label Name=\"IMAGE_NOT_FOUND_1\" Text=\"(no picture)\"/></Detail>");
        MainForm form = Main();

        var texts = Ui.Modal(() => Menu(form, "mnuReports", "Pictures").PerformClick());

        Assert.Equal(new[] { "MISSING.BMP\n(file not found)" }, texts);
        var lines = Ui.Get<SectionDocument>(Views(form).Single(), "doc").Lines;
        Assert.Equal(new[] { "a", "b (no picture)", "c" }, lines.Select(line => line.Text));
        Assert.Single(lines[0].Images);
        Assert.Single(lines[2].Images);
    }
}
