using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the program's windows as a user would: members by name, and each modal window that an
/// action opens answered in turn (Mono's message boxes and file dialogs are forms).
/// </summary>
static class Ui
{
    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    public static T Get<T>(object o, string name)
    {
        for (Type t = o.GetType(); t != null; t = t.BaseType) {
            FieldInfo f = t.GetField(name, Any);
            if (f != null) return (T)f.GetValue(o);
        }
        throw new MissingFieldException(o.GetType().Name, name);
    }

    public static object Call(object o, string name, params object[] args)
    {
        try {
            return o.GetType().GetMethod(name, Any).Invoke(o, args);
        } catch (TargetInvocationException e) {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            throw;
        }
    }

    public static void Click(object form, string button)
    {
        Get<Button>(form, button).PerformClick();
    }

    /// <summary>
    /// Runs action, then pumps messages until every answer is used and no window that opened
    /// meanwhile is left. Each answer takes the newest such window in turn. Gives the texts of
    /// the message boxes, and of any window that no answer was left for (closed at once).
    /// </summary>
    public static List<string> Run(Action action, params Action<Form>[] answers)
    {
        HashSet<Form> before = new HashSet<Form>(Application.OpenForms.Cast<Form>());
        Func<Form> newest = () => Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && !before.Contains(f));
        List<string> shown = new List<string>();
        int next = 0;
        Form answered = null;
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        timer.Interval = 50;
        timer.Tick += (s, e) => {
            Form top = newest();
            if (top == null || top == answered) return;
            answered = top;
            if (top.GetType().Name == "MessageBoxForm") shown.Add(Get<string>(top, "msgbox_text"));
            if (next == answers.Length) {
                shown.Add("unanswered: " + top.Text);
                top.BeginInvoke((MethodInvoker)top.Close);
                return;
            }
            Action<Form> answer = answers[next++];
            top.BeginInvoke((MethodInvoker)(() => answer(top)));
        };
        timer.Start();
        try {
            action();
            Until(() => next == answers.Length && newest() == null);
        } finally {
            timer.Dispose();
        }
        return shown;
    }

    public static Action<Form> Answer(DialogResult result)
    {
        return f => f.DialogResult = result;
    }

    /// <summary>Types the files into a file dialog and presses its Open or Save button.</summary>
    public static Action<Form> Choose(FileDialog dialog, params string[] files)
    {
        return f => {
            Get<ComboBox>(dialog, "fileNameComboBox").Text = files.Length == 1 ? files[0] : string.Join(" ", files.Select(s => "\"" + s + "\""));
            Get<Button>(dialog, "openSaveButton").PerformClick();
        };
    }

    /// <summary>Pumps messages until done holds, for work the window waits on.</summary>
    public static void Until(Func<bool> done)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!done()) {
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(60), "timed out");
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    /// <summary>Forgets what the program stored (registration, options, ads, update time).</summary>
    public static void ClearRegistry()
    {
        Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\PrivaRen", false);
    }

    /// <summary>A new folder for a test's files.</summary>
    public static string Folder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "videoconverter-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>Runs ffmpeg or ffprobe and gives what it printed.</summary>
    public static string Tool(string program, string args)
    {
        ProcessStartInfo info = new ProcessStartInfo(program, args);
        info.UseShellExecute = false;
        info.RedirectStandardOutput = true;
        info.RedirectStandardError = true;
        Process p = Process.Start(info);
        p.StandardError.ReadToEndAsync();
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        Assert.True(p.ExitCode == 0, program + " " + args);
        return output;
    }

    /// <summary>Writes a test clip: a 25 fps picture of the size and a tone, of the length in seconds.</summary>
    public static string Clip(string dir, string name, string size, int seconds)
    {
        string file = Path.Combine(dir, name);
        Tool("ffmpeg", "-v error -y -f lavfi -i testsrc=size=" + size + ":rate=25 -f lavfi -i sine=sample_rate=44100 -t " + seconds + " \"" + file + "\"");
        return file;
    }

    /// <summary>ffprobe's "key=value" lines for the entries asked.</summary>
    public static string Probe(string file, string entries)
    {
        return Tool("ffprobe", "-v error -show_entries " + entries + " -of default=nw=1 \"" + file + "\"");
    }
}
