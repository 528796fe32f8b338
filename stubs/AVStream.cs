// Stand-in for FFmpeg's AVStream: only the two members the program reads. The engine fills
// them from ffprobe's answer.
public unsafe struct AVStream
{
    public int index;
    public sbyte* title;
}
