/*
 * UI tests of the parameters and options dialogs, driving a real MainForm through the Ui and
 * Window helpers. Each test adds probed clips, opens a dialog by clicking a button, and passes
 * handlers that fill in and press each dialog that appears. It then checks the output list and the
 * messages compared against Ui.Run's result.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VideoConverterWF;
using Xunit;

public unsafe class DialogTests
{
    /// <summary>
    /// Builds a handler that fills the options dialog and presses OK, for passing to Ui.Run.
    /// </summary>
    static Action<Form> Options(string folder, bool applyForAll, bool shutdown)
    {
        return f => {
            OptionsForm options = (OptionsForm)f;
            options.outputDirTxt.Text = folder;
            options.applyForAll.Checked = applyForAll;
            options.shutdownComputer.Checked = shutdown;
            Ui.Click(f, "okBtn");
        };
    }

    [Fact]
    public void ParametersEditTheOutputsRatesAndRefuseTextThatIsNoNumber()
    {
        string dir = Ui.Folder();
        using (Window w = new Window()) {
            w.Add(new[] { Ui.Clip(dir, "a.avi", "320x240", 1) });
            Action<Form> type = f => {
                Ui.Get<TextBox>(f, "vbitrateTxt").Text = "300000";
                // "9600O" ends in a letter O, not a zero, so the first OK must fail on the audio
                // bit rate. The next handler answers the message box, and mend retypes the value.
                Ui.Get<TextBox>(f, "bitrateTxt").Text = "9600O";
                Ui.Get<TextBox>(f, "samplerateTxt").Text = "22050";
                Ui.Click(f, "okBtn");
            };
            Action<Form> mend = f => {
                Ui.Get<TextBox>(f, "bitrateTxt").Text = "96000";
                Ui.Click(f, "okBtn");
            };
            Assert.Equal(new[] { "Audio bitrate must be a whole number." },
                Ui.Run(() => Ui.Click(w.Form, "paramsBtn"), type, Ui.Answer(DialogResult.OK), mend));
            // 300000 bit/s shows as "300 Kbps" in column 3, and 96000 shows as "96 Kbps" in column
            // 4.
            Assert.Equal(new[] { "300 Kbps", "96 Kbps" }, new[] { w.Outputs.Items[0].SubItems[3].Text, w.Outputs.Items[0].SubItems[4].Text });
            Assert.Equal(22050, Transcoder.convertParams.outputFormat->samplerate);
        }
    }

    [Fact]
    public void OptionsMoveEveryOutputToTheFolderAndAreKept()
    {
        string dir = Ui.Folder(), folder = Ui.Folder();
        using (Window w = new Window()) {
            w.Add(new[] { Ui.Clip(dir, "a.avi", "320x240", 1), Ui.Clip(dir, "b.avi", "320x240", 1) });
            Ui.Run(() => Ui.Click(w.Form, "optionsBtn"), Options(folder, false, false));
            Assert.Equal(new[] { folder + "\\a0.avi", folder + "\\b0.avi" }, w.Outputs.Items.Cast<ListViewItem>().Select(i => i.Text));
            // A folder that doesn't exist must be refused with a message and leave the outputs
            // where they were.
            Assert.Equal(new[] { "Directory does not exists." },
                Ui.Run(() => Ui.Click(w.Form, "optionsBtn"), Options(Path.Combine(dir, "none"), false, false), Ui.Answer(DialogResult.OK)));
            Assert.Equal(folder + "\\a0.avi", w.Outputs.Items[0].Text);
        }
        string kept = null;
        // A new window that keeps the earlier state must show the saved folder, now with a
        // trailing backslash.
        using (Window w = new Window(clear: false))
            Ui.Run(() => Ui.Click(w.Form, "optionsBtn"), f => { kept = ((OptionsForm)f).outputDirTxt.Text; f.Close(); });
        Assert.Equal(folder + "\\", kept);
    }

    [Fact]
    public void ApplyForAllCopiesTheSelectedOutputsSettingsToEveryFile()
    {
        string dir = Ui.Folder();
        using (Window w = new Window()) {
            w.Add(new[] { Ui.Clip(dir, "a.avi", "640x480", 1), Ui.Clip(dir, "b.avi", "320x240", 1) });
            Ui.Run(() => Ui.Click(w.Form, "optionsBtn"), Options("", true, false));
            TreeView tree = w.Get<TreeView>("profileTree");
            tree.SelectedNode = tree.Nodes[2].Nodes[0]; // Pocket PC, WMV, 320x240
            // With apply for all on, choosing a profile also changes the second file: its
            // container, size, rates and name extension, and the audio encoder of both entries.
            Assert.Equal(new[] { "wmv", "320x240", "768 Kbps", "96 Kbps" },
                w.Outputs.Items[1].SubItems.Cast<ListViewItem.ListViewSubItem>().Skip(1).Select(s => s.Text));
            Assert.Equal(Path.Combine(dir, "b0.wmv"), w.Outputs.Items[1].Text);
            Assert.Equal(new[] { "wmav1", "wmav1" }, Ui.Get<System.Collections.Generic.List<ConvertParams>>(w.Form, "convertFilesList")
                .Select(p => Module1.encoder(1, p.outputFormat->acodec)));
        }
    }

    [Fact]
    public void ShutdownOptionRunsShutDownAfterTheBatch()
    {
        string dir = Ui.Folder(), bin = Ui.Folder(), asked = Path.Combine(dir, "asked");
        // A fake ShutDown script placed first on PATH records its arguments, so the test sees the
        // call without shutting down. chmod and the ':' separator need a Unix-like system.
        File.WriteAllText(Path.Combine(bin, "ShutDown"), "#!/bin/sh\necho \"$@\" > '" + asked + "'\n");
        Ui.Tool("chmod", "+x " + Path.Combine(bin, "ShutDown"));
        string path = Environment.GetEnvironmentVariable("PATH");
        Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
        try {
            using (Window w = new Window()) {
                w.Add(new[] { Ui.Clip(dir, "a.avi", "320x240", 1) });
                Ui.Run(() => Ui.Click(w.Form, "optionsBtn"), Options("", false, true));
                // Converting with the shutdown option must show no message and must call ShutDown
                // with /s.
                Assert.Empty(Ui.Run(() => {
                    Ui.Click(w.Form, "convertBtn");
                    Ui.Until(() => File.Exists(asked));
                }));
                Assert.Equal("/s\n", File.ReadAllText(asked));
            }
        } finally {
            // PATH is restored even when an assertion fails, so later tests see the real tools.
            Environment.SetEnvironmentVariable("PATH", path);
        }
    }
}
