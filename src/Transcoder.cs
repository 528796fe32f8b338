/*
 * Runs the external ffprobe and ffmpeg tools and holds the state that the window and the worker
 * thread share. probeFile parses ffprobe's section output into one dictionary per stream plus one
 * for the container. It then fills a FormatInfo from them and rebuilds the null-ended stream
 * lists. convertFile builds an ffmpeg command line from an entry's input and output FormatInfo,
 * sends progress to progressDelegate, and polls stopProcess so that another thread can end the
 * run. Both start their tool through startTool, which redirects its output.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// The conversion engine: probes files with ffprobe and converts them with ffmpeg. The state the
/// forms and the worker share is kept here.
/// </summary>
public static unsafe class Transcoder
{
    public static List<ConvertParams> convertFilesList = new List<ConvertParams>();
    /// <summary>
    /// Index of the next entry to convert. The worker advances it only after a file succeeds, so
    /// after a failure or a stop it still points at that file.
    /// </summary>
    public static int currentFile;
    public static bool registered;
    /// <summary>
    /// Set from another thread to stop a run. It is volatile so that convertFile's polling loop and
    /// its output handler see the change.
    /// </summary>
    public static volatile bool stopProcess;
    // The file being added or converted.
    public static ConvertParams convertParams = new ConvertParams();
    /// <summary>
    /// Program sets these before the window runs. convertFile calls them from the worker thread and
    /// from the ffmpeg output handler, not from the UI thread.
    /// </summary>
    public static ProgressDelegate progressDelegate;
    public static MessageDelegate messageDelegate;
    public static EventDelegate eventDelegate;
    // The streams of the file probed last, each list ended by a null.
    public static AVStream** videoStreams;
    public static AVStream** audioStreams;
    public static AVStream** subtitleStreams;

    /// <summary>
    /// Reads a file's container, size, bit rates, duration and streams into fi. False when
    /// ffprobe can't read it or it has no video stream.
    /// </summary>
    public static bool probeFile(string file, FormatInfo* fi)
    {
        // Asks only for the listed container and stream fields. ffprobe's default writer prints
        // each stream as a [STREAM] section and the container as [FORMAT], one key=value per line,
        // with stream tags as TAG:title.
        Process ffprobe = startTool("ffprobe", "-v error -show_entries format=format_name,duration,bit_rate" +
            ":stream=index,codec_type,width,height,bit_rate,sample_rate:stream_tags=title " + quote(file));
        // Reads the whole answer before waiting, so a large answer can't fill the pipe and hold
        // ffprobe.
        string answer = ffprobe.StandardOutput.ReadToEnd();
        ffprobe.WaitForExit();
        if (ffprobe.ExitCode != 0) return false;

        List<Dictionary<string, string>> streams = new List<Dictionary<string, string>>();
        Dictionary<string, string> container = new Dictionary<string, string>(), section = null;
        foreach (string line in answer.Split('\n')) {
            string entry = line.Trim();
            int equals = entry.IndexOf('=');
            // A [STREAM] header opens a new dictionary and [FORMAT] switches to the container's.
            // Closing tags have no '=' past position 0, so they are skipped, and key=value lines
            // before any header are dropped.
            if (entry == "[STREAM]") streams.Add(section = new Dictionary<string, string>());
            else if (entry == "[FORMAT]") section = container;
            else if (section != null && equals > 0) section[entry.Substring(0, equals)] = entry.Substring(equals + 1);
        }
        // The lists are replaced before the video check, so a file without video still leaves its
        // streams as the last probed.
        videoStreams = streamList(streams, "video");
        audioStreams = streamList(streams, "audio");
        subtitleStreams = streamList(streams, "subtitle");
        if (videoStreams[0] == null) return false;

        *fi = new FormatInfo();
        // The first 260 bytes of FormatInfo are the file name, so the struct pointer doubles as
        // its buffer. strcpy_s cuts the path to 259 bytes plus the terminator.
        Module1.strcpy_s((sbyte*)fi, 260, Module1.toCString(file));
        // ffprobe can list several names, e.g. "mov,mp4,m4a,3gp,3g2,mj2". Only the first, "mov",
        // is kept, cut to the 32 bytes of format.
        Module1.copyFormat(&fi->format, Module1.toCString(value(container, "format_name").Split(',')[0]));
        fi->duration = number(container, "duration");
        // -1 means no audio until an audio stream is found; in that case convertFile maps no
        // audio.
        fi->audioStream = -1;
        int audioBitrates = 0;
        foreach (Dictionary<string, string> stream in streams) {
            // Video details come from the first video stream with a nonzero width. A video stream
            // that reports no width is overwritten by the next one.
            if (value(stream, "codec_type") == "video" && fi->width == 0) {
                fi->videoStream = (int)number(stream, "index");
                fi->width = (int)number(stream, "width");
                fi->height = (int)number(stream, "height");
                fi->vbitrate = (int)number(stream, "bit_rate");
            } else if (value(stream, "codec_type") == "audio") {
                // Every audio stream's rate is summed for the video fallback. For example, a
                // container at 1,200,000 with audio at 128,000 and 64,000 leaves 1,008,000 for
                // video. Only the first audio stream fills the audio fields.
                audioBitrates += (int)number(stream, "bit_rate");
                if (fi->audioStream >= 0) continue;
                fi->audioStream = (int)number(stream, "index");
                fi->bitrate = (int)number(stream, "bit_rate");
                fi->samplerate = (int)number(stream, "sample_rate");
            }
        }
        // Containers such as avi give no video bit rate: the rest of the file's is taken.
        if (fi->vbitrate == 0) fi->vbitrate = Math.Max(0, (int)number(container, "bit_rate") - audioBitrates);
        return true;
    }

    /// <summary>
    /// Converts one file with ffmpeg, reporting progress. False when ffmpeg fails, its last error
    /// line sent as the message, or when stopProcess ends it.
    /// </summary>
    public static bool convertFile(ConvertParams convertParams)
    {
        FormatInfo* input = convertParams.inputFormat, output = convertParams.outputFormat;
        // The trial converts the first half of each file.
        double length = registered ? input->duration : input->duration / 2;
        // -progress pipe:1 writes key=value progress lines to stdout. -v error and -nostats keep
        // stderr to errors, so its last line is the cause of a failure. -y overwrites an existing
        // output.
        StringBuilder args = new StringBuilder("-nostdin -y -v error -nostats -progress pipe:1 -i ");
        // -map selects only the probed video stream and, when there is one, the first audio
        // stream, by their ffprobe indexes.
        args.Append(quote(path(input))).Append(" -map 0:").Append(input->videoStream);
        if (input->audioStream >= 0) args.Append(" -map 0:").Append(input->audioStream);
        if (!registered) args.Append(" -t ").Append(length.ToString(CultureInfo.InvariantCulture));
        // Each option below is added only when it is set: codec id 0 gives no encoder, and a zero
        // rate or size gives no option, so ffmpeg uses the muxer's defaults. For example, wmv with
        // the wmv2 and wmav2 ids gives -f asf -c:v wmv2 -c:a wmav2.
        args.Append(" -f ").Append(Module1.muxer(&output->format));
        if (Module1.encoder(0, output->vcodec) != null) args.Append(" -c:v ").Append(Module1.encoder(0, output->vcodec));
        if (output->width > 0 && output->height > 0) args.Append(" -s ").Append(output->width).Append('x').Append(output->height);
        if (output->vbitrate > 0) args.Append(" -b:v ").Append(output->vbitrate);
        if (Module1.encoder(1, output->acodec) != null) args.Append(" -c:a ").Append(Module1.encoder(1, output->acodec));
        if (output->bitrate > 0) args.Append(" -b:a ").Append(output->bitrate);
        if (output->samplerate > 0) args.Append(" -ar ").Append(output->samplerate);
        args.Append(' ').Append(quote(path(output)));

        string error = "";
        Process ffmpeg = startTool("ffmpeg", args.ToString());
        // Keeps only the last non-blank stderr line, which becomes the message if ffmpeg fails.
        ffmpeg.ErrorDataReceived += (sender, e) => { if (e.Data != null && e.Data.Trim().Length > 0) error = e.Data; };
        ffmpeg.OutputDataReceived += (sender, e) => {
            long done;
            // out_time_us is in microseconds, so /10000 gives hundredths of a second, and dividing
            // by length in seconds gives a percent. For example, 30,000,000 at length 60 gives
            // 3000 / 60 = 50. A duration of 0 reports nothing.
            if (!stopProcess && e.Data != null && e.Data.StartsWith("out_time_us=") && long.TryParse(e.Data.Substring(12), out done) && length > 0)
                progressDelegate((int)(done / 10000 / length));
        };
        ffmpeg.BeginOutputReadLine();
        ffmpeg.BeginErrorReadLine();
        // Polls every 100 ms, so a stop request kills ffmpeg within about that time.
        while (!ffmpeg.WaitForExit(100)) {
            if (stopProcess) ffmpeg.Kill();
        }
        // The wait without a timeout also lets the asynchronous output handlers finish, so error
        // holds the last line before it is read.
        ffmpeg.WaitForExit();
        // A stopped run returns before the exit code check, so the killed process's failure sends
        // no message.
        if (stopProcess) return false;
        if (ffmpeg.ExitCode != 0) {
            messageDelegate(Module1.toCString(error));
            return false;
        }
        return true;
    }

    /// <summary>
    /// UseShellExecute must be false to redirect output. The program is then found by name on PATH.
    /// </summary>
    private static Process startTool(string program, string args)
    {
        ProcessStartInfo info = new ProcessStartInfo(program, args);
        info.UseShellExecute = false;
        info.CreateNoWindow = true;
        info.RedirectStandardOutput = true;
        info.RedirectStandardError = true;
        return Process.Start(info);
    }

    // MainForm joins folders and names with backslashes; ffmpeg takes this platform's separator.
    private static string path(FormatInfo* fi)
    {
        return Module1.fromCString((sbyte*)fi).Replace('\\', Path.DirectorySeparatorChar);
    }

    private static string quote(string s)
    {
        // Wraps the text in double quotes so that a path with spaces stays one argument.
        return "\"" + s + "\"";
    }

    private static string value(Dictionary<string, string> section, string key)
    {
        string s;
        // A missing key gives "", so number reads an absent field as 0 and streamList reads an
        // absent title as empty.
        return section.TryGetValue(key, out s) ? s : "";
    }

    private static double number(Dictionary<string, string> section, string key)
    {
        double n;
        // Invariant culture with the float style parses "12.345" the same in any locale. Text that
        // isn't a number gives 0.
        return double.TryParse(value(section, key), NumberStyles.Float, CultureInfo.InvariantCulture, out n) ? n : 0;
    }

    private static AVStream** streamList(List<Dictionary<string, string>> streams, string type)
    {
        List<Dictionary<string, string>> found = streams.FindAll(s => value(s, "codec_type") == type);
        // Allocates count + 1 pointers, the last one null as the end marker. For example, streams
        // video 0, audio 1 and audio 2 give audioStreams {#1, #2, null}.
        AVStream** list = (AVStream**)Marshal.AllocHGlobal(sizeof(AVStream*) * (found.Count + 1));
        for (int i = 0; i < found.Count; i++) {
            list[i] = (AVStream*)Marshal.AllocHGlobal(sizeof(AVStream));
            list[i]->index = (int)number(found[i], "index");
            // The stream's title tag, or an empty string when it has none.
            list[i]->title = Module1.toCString(value(found[i], "TAG:title"));
        }
        list[found.Count] = null;
        return list;
    }
}
