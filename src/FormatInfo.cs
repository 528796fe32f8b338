using System.Runtime.InteropServices;

/// <summary>
/// What the engine knows of one input or output file, kept in unmanaged memory: a FormatInfo*
/// is also the file name (a C string of up to 260 bytes), and &amp;format the container name.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public unsafe struct FormatInfo
{
    public fixed sbyte filename[260];
    public sbyte format;
    public fixed sbyte formatRest[31];
    public int width;
    public int height;
    public int bitrate;      // audio, bit/s
    public int samplerate;   // audio, Hz
    public int vbitrate;     // video, bit/s
    public int vcodec;       // video codec id (Module1.codecId)
    public int abitrate;
    public int asamplerate;
    public int acodec;       // audio codec id (Module1.codecId)
    public double duration;  // seconds
    public int videoStream;  // index of the video stream converted
    public int audioStream;  // index of the audio stream converted, -1 for none
}
