using System;
using System.Runtime.InteropServices;

/// <summary>
/// C string helpers and the container and codec tables that the forms and the engine share.
/// </summary>
public static unsafe class Module1
{
    // Output containers: name, FFmpeg muxer, default video encoder, default audio encoder.
    private static readonly string[,] containers = {
        { "avi", "avi", "mpeg4", "libmp3lame" },
        { "mpeg", "mpeg", "mpeg1video", "mp2" },
        { "mov", "mov", "mpeg4", "aac" },
        { "wmv", "asf", "wmv2", "wmav2" },
        { "dvd", "dvd", "mpeg2video", "ac3" },
        { "rm", "rm", "rv10", "ac3" },
        { "vcd", "vcd", "mpeg1video", "mp2" },
        { "mp4", "mp4", "mpeg4", "aac" },
        { "flv", "flv", "flv", "libmp3lame" } };

    // Codec ids are positions in these lists, by media type (0 video, 1 audio); 0 is unknown.
    // The first name of each is the encoder the engine runs, the others name the same codec.
    private static readonly string[][][] codecs = {
        new string[][] { null, new[] { "mpeg4", "libxvid" }, new[] { "libx264", "h264" },
            new[] { "wmv1" }, new[] { "wmv2" }, new[] { "mpeg1video" }, new[] { "mpeg2video" },
            new[] { "flv", "flv1" }, new[] { "rv10" } },
        new string[][] { null, new[] { "libmp3lame", "mp3" }, new[] { "aac", "libfaac" },
            new[] { "mp2" }, new[] { "wmav1" }, new[] { "wmav2" }, new[] { "ac3" } } };

    public static string fromCString(sbyte* s)
    {
        return Marshal.PtrToStringAnsi((IntPtr)s);
    }

    public static sbyte* toCString(string s)
    {
        return (sbyte*)Marshal.StringToHGlobalAnsi(s);
    }

    /// <summary>Seconds since 1970, like C's time.</summary>
    public static long time(int t)
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    /// <summary>Copies src into dst, cut to size - 1 bytes and always terminated.</summary>
    public static void strcpy_s(sbyte* dst, int size, sbyte* src)
    {
        int i = 0;
        for (; i < size - 1 && src[i] != 0; i++)
            dst[i] = src[i];
        dst[i] = 0;
    }

    /// <summary>Copies a container name into FormatInfo.format.</summary>
    public static void copyFormat(sbyte* dst, sbyte* src)
    {
        strcpy_s(dst, 32, src);
    }

    /// <summary>
    /// The codec id of a codec or encoder name of media type 0 (video) or 1 (audio), 0 when
    /// unknown. Both kinds of name are known whatever encoder says.
    /// </summary>
    public static int codecId(sbyte* name, int type, int encoder)
    {
        return codecId(fromCString(name), type);
    }

    private static int codecId(string name, int type)
    {
        for (int id = 1; id < codecs[type].Length; id++)
            if (Array.IndexOf(codecs[type][id], name) >= 0)
                return id;
        return 0;
    }

    /// <summary>Sets fi's video and audio codec ids to the defaults of the container.</summary>
    public static void setDefaultCodecs(sbyte* format, FormatInfo* fi)
    {
        int i = container(format);
        if (i < 0) return;
        fi->vcodec = codecId(containers[i, 2], 0);
        fi->acodec = codecId(containers[i, 3], 1);
    }

    /// <summary>Writes the container name into fi, with its default codecs.</summary>
    public static void setFormat(FormatInfo* fi, sbyte* format)
    {
        copyFormat(&fi->format, format);
        setDefaultCodecs(format, fi);
    }

    /// <summary>The FFmpeg muxer that writes a container.</summary>
    public static string muxer(sbyte* format)
    {
        int i = container(format);
        return i < 0 ? fromCString(format) : containers[i, 1];
    }

    /// <summary>The encoder the engine runs for a codec id, null when unknown.</summary>
    public static string encoder(int type, int id)
    {
        return id > 0 && id < codecs[type].Length ? codecs[type][id][0] : null;
    }

    private static int container(sbyte* format)
    {
        string name = fromCString(format);
        for (int i = 0; i < containers.GetLength(0); i++)
            if (containers[i, 0] == name)
                return i;
        return -1;
    }
}
