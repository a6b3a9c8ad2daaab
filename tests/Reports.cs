/*
 * Gives each test its own copy of the example folder under the temp path, clears the program's
 * registry key, stores the copy's path as Folder and empties the LastFileName setting. Dispose
 * then disposes every open form. Layout writes minimal layout files into the copy, and the static
 * helpers find forms, views, document lines and menu items for the tests. Parallel runs are turned
 * off for the whole assembly, because all tests share one registry key, the settings object and
 * Application.OpenForms.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ActiveReports_Viewer.Views;
using GrapeCity.ActiveReports.Document;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets a fresh copy of the README's example reports folder, named in the registry as
/// Folder, with nothing else stored; its forms are closed after it.
/// </summary>
public abstract class ReportsTest : IDisposable
{
    /// <summary>
    /// Every test clears and refills this key under the current user. J13 also uses its ATP subkey.
    /// </summary>
    public const string Key = "Software\\CNC Software, Inc.\\Reports";
    /// <summary>
    /// A new GUID per instance gives each test its own folder, because xUnit creates one instance
    /// per test.
    /// </summary>
    protected readonly string Folder = Path.Combine(Path.GetTempPath(), "reports-" + Guid.NewGuid().ToString("N"));

    protected ReportsTest()
    {
        // Passing false keeps DeleteSubKeyTree from throwing when the key is absent.
        Registry.CurrentUser.DeleteSubKeyTree(Key, false);
        string example = Path.Combine(Path.GetDirectoryName(new Uri(typeof(ReportsTest).Assembly.CodeBase).LocalPath), "example");
        foreach (string file in Directory.GetFiles(example, "*", SearchOption.AllDirectories))
        {
            // The path below example is kept by cutting off the example prefix, so that subfolders
            // such as XML and IMG are copied at the same depth.
            string copy = Folder + file.Substring(example.Length);
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        Store("Folder", Folder);
        Settings["LastFileName"] = "";
    }

    /// <summary>
    /// The program's user settings.
    /// </summary>
    protected static System.Configuration.ApplicationSettingsBase Settings
    {
        // The settings class sits in the program's assembly, so it is reached by reflection
        // through its static Default property.
        get { return (System.Configuration.ApplicationSettingsBase)typeof(MainForm).Assembly.GetType("ActiveReports_Viewer.Properties.Settings").GetProperty("Default").GetValue(null); }
    }

    public void Dispose()
    {
        // The list is copied first because disposing a form changes Application.OpenForms.
        foreach (Form form in Application.OpenForms.Cast<Form>().ToList()) form.Dispose();
    }

    protected static void Store(string name, object value, string key = Key)
    {
        // CreateSubKey opens the key and creates it when absent, so Store and Stored both work on
        // a cleared registry. Stored gives null for a value that is absent.
        using (RegistryKey reports = Registry.CurrentUser.CreateSubKey(key)) reports.SetValue(name, value);
    }

    protected static object Stored(string name, string key = Key)
    {
        using (RegistryKey reports = Registry.CurrentUser.CreateSubKey(key)) return reports.GetValue(name);
    }

    /// <summary>
    /// Writes a layout in the report library stand-in's format into the reports folder.
    /// </summary>
    protected string Layout(string name, string detail, string pattern = "//Tool", string source = "job1.xml", string page = "")
    {
        string path = Path.Combine(Folder, name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        // With a null source no XMLDataSource element is written. page is inserted as raw
        // attribute text of PageSettings.
        File.WriteAllText(path, "<SectionReport><PageSettings " + page + "/>"
            + (source == null ? "" : "<XMLDataSource FileURL=\"" + source + "\" RecordsetPattern=\"" + pattern + "\"/>")
            + detail + "</SectionReport>");
        return path;
    }

    protected static MainForm Main()
    {
        var form = new MainForm();
        form.Show();
        return form;
    }

    protected static ViewForm[] Views(MainForm form)
    {
        // Every MDI child is cast to ViewForm, and Cast throws on any other child form.
        return form.MdiChildren.Cast<ViewForm>().ToArray();
    }

    protected static string[] Lines(ViewForm view)
    {
        return Ui.Get<SectionDocument>(view, "doc").Lines.Select(line => line.Text).ToArray();
    }

    protected static MenuItem Menu(Form form, string name, string text = null)
    {
        MenuItem menu = Ui.Get<MenuItem>(form, name);
        // With text given, the first submenu item whose Text matches exactly is returned, and
        // First throws when none does.
        return text == null ? menu : menu.MenuItems.Cast<MenuItem>().First(item => item.Text == text);
    }
}
