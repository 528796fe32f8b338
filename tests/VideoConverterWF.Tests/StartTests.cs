/*
 * Starts the program by invoking its private static Main through reflection, with Ui.Run answering
 * each window it opens. With no valid stored registration, the registration dialog comes first.
 * Pressing Exit there ends the program. Pressing Try opens the main window unregistered, and
 * closing it asks for confirmation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Aldato;
using Microsoft.Win32;
using VideoConverterWF;
using Xunit;

public class StartTests
{
    const string Key = @"HKEY_CURRENT_USER\SOFTWARE\PrivaRen\Movie Converter v4";

    static List<string> Start(params Action<Form>[] answers)
    {
        // Main is not public, so it is looked up by name on the Program type.
        MethodInfo main = typeof(MainForm).Assembly.GetType("VideoConverterWF.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
        return Ui.Run(() => main.Invoke(null, null), answers);
    }

    [Fact]
    public void UnregisteredCopyStopsAtRegistrationAndExitEndsTheProgram()
    {
        Ui.ClearRegistry();
        // A stored code that getRK does not give for the email is no registration.
        Registry.SetValue(Key, "code", new string('0', 64));
        Registry.SetValue(Key, "email", "user@example.com");
        List<string> seen = new List<string>();
        Assert.Empty(Start(f => { seen.Add(f.GetType().Name + " " + ((RegisterDlg)f).m_RegResult); Ui.Click(f, "exitBtn"); }));
        Assert.Equal(new[] { "RegisterDlg -1" }, seen);
    }

    [Fact]
    public void TryRunsTheTrialAndExitAsksFirst()
    {
        Ui.ClearRegistry();
        Advertising.m_bHttpError = false;
        MainForm main = null;
        string ad = null;
        Action<Form> close = f => f.Close();
        // The first close is answered No, which keeps the main window open; the second close is
        // answered Yes, and the window closes.
        Assert.Equal(new[] { "Are you sure you want to exit?", "Are you sure you want to exit?" },
            Start(f => Ui.Click(f, "tryBtn"),
                  f => { main = (MainForm)f; ad = Ui.Get<LinkLabel>(f, "productAd").Text; f.Close(); },
                  Ui.Answer(DialogResult.No),
                  close,
                  Ui.Answer(DialogResult.Yes)));
        // Try runs the program as an unregistered trial.
        Assert.False(main.registered);
        Assert.Contains(ad, Advertising.m_AdText);
        Assert.True(main.IsDisposed);
        // The update check asked the server, which is down.
        Ui.Until(() => Advertising.m_bHttpError);
    }
}
