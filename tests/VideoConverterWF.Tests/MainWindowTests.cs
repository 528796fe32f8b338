/*
 * Checks the main window's options: adding and removing files, choosing a container, proportional
 * width and height, profiles, the save dialog, output naming, the ad line, playback, the system
 * menu and the files shipped beside the program. Each test adds ffmpeg clips to a fresh Window,
 * changes a control, and reads the effect both from the controls and from the FormatInfo that
 * Transcoder.convertParams.outputFormat points to. Private members are reached by reflection
 * through Ui.Get and Ui.Call, and modal windows are answered through Ui.Run.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Aldato;
using Xunit;

public unsafe class MainWindowTests
{
    /// <summary>
    /// w is not used: the output settings live in the static Transcoder.convertParams.
    /// </summary>
    static FormatInfo* Output(Window w)
    {
        return Transcoder.convertParams.outputFormat;
    }

    [Fact]
    public void AddListsEachFileWithContainerResolutionAndBitRates()
    {
        string dir = Ui.Folder();
        string a = Ui.Clip(dir, "a.avi", "640x480", 2), b = Ui.Clip(dir, "b.mp4", "320x240", 2);
        using (Window w = new Window()) {
            // An empty result means that no message box was shown while adding.
            Assert.Empty(w.Add(new[] { a, b }));
            ListViewItem row = w.Inputs.Items[0];
            Assert.Equal(new[] { a, "avi", "640x480" }, new[] { row.Text, row.SubItems[1].Text, row.SubItems[2].Text });
            Assert.NotEqual("0 Kbps", row.SubItems[3].Text);
            Assert.NotEqual("0 Kbps", row.SubItems[4].Text);
            // b.mp4 is listed with the container name mov, not mp4.
            Assert.Equal("mov", w.Inputs.Items[1].SubItems[1].Text);
            // Outputs default to the avi container; a.avi already exists, so its output takes a 0
            // before the extension (a0.avi), while b.avi is still free.
            Assert.Equal(new[] { Path.Combine(dir, "a0.avi"), Path.Combine(dir, "b.avi") }, w.Outputs.Items.Cast<ListViewItem>().Select(i => i.Text));
        }
    }

    [Fact]
    public void RemoveTakesTheSelectedFilesOff()
    {
        string dir = Ui.Folder();
        string a = Ui.Clip(dir, "a.avi", "320x240", 1), b = Ui.Clip(dir, "b.avi", "320x240", 1);
        using (Window w = new Window()) {
            w.Add(new[] { a, b });
            w.Select(1);
            Ui.Click(w.Form, "removeFileBtn");
            Assert.Equal(new[] { a }, w.Inputs.Items.Cast<ListViewItem>().Select(i => i.Text));
        }
    }

    [Fact]
    public void FormatComboSetsTheContainerAndRenamesTheOutput()
    {
        string dir = Ui.Folder();
        using (Window w = new Window()) {
            w.Add(new[] { Ui.Clip(dir, "a.avi", "320x240", 1) });
            // Choosing dvd renames the output to .vob and sets dvd's default codecs, mpeg2video
            // with ac3.
            w.Get<ComboBox>("outputFormatCbx").SelectedItem = "dvd";
            Assert.Equal(Path.Combine(dir, "a0.vob"), w.Get<TextBox>("outputFileTxt").Text);
            Assert.Equal(new[] { Path.Combine(dir, "a0.vob"), "dvd" }, new[] { w.Outputs.Items[0].Text, w.Outputs.Items[0].SubItems[1].Text });
            Assert.Equal("mpeg2video", Module1.encoder(0, Output(w)->vcodec));
            Assert.Equal("ac3", Module1.encoder(1, Output(w)->acodec));
        }
    }

    [Fact]
    public void ProportionalWidthGivesTheEvenHeightOfTheInputsAspect()
    {
        string dir = Ui.Folder();
        using (Window w = new Window()) {
            w.Add(new[] { Ui.Clip(dir, "a.avi", "640x480", 1) });
            // With proportional on, 320 wide for a 640x480 input gives 320 x 480 / 640 = 240.
            w.Get<TextBox>("widthTbx").Text = "320";
            Assert.Equal("240", w.Get<TextBox>("heightTbx").Text);
            Assert.Equal(new[] { 320, 240 }, new[] { Output(w)->width, Output(w)->height });
            // 322 x 3 / 4 is 241.5: the height is rounded to an even number.
            w.Get<TextBox>("widthTbx").Text = "322";
            Assert.Equal("242", w.Get<TextBox>("heightTbx").Text);
            // Changing the height drives the width the same way: 120 x 640 / 480 = 160.
            w.Get<TextBox>("heightTbx").Text = "120";
            Assert.Equal("160", w.Get<TextBox>("widthTbx").Text);
            // With proportional off, the typed height is taken as it is and the width stays 160.
            w.Get<CheckBox>("proportionalChck").Checked = false;
            w.Get<TextBox>("heightTbx").Text = "100";
            Assert.Equal(new[] { 160, 100 }, new[] { Output(w)->width, Output(w)->height });
        }
    }

    [Fact]
    public void ResolutionBoxesIgnoreTextThatIsNoNumberAndTheirOwnRefill()
    {
        string dir = Ui.Folder();
        using (Window w = new Window()) {
            w.Add(new[] { Ui.Clip(dir, "a.avi", "640x480", 1) });
            // "32a" does not parse as a number, so the output keeps 640x480.
            w.Get<TextBox>("widthTbx").Text = "32a";
            Assert.Equal(new[] { 640, 480 }, new[] { Output(w)->width, Output(w)->height });
            // Sets the private static changeWork flag; while it is true, a typed width is not
            // applied to the output, so 640 stays.
            typeof(VideoConverterWF.MainForm).GetField("changeWork", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, true);
            try {
                w.Get<TextBox>("widthTbx").Text = "100";
            } finally {
                typeof(VideoConverterWF.MainForm).GetField("changeWork", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
            }
            Assert.Equal(640, Output(w)->width);
        }
    }

    [Fact]
    public void ProfileSetsContainerCodecsFittedSizeAndRates()
    {
        string dir = Ui.Folder();
        using (Window w = new Window()) {
            w.Add(new[] { Ui.Clip(dir, "a.avi", "640x480", 1) });
            TreeView tree = w.Get<TreeView>("profileTree");
            tree.SelectedNode = tree.Nodes[1].Nodes[0]; // Apple iPhone, MP4, 480x320
            FormatInfo* o = Output(w);
            Assert.Equal("mp4", w.Get<ComboBox>("outputFormatCbx").Text);
            Assert.Equal(Path.Combine(dir, "a0.mp4"), w.Outputs.Items[0].Text);
            // Fitting the profile's 480x320 to the 4:3 input keeps the height at 320, and the
            // width 320 x 4 / 3 is about 426.7, which gives 426; the rates follow the profile.
            Assert.Equal(new[] { 426, 320, 512000, 128000, 44100 }, new[] { o->width, o->height, o->vbitrate, o->bitrate, o->samplerate });
            Assert.Equal("libx264", Module1.encoder(0, o->vcodec));
            Assert.Equal("aac", Module1.encoder(1, o->acodec));
        }
    }

    [Fact]
    public void SaveDialogOpensOnTheSelectedOutputsContainerAndSetsItsName()
    {
        string dir = Ui.Folder();
        using (Window w = new Window()) {
            w.Add(new[] { Ui.Clip(dir, "a.avi", "320x240", 1), Ui.Clip(dir, "b.avi", "320x240", 1) });
            // Only the first row is selected, so the chosen name and the flv container apply to a
            // alone, and b keeps b0.avi.
            w.Select(0);
            w.Get<ComboBox>("outputFormatCbx").SelectedItem = "flv";
            SaveFileDialog dialog = w.Get<SaveFileDialog>("saveFileDlg");
            int filter = 0;
            string chosen = Path.Combine(dir, "chosen.flv");
            // The filter index is read when the dialog appears, before Choose types the name and
            // presses Save.
            Ui.Run(() => Ui.Click(w.Form, "saveFileBtn"), f => { filter = dialog.FilterIndex; Ui.Choose(dialog, chosen)(f); });
            // flv is the ninth container, and the filter indices count from 1.
            Assert.Equal(9, filter);
            Assert.Equal(new[] { chosen, Path.Combine(dir, "b0.avi") }, w.Outputs.Items.Cast<ListViewItem>().Select(i => i.Text));
        }
    }

    [Fact]
    public void TypedOutputNameIsMadeUnique()
    {
        string dir = Ui.Folder();
        using (Window w = new Window()) {
            w.Add(new[] { Ui.Clip(dir, "a.avi", "320x240", 1) });
            // An empty file is enough to make the name taken.
            File.WriteAllText(Path.Combine(dir, "taken.avi"), "");
            w.Get<TextBox>("outputFileTxt").Text = Path.Combine(dir, "taken.avi");
            // The output path is read as a C string from the start of the FormatInfo.
            Assert.Equal(Path.Combine(dir, "taken0.avi"), Module1.fromCString((sbyte*)Output(w)));
        }
    }

    [Fact]
    public void EachContainerHasItsExtensionAndSaveFilter()
    {
        using (Window w = new Window()) {
            // The filter string alternates description and pattern, so the pattern for the 1-based
            // index n sits at n * 2 - 1.
            string[] filter = w.Get<SaveFileDialog>("saveFileDlg").Filter.Split('|');
            // mpeg and vcd share the .mpg extension.
            string[] extensions = { ".avi", ".mpg", ".mov", ".wmv", ".vob", ".rm", ".mpg", ".mp4", ".flv" };
            ComboBox formats = w.Get<ComboBox>("outputFormatCbx");
            for (int i = 0; i < formats.Items.Count; i++) {
                sbyte* format = Module1.toCString((string)formats.Items[i]);
                Assert.Equal(extensions[i], Ui.Call(w.Form, "getFileExtFromFormat", (IntPtr)format));
                int index = (int)Ui.Call(w.Form, "getFilterIndexFromFormat", (IntPtr)format);
                Assert.Equal("*" + extensions[i], filter[index * 2 - 1]);
            }
        }
    }

    [Fact]
    public void AdLineChangesEvery15SecondsAndLinksToItsProduct()
    {
        using (Window w = new Window()) {
            LinkLabel ad = w.Get<LinkLabel>("productAd");
            Assert.Equal(15000, w.Form.changeAdTimer.Interval);
            // The Tick handler is called directly instead of waiting 15 seconds for the timer.
            Ui.Call(w.Form, "changeAdTimer_Tick", null, EventArgs.Empty);
            string first = ad.Text;
            Ui.Call(w.Form, "changeAdTimer_Tick", null, EventArgs.Empty);
            Assert.NotEqual(first, ad.Text);
            int shown = VideoConverterWF.MainForm.adIterator;
            // adIterator indexes the line shown, and Advertising's text and link arrays share that
            // index.
            Assert.Equal(ad.Text, Advertising.m_AdText[shown]);
            Assert.DoesNotContain("/converter.html", Advertising.m_AdLink[shown]);
        }
    }

    [Fact]
    public void PlayNamesAnOutputNotYetWritten()
    {
        string dir = Ui.Folder();
        using (Window w = new Window()) {
            w.Add(new[] { Ui.Clip(dir, "a.avi", "320x240", 1) });
            // The output name is a0.avi because a.avi exists, and nothing has been converted, so a
            // double-click reports the file as missing.
            string output = Path.Combine(dir, "a0.avi");
            Assert.Equal(new[] { "File " + output + " does not exists." },
                Ui.Run(() => Ui.Call(w.Form, "outputFilesLst_DoubleClick", null, EventArgs.Empty), Ui.Answer(DialogResult.OK)));
        }
    }

    [Fact]
    public void HelpAndLicenseShipBesideTheProgram()
    {
        string dir = Path.GetDirectoryName(typeof(VideoConverterWF.MainForm).Assembly.Location);
        // A compiled help file begins with the four bytes ITSF.
        Assert.Equal("ITSF", new string(File.ReadAllBytes(Path.Combine(dir, "help.chm")).Take(4).Select(b => (char)b).ToArray()));
        Assert.Contains("License Agreement", File.ReadAllText(Path.Combine(dir, "license.txt")));
    }

    [Fact]
    public void SystemMenuAboutShowsTheAboutBox()
    {
        using (Window w = new Window()) {
            string title = null, product = null;
            // 0x0112 is WM_SYSCOMMAND; sent straight to WndProc, it opens the About box modally,
            // and the answer reads its title and product label and then closes it.
            Message about = Message.Create(w.Form.Handle, 0x0112, (IntPtr)1001, IntPtr.Zero);
            Ui.Run(() => Ui.Call(w.Form, "WndProc", about), f => { title = f.Text; product = Ui.Get<Label>(f, "product").Text; f.Close(); });
            Assert.Equal(new[] { "About", "Movie Converter" }, new[] { title, product });
        }
    }
}
