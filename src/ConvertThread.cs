/// <summary>
/// The worker that MainForm.convertBtn_Click starts: converts Transcoder.convertFilesList one file
/// after another from currentFile on, and tells the window through the event delegate.
/// </summary>
public static class ConvertThread
{
    public static void ThreadProc()
    {
        Transcoder.stopProcess = false;
        while (Transcoder.currentFile < Transcoder.convertFilesList.Count) {
            Transcoder.convertParams = Transcoder.convertFilesList[Transcoder.currentFile];
            bool converted = Transcoder.convertFile(Transcoder.convertParams);
            if (Transcoder.stopProcess) {
                Transcoder.eventDelegate(1);
                return;
            }
            if (!converted) {
                Transcoder.eventDelegate(-1);
                return;
            }
            Transcoder.currentFile++;
            Transcoder.eventDelegate(1);
        }
    }
}
