/*
 * Runs conversions end to end through the main window and checks the written files with ffprobe;
 * the last two tests call the codec lookup helpers directly. Each window test makes ffmpeg clips
 * in a fresh folder, adds them to a Window and presses the convert button through Ui.Run. Ui.Run
 * hands each modal window that opens to the next answer in order and returns the message-box
 * texts. Tests that watch progress replace Transcoder.progressDelegate with a wrapper that first
 * records the value and then calls the previous delegate, so the window still receives every
 * update. The class is unsafe because FormatInfo fields are read through pointers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public unsafe class EngineTests
{
    /// <summary>
    /// Presses convertBtn and gives back the texts of the message boxes shown, each answer taking
    /// the next modal window in turn.
    /// </summary>
    static List<string> Convert(Window w, params Action<Form>[] answers)
    {
        return Ui.Run(() => Ui.Click(w.Form, "convertBtn"), answers);
    }

    [Fact]
    public void ConvertWritesEachFileInTurnAndTheTrialHalfOfIt()
    {
        string dir = Ui.Folder();
        using (Window w = new Window()) {
            w.Add(new[] { Ui.Clip(dir, "a.avi", "640x480", 4), Ui.Clip(dir, "b.mov", "320x240", 4) });
            // Selects only the second row, so the mp4 choice below reaches b.mov alone; a.avi
            // keeps the avi defaults, which is why its output probes as mpeg4 with mp3 while b's
            // has aac.
            w.Select(1);
            w.Get<ComboBox>("outputFormatCbx").SelectedItem = "mp4";
            List<int> progress = new List<int>();
            // The window's own handler is kept and called from the wrapper, so the progress bar
            // still moves while each value is recorded.
            ProgressDelegate window = Transcoder.progressDelegate;
            Transcoder.progressDelegate = p => { progress.Add(p); window(p); };
            Assert.Equal(new[] { "Conversion complete!" }, Convert(w, Ui.Answer(DialogResult.OK)));
            // A value strictly between 0 and 100 shows that progress was reported in the middle of
            // a file, not only at its ends.
            Assert.Contains(progress, p => p > 0 && p < 100);
            Assert.True(w.Get<Button>("convertBtn").Visible);
            Assert.Equal("Ready...", w.Get<Label>("status").Text);
            // The 4-second clips come out near 2 seconds ("duration=2."), because an unregistered
            // copy writes half of each file; the next test, with registered: true, gets 4.
            Assert.StartsWith("codec_name=mpeg4\nwidth=640\nheight=480\ncodec_name=mp3\nduration=2.",
                Ui.Probe(w.Outputs.Items[0].Text, "stream=codec_name,width,height:format=duration"));
            Assert.StartsWith("codec_name=mpeg4\nwidth=320\nheight=240\ncodec_name=aac\nduration=2.",
                Ui.Probe(w.Outputs.Items[1].Text, "stream=codec_name,width,height:format=duration"));
        }
    }

    [Fact]
    public void RegisteredCopyConvertsTheWholeFile()
    {
        string dir = Ui.Folder();
        // With registered: true the trial limit is lifted, so the 4-second clip converts to 4
        // seconds.
        using (Window w = new Window(registered: true)) {
            w.Add(new[] { Ui.Clip(dir, "a.avi", "320x240", 4) });
            Convert(w, Ui.Answer(DialogResult.OK));
            Assert.StartsWith("duration=4.", Ui.Probe(w.Outputs.Items[0].Text, "format=duration"));
        }
    }

    [Fact]
    public void StopEndsTheConversionAndGivesTheControlsBack()
    {
        string dir = Ui.Folder();
        using (Window w = new Window(registered: true)) {
            // The 60-second clip keeps the worker busy long enough to press Stop during the first
            // file; next.avi is then checked to be never written.
            w.Add(new[] { Ui.Clip(dir, "long.avi", "640x480", 60), Ui.Clip(dir, "next.avi", "320x240", 1) });
            bool started = false;
            ProgressDelegate window = Transcoder.progressDelegate;
            // The flag is set on the first progress value, so Stop is pressed only once the worker
            // is actually converting.
            Transcoder.progressDelegate = p => { started = true; window(p); };
            List<string> shown = Ui.Run(() => {
                Ui.Click(w.Form, "convertBtn");
                Ui.Until(() => started);
                // The running worker thread is held so that the second convert click can be
                // checked not to replace it.
                System.Threading.Thread worker = Transcoder.convertFilesList[0].convertThread;
                Ui.Click(w.Form, "stopBtn");
                Ui.Click(w.Form, "convertBtn");
                Assert.Same(worker, Transcoder.convertFilesList[0].convertThread);
            }, Ui.Answer(DialogResult.OK));
            Assert.Equal(new[] { "Conversion stopped by user!" }, shown);
            Assert.True(w.Get<Button>("convertBtn").Visible);
            Assert.False(w.Get<Button>("stopBtn").Visible);
            Assert.True(w.Get<TextBox>("outputFileTxt").Enabled);
            // Stopping during the first file leaves the second file unconverted.
            Assert.False(File.Exists(w.Outputs.Items[1].Text));
        }
    }

    [Fact]
    public void ClosingTheWindowStopsARunningConversion()
    {
        string dir = Ui.Folder();
        // The Window is not in a using block because the test closes the form itself and then
        // checks that it was disposed.
        Window w = new Window(registered: true);
        w.Add(new[] { Ui.Clip(dir, "long.avi", "640x480", 60) });
        bool started = false;
        ProgressDelegate window = Transcoder.progressDelegate;
        Transcoder.progressDelegate = p => { started = true; window(p); };
        object failure = null;
        // Records any exception that escapes a thread once the form is gone; it is checked to be
        // null at the end.
        UnhandledExceptionEventHandler worker = (s, e) => failure = e.ExceptionObject;
        AppDomain.CurrentDomain.UnhandledException += worker;
        try {
            Ui.Run(() => {
                Ui.Click(w.Form, "convertBtn");
                Ui.Until(() => started);
                // Close is called while the conversion runs; the Yes answer below goes to the
                // window that this close opens.
                w.Form.Close();
            }, Ui.Answer(DialogResult.Yes));
            Assert.True(w.Form.IsDisposed);
            // The worker thread must end within 10 seconds of the close.
            Assert.True(Transcoder.convertFilesList[0].convertThread.Join(TimeSpan.FromSeconds(10)));
        } finally {
            AppDomain.CurrentDomain.UnhandledException -= worker;
        }
        Assert.Null(failure);
    }

    [Fact]
    public void FailingConversionIsReportedWithFfmpegsError()
    {
        string dir = Ui.Folder();
        using (Window w = new Window()) {
            w.Add(new[] { Ui.Clip(dir, "a.avi", "320x240", 1) });
            // An output path inside a folder that does not exist makes ffmpeg fail, and its error
            // text is expected on the status label.
            w.Get<TextBox>("outputFileTxt").Text = Path.Combine(dir, "missing", "a.avi");
            Assert.Equal(new[] { "Error occurred while converting." }, Convert(w, Ui.Answer(DialogResult.OK)));
            Assert.Contains("No such file or directory", w.Get<Label>("status").Text);
            Assert.True(w.Get<Button>("convertBtn").Visible);
        }
    }

    [Fact]
    public void AddRefusesFilesWithoutVideo()
    {
        string dir = Ui.Folder();
        string text = Path.Combine(dir, "clip.avi"), sound = Path.Combine(dir, "sound.mp3");
        // Text saved as .avi has no video stream, and the mp3 of a sine tone has audio only; each
        // is refused with its own message box.
        File.WriteAllText(text, "not a video");
        Ui.Tool("ffmpeg", "-v error -f lavfi -i sine -t 1 \"" + sound + "\"");
        using (Window w = new Window()) {
            Assert.Equal(new[] { "File " + text + " is not a video file.", "File " + sound + " is not a video file." },
                w.Add(new[] { text, sound }, Ui.Answer(DialogResult.OK), Ui.Answer(DialogResult.OK)));
            Assert.Empty(w.Inputs.Items);
        }
    }

    [Fact]
    public void StreamChosenForAFileWithTwoSoundTracksIsTheOneConverted()
    {
        string dir = Ui.Folder();
        string two = Path.Combine(dir, "two.avi");
        // Builds a 1-second avi with one video track and two sine audio tracks; the second audio
        // track is made stereo and titled, so the audio combo lists it as "2 - Stereo".
        Ui.Tool("ffmpeg", "-v error -f lavfi -i testsrc=size=320x240:rate=25 -f lavfi -i sine -f lavfi -i sine=sample_rate=22050 " +
            "-map 0 -map 1 -map 2 -ac:a:1 2 -metadata:s:a:1 title=Stereo -t 1 \"" + two + "\"");
        using (Window w = new Window(registered: true)) {
            string[] listed = null;
            // This answer handles the stream dialog that Add opens: it records the listed tracks,
            // picks the second and presses OK.
            w.Add(new[] { two }, f => {
                ComboBox audio = Ui.Get<ComboBox>(f, "audioCbx");
                listed = audio.Items.Cast<string>().ToArray();
                audio.SelectedIndex = 1;
                Ui.Click(f, "OKBtn");
            });
            Assert.Equal(new[] { "1", "2 - Stereo" }, listed);
            // Combo index 1 becomes stream 2 of the input: the video is stream 0, so the two audio
            // tracks are streams 1 and 2.
            Assert.Equal(2, Transcoder.convertParams.inputFormat->audioStream);
            Convert(w, Ui.Answer(DialogResult.OK));
            // The converted file carries the chosen stereo track.
            Assert.Contains("channels=2", Ui.Probe(w.Outputs.Items[0].Text, "stream=channels"));
        }
    }

    [Fact]
    public void CodecNamesAndTheirAliasesGiveOneIdAndUnknownNamesNone()
    {
        // codecId takes a C string, a media type (0 for video, 1 for audio, as the rest of this
        // test uses them) and a third argument of 1 throughout; an encoder library's name and its
        // codec's name give the same id.
        foreach (string[] same in new[] { new[] { "libxvid", "mpeg4" }, new[] { "libx264", "h264" } })
            Assert.Equal(Module1.codecId(Module1.toCString(same[0]), 0, 1), Module1.codecId(Module1.toCString(same[1]), 0, 1));
        foreach (string[] same in new[] { new[] { "libfaac", "aac" }, new[] { "libmp3lame", "mp3" } })
            Assert.Equal(Module1.codecId(Module1.toCString(same[0]), 1, 1), Module1.codecId(Module1.toCString(same[1]), 1, 1));
        Assert.NotEqual(Module1.codecId(Module1.toCString("wmv1"), 0, 1), Module1.codecId(Module1.toCString("wmv2"), 0, 1));
        // 0 means no match: theora is not found as a video codec, and mpeg4 is not found as an
        // audio codec.
        Assert.Equal(0, Module1.codecId(Module1.toCString("theora"), 0, 1));
        Assert.Equal(0, Module1.codecId(Module1.toCString("mpeg4"), 1, 1));
    }

    [Fact]
    public void EachContainerGetsItsDefaultCodecs()
    {
        // The three arrays run in parallel: containers[i] must give video[i] and audio[i].
        string[] containers = { "avi", "mpeg", "mov", "wmv", "dvd", "rm", "vcd", "mp4", "flv" };
        string[] video = { "mpeg4", "mpeg1video", "mpeg4", "wmv2", "mpeg2video", "rv10", "mpeg1video", "mpeg4", "flv" };
        string[] audio = { "libmp3lame", "mp2", "aac", "wmav2", "ac3", "ac3", "mp2", "aac", "libmp3lame" };
        // One FormatInfo is reused, and each setDefaultCodecs call overwrites its vcodec and
        // acodec; encoder turns each id back into a name for the comparison.
        FormatInfo fi = new FormatInfo();
        for (int i = 0; i < containers.Length; i++) {
            Module1.setDefaultCodecs(Module1.toCString(containers[i]), &fi);
            Assert.Equal(video[i] + " " + audio[i], Module1.encoder(0, fi.vcodec) + " " + Module1.encoder(1, fi.acodec));
        }
    }
}
