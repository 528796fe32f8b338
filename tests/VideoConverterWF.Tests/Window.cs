using System;
using System.Collections.Generic;
using System.Windows.Forms;
using VideoConverterWF;

/// <summary>The main window as the start joins it to the engine, shown.</summary>
sealed class Window : IDisposable
{
    public readonly MainForm Form;

    public Window(bool registered = false, bool clear = true)
    {
        if (clear) Ui.ClearRegistry();
        Form = new MainForm();
        Form.registered = registered;
        Transcoder.progressDelegate = Form.staticProgDelInst;
        Transcoder.messageDelegate = Form.staticMsgDelInst;
        Transcoder.eventDelegate = Form.staticEventDelInst;
        Form.Show();
    }

    public T Get<T>(string name)
    {
        return Ui.Get<T>(Form, name);
    }

    /// <summary>Adds files with the Add button's dialog, answering what it asks after.</summary>
    public List<string> Add(string[] files, params Action<System.Windows.Forms.Form>[] answers)
    {
        List<Action<System.Windows.Forms.Form>> all = new List<Action<System.Windows.Forms.Form>>();
        all.Add(Ui.Choose(Get<OpenFileDialog>("openFileDlg"), files));
        all.AddRange(answers);
        return Ui.Run(() => Ui.Click(Form, "addFileBtn"), all.ToArray());
    }

    public ListView Inputs { get { return Get<ListView>("inputFilesLst"); } }

    public ListView Outputs { get { return Get<ListView>("outputFilesLst"); } }

    /// <summary>Selects one row as a click on it does.</summary>
    public void Select(int row)
    {
        Inputs.SelectedItems.Clear();
        Inputs.Items[row].Selected = true;
    }

    public void Dispose()
    {
        Form.Dispose();
    }
}
