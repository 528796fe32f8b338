using System.Runtime.InteropServices;
using System.Threading;

/// <summary>
/// One entry of the conversion list: the probed input, the output to write and, on the first
/// entry, the worker thread that converts the list.
/// </summary>
public unsafe class ConvertParams
{
    public FormatInfo* inputFormat;
    public FormatInfo* outputFormat;
    public Thread convertThread;

    public ConvertParams()
    {
        inputFormat = (FormatInfo*)Marshal.AllocHGlobal(sizeof(FormatInfo));
        *inputFormat = new FormatInfo();
        outputFormat = (FormatInfo*)Marshal.AllocHGlobal(sizeof(FormatInfo));
        *outputFormat = new FormatInfo();
    }
}
