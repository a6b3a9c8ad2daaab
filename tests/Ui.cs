using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

/// <summary>
/// Drives the program's forms: private members by reflection, and modal windows answered on a timer.
/// </summary>
static class Ui
{
    const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;

    static FieldInfo Field(Type type, string name)
    {
        FieldInfo field = null;
        for (; field == null && type != null; type = type.BaseType) field = type.GetField(name, Any | BindingFlags.DeclaredOnly);
        return field;
    }

    public static T Get<T>(object target, string name)
    {
        return (T)Field(target.GetType(), name).GetValue(target);
    }

    public static void Set(object target, string name, object value)
    {
        Field(target.GetType(), name).SetValue(target, value);
    }

    public static object Call(object target, string name, params object[] args)
    {
        MethodInfo method = target.GetType().GetMethods(Any).First(m => m.Name == name && m.GetParameters().Length == args.Length
            && m.GetParameters().Select((p, i) => args[i] == null || p.ParameterType.IsInstanceOfType(args[i])).All(ok => ok));
        try
        {
            return method.Invoke(target, args);
        }
        catch (TargetInvocationException ex)
        {
            throw ex.InnerException;
        }
    }

    /// <summary>
    /// Runs action; each modal window that it opens is handed to answer (closed when answer is
    /// null or returns false), and the text of each is returned: a message box's message, else
    /// the window's title.
    /// </summary>
    public static List<string> Modal(Action action, Func<Form, bool> answer = null)
    {
        var texts = new List<string>();
        var handled = new HashSet<Form>();
        var timer = new Timer { Interval = 100 };
        timer.Tick += delegate
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!form.Modal || !form.Visible || !form.IsHandleCreated || !handled.Add(form)) continue;
                FieldInfo message = Field(form.GetType(), "msgbox_text");
                texts.Add(message != null ? (string)message.GetValue(form) : form.Text);
                if (answer == null || !answer(form)) form.Close();
            }
        };
        timer.Start();
        try
        {
            action();
        }
        finally
        {
            timer.Dispose();
        }
        return texts;
    }
}

static class Dialogs
{
    /// <summary>
    /// Answers an open or save dialog with path; false for any other window.
    /// </summary>
    public static bool Choose(Form form, string path)
    {
        FileDialog dialog = Of(form);
        if (dialog == null) return false;
        Ui.Get<ComboBox>(dialog, "fileNameComboBox").Text = path;
        Ui.Get<Button>(dialog, "openSaveButton").PerformClick();
        return true;
    }

    /// <summary>
    /// The open or save dialog that shows this window, else null.
    /// </summary>
    public static FileDialog Of(Form form)
    {
        return form.GetType().Name == "DialogForm" ? Ui.Get<FileDialog>(form, "owner") : null;
    }
}
