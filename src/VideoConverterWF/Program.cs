/*
 * Creates the main window, settles registration through the register dialog, connects the engine's
 * callbacks to the window and then runs it.
 */
using System;
using System.Windows.Forms;
using Aldato;

namespace VideoConverterWF
{
    static class Program
    {
        /// <summary>
        /// The start: an unregistered copy is asked to register or try first.
        /// </summary>
        [STAThread]
        static unsafe void Main()
        {
            MainForm mainForm = new MainForm();
            RegisterDlg registerDlg = new RegisterDlg(MainForm.m_ProductId, "Movie Converter v4",
                "This is a trial copy of Movie Converter. The trial converts the first half of each file; " +
                "register to convert whole files and to hide the ads.",
                "http://www.privaren.example/converter.html", mainForm.getAppIcon());
            // The dialog is shown only when the result isn't already 1. A result of 1 means
            // registered, and any result other than -1 or 1 starts the trial.
            if (registerDlg.m_RegResult != 1) registerDlg.ShowDialog();
            // Exit, or the dialog closed, ends the program.
            if (registerDlg.m_RegResult == -1) return;
            mainForm.registered = (registerDlg.m_RegResult == 1);

            // Set before Application.Run so that the worker's progress, messages and end events
            // reach the window.
            Transcoder.progressDelegate = mainForm.staticProgDelInst;
            Transcoder.messageDelegate = mainForm.staticMsgDelInst;
            Transcoder.eventDelegate = mainForm.staticEventDelInst;
            if (!mainForm.registered) {
                mainForm.ShowAd();
                mainForm.changeAdTimer.Start();
            }
            // fixed pins both strings so their char pointers stay valid for the whole call.
            fixed (char* sMes = "A new version of Movie Converter is available. Do you want to download it?",
                sURL = "http://www.privaren.example/converter.html")
                MainForm.m_Ad.CheckForUpdate(sMes, sURL);
            Application.Run(mainForm);
        }
    }
}
