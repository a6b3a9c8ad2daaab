/*
 * Checks the rules the jobs rest on by calling members of MainForm, regFORM, RunDialog,
 * MarginDialog, ViewForm and Result directly, most of them private members called by name. Each
 * test builds its own files in Folder and compares returned values, control states or stored data
 * against worked cases.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using ActiveReports_Viewer.Classes;
using ActiveReports_Viewer.Views;
using GrapeCity.ActiveReports;
using Xunit;

/// <summary>
/// The rules and error paths that the jobs rest on.
/// </summary>
public class RuleTests : ReportsTest
{
    /// <summary>
    /// Turns a returned path into a full path so that it can be compared with Path.Combine results;
    /// null stays null.
    /// </summary>
    static string Full(object path)
    {
        return path == null ? null : Path.GetFullPath((string)path);
    }

    /// <summary>
    /// A folder is added only when the name has none and the folder is not empty. An extension is
    /// added only when the name has none.
    /// </summary>
    [Fact]
    public void AddPrefixSuffixAddsAFolderOnlyToABareNameAndASuffixOnlyWithoutExtension()
    {
        var form = new MainForm();
        Assert.Equal("C:\\R\\rep.rpx", form.Add_Prefix_Suffix("rep", "C:\\R", ".rpx"));
        Assert.Equal("rep.rpx", form.Add_Prefix_Suffix("rep", "", ".rpx"));
        Assert.Equal("D:\\x\\rep.rdf", form.Add_Prefix_Suffix("D:\\x\\rep.rdf", "C:\\R", ".rpx"));
    }

    [Fact]
    public void ReportTypesAndNamesComeFromTheTagThenTheFolder()
    {
        var form = new MainForm();
        // Expected results: '-Tool[s]' 0, 'Setup [s]' 1, 'Plan[p]' 2, 'Side [ss]' -3, and -1 for a
        // name with no tag.
        Assert.Equal(new object[] { 0, 1, 2, -3, -1 }, new[] { "-Tool[s]", "Setup [s]", "Plan[p]", "Side [ss]", "Plain" }.Select(name => Ui.Call(form, "Report_Type", name)));
        // Without a tag the folder decides: NST 11, NPL 22, SST 33. A tag wins over the folder,
        // and NSTX is not taken as NST.
        Assert.Equal(new object[] { 11, 22, 33, 2, -1 }, new[] { "C:\\R\\NST\\Job.rpx", "C:\\R\\NPL\\Job.rpx", "C:\\R\\SST\\Job.rpx", "C:\\R\\NST\\Job[p].rpx", "C:\\R\\NSTX\\Job.rpx" }
            .Select(name => Ui.Call(form, "Report_TypeOrFolder", name)));
        // The tag and a leading '-' are removed, and 'Plan [p] A' keeps the spaces on both sides
        // of the tag. A name with an extension comes back whole.
        Assert.Equal(new object[] { "Setup", "Tool", "Plan  A", "Side", "Job.rdf" }, new[] { "Setup [s]", "-Tool", "Plan [p] A", "Side[ss]", "Job.rdf" }.Select(name => Ui.Call(form, "Report_SubName", name)));
    }

    [Fact]
    public void ReportFileExistsTriesTheOwnFolderThenTheTagsSubfoldersThenTheReportsFolder()
    {
        var form = new MainForm();
        string other = Path.Combine(Folder, "other");
        // Job.rpx and Job[p].rpx are placed in several folders, so that each lookup below shows
        // which place wins.
        foreach (string path in new[] { "other/Job.rpx", "other/NPL/Job.rpx", "NST/Job.rpx", "MSC/Job.rpx", "NST/Job[p].rpx", "NPL/Job[p].rpx", "MSC/-Sub.rpx" })
        {
            Layout(path, "");
        }
        Func<string, string, string> find = (name, prefix) => Full(Ui.Call(form, "ReportFileExists", name, prefix));

        Assert.Equal(Path.Combine(other, "Job.rpx"), find("Job.rpx", other));
        File.Delete(Path.Combine(other, "Job.rpx"));
        // Once other/Job.rpx is gone, a full path with an empty prefix is expected to be found in
        // its own folder's NPL subfolder.
        Assert.Equal(Path.Combine(other, "NPL", "Job.rpx"), find(Path.Combine(other, "Job.rpx"), ""));
        // Folder has Job.rpx in both NST and MSC, and NST is expected to win.
        Assert.Equal(Path.Combine(Folder, "NST", "Job.rpx"), find("Job.rpx", Folder));
        // The [p] tag leads to Folder's NPL, although NST also holds Job[p].rpx and the prefix
        // points at other.
        Assert.Equal(Path.Combine(Folder, "NPL", "Job[p].rpx"), find("Job[p].rpx", other));
        // A bare '-Sub' gets .rpx added and is found in MSC.
        Assert.Equal(Path.Combine(Folder, "MSC", "-Sub.rpx"), find("-Sub", other));
        // When nothing is found the result is an empty string, not null.
        Assert.Equal("", Ui.Call(form, "ReportFileExists", "Job[ss].rpx", Folder));
    }

    [Fact]
    public void PicturesAreLookedForInTheirSampleFolderElseInImg()
    {
        foreach (string path in new[] { "SST/SAMPLES/MILL/a.bmp", "SST/SAMPLES/MILLTURN/b.bmp", "IMG/c.bmp", "IMG/b.bmp" })
        {
            Layout(path, "");
        }
        var form = new MainForm();
        Func<string, string> find = name => Full(Ui.Call(form, "PleaseFindThisFile", name));

        // The SAMPLES tail of a foreign path is matched under Folder's SST regardless of case, and
        // MILL and MILLTURN are kept apart.
        Assert.Equal(Path.Combine(Folder, "SST", "SAMPLES", "MILL", "a.bmp"), find("C:\\X\\SAMPLES\\MILL\\A.BMP"));
        Assert.Equal(Path.Combine(Folder, "SST", "SAMPLES", "MILLTURN", "b.bmp"), find("C:\\X\\samples\\millturn\\b.bmp"));
        // A path under an absent LATHE sample folder gives null even though IMG holds c.bmp. A
        // path without SAMPLES falls back to IMG.
        Assert.Null(find("C:\\X\\SAMPLES\\LATHE\\c.bmp"));
        Assert.Equal(Path.Combine(Folder, "IMG", "c.bmp"), find("C:\\X\\c.bmp"));
        Assert.Null(find("C:\\X\\c.xml"));
    }

    [Fact]
    public void CheckRptAppliesTheMarginSetOfItsIndexAndThePortraitPrintWidth()
    {
        var form = new MainForm();
        RegDATA data = Ui.Get<regFORM>(form, "m_regForm").m_data;
        MarginDATA[] sets = { data.SHT_Margins, data.PRT_Margins, data.SST_Margins, data.USE_Margins };
        for (int i = 0; i < 4; i++)
        {
            // Each set gets its own left margin, 0.1 × its position, so that the applied set can
            // be told apart; top and gutter are the same in all four.
            sets[i].left = 0.1f * (i + 1);
            sets[i].top = 2;
            sets[i].gutter = 0.5f;
        }
        Func<string, int, SectionReport> check = (name, index) =>
        {
            var report = new SectionReport();
            using (XmlReader reader = XmlReader.Create(Path.Combine(Folder, name))) report.LoadLayout(reader);
            // CheckRPT is expected to succeed and to turn on mirrored margins.
            Assert.True((bool)Ui.Call(form, "CheckRPT", Folder, report, index));
            Assert.True(report.PageSettings.MirrorMargins);
            return report;
        };

        for (int index = 1; index <= 4; index++)
        {
            SectionReport report = check("Tool List.rpx", index);
            Assert.Equal(new[] { 2f, 0.1f * index, 1f, 0.5f }, new[] { report.PageSettings.Margins.Top, report.PageSettings.Margins.Left, report.PageSettings.Margins.Right, report.PageSettings.Gutter });
            // For index 2 the left margin is 0.2 and the right 1, so PrintWidth = 8.5 - 0.2 - 1 =
            // 7.3.
            Assert.Equal(8.5f - 0.1f * index - 1f, report.PrintWidth, 4);
        }
        // Index -1 applies no stored set: the top margin stays 1 and PrintWidth is 6.5.
        Assert.Equal(new[] { 1f, 6.5f }, new[] { check("Tool List.rpx", -1).PageSettings.Margins.Top, check("Tool List.rpx", -1).PrintWidth });
        Layout("Wide.rpx", "<Detail Name=\"Detail\"><Label Name=\"A\" Text=\"a\"/></Detail>", page: "Orientation=\"Landscape\"");
        // For a landscape layout the top margin of set 1 is applied, but PrintWidth stays 6.5.
        SectionReport wide = check("Wide.rpx", 1);
        Assert.Equal(new[] { 2f, 6.5f }, new[] { wide.PageSettings.Margins.Top, wide.PrintWidth });
    }

    [Fact]
    public void PromptedReportsAreSortedIntoGroupsByTagThenFolder()
    {
        Layout("NST/Plain.rpx", "<Detail Name=\"Detail\"><Label Name=\"A\" Text=\"a\"/></Detail>");
        Layout("NPL/Panel.rpx", "<Detail Name=\"Detail\"><Label Name=\"A\" Text=\"a\"/></Detail>");
        Layout("Both[ss].rpx", "<Detail Name=\"Detail\"><Label Name=\"A\" Text=\"a\"/></Detail>");
        var form = new MainForm();
        // The names are given in lower case and without a folder. Each is expected to resolve to
        // its file with the case it has on disk, and -holders.rpx is expected to take no group.
        Ui.Get<System.Collections.ArrayList>(form, "m_argList").AddRange(new[] { "plain.rpx", "panel", "both[ss].rpx", "tool list.rpx", "-holders.rpx" });

        Assert.True(form.Process_Prompt(false));

        RunDlgDATA rd = Ui.Get<regFORM>(form, "m_regForm").m_data.rd;
        // No XML file was named, so XML_Active stays false while all four groups are filled.
        Assert.Equal(new[] { false, true, true, true, true }, new[] { rd.XML_Active, rd.SHT_Active, rd.PRT_Active, rd.SST_Active, rd.USE_Active });
        Assert.Equal(new[] { "NST/Plain.rpx", "NPL/Panel.rpx", "Both[ss].rpx", "Tool List.rpx" },
            new[] { rd.SHT_Text, rd.PRT_Text, rd.SST_Text, rd.USE_Text }.Select(text => Full(text).Substring(Folder.Length + 1)));
    }

    [Fact]
    public void BatchListsAreLengthenedAndAtpKeepsItsOwn()
    {
        var stored = new regFORM();
        // The first call leaves the x list empty, and the second is made after the lists are
        // filled.
        stored.make_xml_modal();
        Assert.Empty(stored.m_data.rr.x);
        stored.m_data.rr.x.Add("job1");
        stored.m_data.rr.r.AddRange(new[] { "a", "b", "c" });
        stored.m_data.rr.t.Add("First");
        stored.make_xml_modal();
        stored.fill_txt();
        stored.write_data(true);

        var read = new regFORM();
        // read_data(false) reads the other store, where nothing was written, so x stays empty.
        read.read_data(false);
        Assert.Empty(read.m_data.rr.x);
        read.read_data(true);
        // With one x entry and three r entries, x is lengthened by repeating job1 and t by empty
        // strings, to three entries each.
        Assert.Equal(new[] { "job1", "job1", "job1" }, read.m_data.rr.x.Cast<string>());
        Assert.Equal(new[] { "First", "", "" }, read.m_data.rr.t.Cast<string>());
    }

    [Fact]
    public void MarginEntriesKeepTheOldValueUnlessReadableAndNotNegative()
    {
        var dialog = new MarginDialog { m_T = 1.5f };
        dialog.Show();
        var top = Ui.Get<System.Windows.Forms.TextBox>(dialog, "mTop");
        Assert.Equal("1.5", top.Text);

        // Select is lazy, so each text is typed and left only when Assert.Equal enumerates shown,
        // in order.
        var shown = new[] { "3", "-1", "abc", "", "0.125" }.Select(text =>
        {
            top.Text = text;
            // The leave handler is called directly instead of moving the focus.
            Ui.Call(dialog, "mTop_Leave", null, EventArgs.Empty);
            return top.Text + "=" + dialog.m_T;
        });

        // Accepted values are shown with at least one decimal, so 3 becomes 3.0 while 0.125 keeps
        // its digits. A negative, unreadable or empty entry restores the last accepted value.
        Assert.Equal(new[] { "3.0=3", "3.0=3", "3.0=3", "3.0=3", "0.125=0.125" }, shown);
    }

    [Fact]
    public void RunDialogGroupsFollowTheEnablingRules()
    {
        var data = new RegDATA();
        data.rd.SHT_Active = data.rd.SST_Active = true;
        data.rd.SHT_Text = Path.Combine(Folder, "NST", "Setup[s].rpx");
        data.rd.SST_Text = Path.Combine(Folder, "SST", "Operations[ss].rpx");
        // Without NPL the prt group is expected to be disabled.
        Directory.Delete(Path.Combine(Folder, "NPL"), true);
        var dialog = new RunDialog(false, false, false, data);
        dialog.Show();
        Func<string, CheckBox> check = name => Ui.Get<CheckBox>(dialog, name + "_CHECK");
        Func<string> state = () => string.Join(" ", new[] { "sht", "prt", "sst", "use", "rpx" }.Select(name => (check(name).Checked ? "x" : "-") + (check(name).Enabled ? "e" : "d")))
            + " ok:" + Ui.Get<Button>(dialog, "bttnOK").Enabled;

        // Both SHT and SST were active in the data, but only sht comes up checked.
        Assert.Equal("xe -d -e -e -e ok:True", state());
        check("sst").Checked = true;
        // Checking sst clears sht, so the two are not checked together.
        Assert.Equal("-e -d xe -e -e ok:True", state());
        check("rpx").Checked = true;
        // Checking rpx disables all four groups, and sst keeps its check.
        Assert.Equal("-d -d xd -d xe ok:True", state());
        check("rpx").Checked = false;
        check("sst").Checked = false;
        // With nothing checked, OK is disabled.
        Assert.Equal("-e -d -e -e -e ok:False", state());

        data.rr.x.Add("job1");
        // In this batch form, with one stored entry, xml starts unchecked but enabled and its text
        // shows Folder, sst is disabled and rpx is unchecked. Checking xml puts the entry's file
        // from Folder's XML into the text.
        var batch = new RunDialog(false, true, true, data);
        batch.Show();
        Assert.Equal(new object[] { false, true, Folder, false, false }, new object[] { Ui.Get<CheckBox>(batch, "xml_CHECK").Checked, Ui.Get<CheckBox>(batch, "xml_CHECK").Enabled,
            Ui.Get<System.Windows.Forms.TextBox>(batch, "xml_EDIT").Text, Ui.Get<CheckBox>(batch, "sst_CHECK").Enabled, Ui.Get<CheckBox>(batch, "rpx_CHECK").Checked });
        Ui.Get<CheckBox>(batch, "xml_CHECK").Checked = true;
        Assert.Equal(Path.Combine(Folder, "XML", "job1.xml"), Full(Ui.Get<System.Windows.Forms.TextBox>(batch, "xml_EDIT").Text));
    }

    [Fact]
    public void SaveNamesLoseBadCharactersAndRunsOfUnderscores()
    {
        var view = new ViewForm(new GrapeCity.ActiveReports.Document.SectionDocument(), null, "Job", Folder);
        // Each '/' becomes '_', runs of '_' shrink to one, and leading and trailing '_' are
        // dropped, so '///' gives an empty name.
        Assert.Equal(new object[] { "a_b_c", "x", "" }, new[] { "a/b//c", "__x___", "///" }.Select(name => Ui.Call(view, "ReplaceBadChars", name)));
    }

    [Fact]
    public void ResultsPairSuccessWithAnEmptyError()
    {
        Assert.True(Result.Ok().IsSuccess);
        Assert.Equal(5, Result.Ok(5).Value);
        // Fail accepts a null error but throws on an empty one, and reading Value of a failure
        // throws.
        Assert.True(Result.Fail(null).IsFailure);
        Assert.Equal("cancelled", Result.Fail("cancelled").Error);
        Assert.Throws<InvalidOperationException>(() => Result.Fail(""));
        Assert.Throws<InvalidOperationException>(() => Result.Fail<int>("no").Value);
    }
}
