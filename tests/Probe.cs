using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ActiveReports_Viewer.Views;
using Xunit;
using Xunit.Abstractions;

public class Probe
{
    readonly ITestOutputHelper output;
    public Probe(ITestOutputHelper output) { this.output = output; }

    [Fact]
    public void Run()
    {
        var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\CNC Software, Inc.\\Reports");
        key.SetValue("Folder", "/work/main/example"); key.Close();
        var form = new MainForm();
        form.Show();
        var reports = Ui.Get<MenuItem>(form, "mnuReports");
        foreach (MenuItem m in reports.MenuItems) output.WriteLine("menu " + m.Text);
        foreach (var t in Ui.Modal(() => reports.MenuItems[0].PerformClick())) output.WriteLine("modal: " + t);
        foreach (Form f in form.MdiChildren) output.WriteLine("view " + f.Text);
        form.Close();
    }
}
