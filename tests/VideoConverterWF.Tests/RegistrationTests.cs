/*
 * Tests the registration dialog and the update check against the local Server, each test starting
 * from a cleared registry. Registering sends the product id and the email to the server; a refusal
 * keeps the dialog open and stores no code. The update check runs off the calling thread: it sends
 * the product id and version, stores the ad list and the check time, and asks the server at most
 * once while that time is recent. With no server running, it sets Advertising.m_bHttpError and
 * stores nothing.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Aldato;
using Microsoft.Win32;
using Xunit;

public class RegistrationTests
{
    const string Key = @"HKEY_CURRENT_USER\SOFTWARE\PrivaRen\";

    [Fact]
    public void RegisterAsksTheServerAndStaysOnRefusal()
    {
        Ui.ClearRegistry();
        using (Server server = new Server())
        using (RegisterDlg dialog = new RegisterDlg(18, "Movie Converter v4", "", "", new System.Drawing.Icon(System.Drawing.SystemIcons.Application, 32, 32))) {
            Action<Form> register = f => {
                Ui.Get<TextBox>(f, "email").Text = "a@b";
                Ui.Click(f, "registerBtn");
            };
            Action<Form> again = f => {
                Ui.Get<TextBox>(f, "email").Text = "user@example.com";
                Ui.Click(f, "registerBtn");
            };
            // "a@b" is refused by the dialog itself, since the server records only the second
            // email; the server's refusal then shows "Registration failed." and Exit closes the
            // dialog.
            Assert.Equal(new[] { "Enter the email which you used while registering.", "Registration failed." },
                Ui.Run(() => dialog.ShowDialog(), register, Ui.Answer(DialogResult.OK), again, Ui.Answer(DialogResult.OK), f => Ui.Click(f, "exitBtn")));
            Assert.Equal(new[] { "/r?p=18&e=user%40example.com" }, server.Asked);
            // -1 is the refused result, and no code is written to the registry.
            Assert.Equal(-1, dialog.m_RegResult);
            Assert.Null(Registry.GetValue(Key + "Movie Converter v4", "code", null));
        }
    }

    static void CheckForUpdate(Advertising ad, params Action<Form>[] answers)
    {
        Ui.Run(() => {
            unsafe {
                fixed (char* message = "A new version is available.", url = "http://www.privaren.example/converter.html")
                    ad.CheckForUpdate(message, url);
            }
            // The check answers on another thread; the pause lets its request and message box
            // arrive while Run is pumping messages.
            Thread.Sleep(500);
        }, answers);
    }

    [Fact]
    public void UpdateCheckStoresTheAdsAndTimeAndAsksAboutTheNewVersionOnceADay()
    {
        Ui.ClearRegistry();
        using (Server server = new Server()) {
            string asked = null;
            CheckForUpdate(new Advertising(18, "4.11"), f => { asked = Ui.Get<string>(f, "msgbox_text"); f.DialogResult = DialogResult.No; });
            Assert.Equal("A new version is available.", asked);
            Assert.Equal(new[] { "/u?p=18&v=4.11" }, server.Asked);
            Assert.StartsWith("2,http://www.privaren.example/dvd-converter.html,DVD Converter 5", (string)Registry.GetValue(Key, "ad", ""));
            Assert.InRange((int)Registry.GetValue(Key, "time18", 0), (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60, (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds());

            // A new Advertising reads back the ads that the first check stored.
            Advertising next = new Advertising(18, "4.11");
            Assert.Contains("Movie Joiner 3 - joins clips into one movie", Advertising.m_AdText);
            CheckForUpdate(next);
            // The stored time is recent, so the second check does not ask the server.
            Assert.Single(server.Asked);
        }
    }

    [Fact]
    public void UpdateCheckWithoutAnAnswerChangesNothing()
    {
        Ui.ClearRegistry();
        Advertising.m_bHttpError = false;
        CheckForUpdate(new Advertising(18, "4.11"));
        // No Server is running here, so the request fails and sets the flag.
        Ui.Until(() => Advertising.m_bHttpError);
        Assert.Null(Registry.GetValue(Key, "ad", null));
        Assert.Null(Registry.GetValue(Key, "time18", null));
    }
}
