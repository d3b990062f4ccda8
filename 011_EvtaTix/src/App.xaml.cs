using System;
using System.IO;
using System.Windows;

namespace EvtaTix
{
    /// <summary>
    /// The program: the main window, which starts the terminal manager (and with it the control
    /// center, the server and the plug-ins). Arguments: "-autorun" (the Run value that "start
    /// with Windows" writes) starts in the tray; a .esgw/.esgm file (the file association) is
    /// imported.
    /// </summary>
    public partial class App : Application
    {
        private void OnStartup(object sender, StartupEventArgs e)
        {
            evtaTixMain main = new evtaTixMain();
            MainWindow = main;
            bool autorun = e.Args.Length > 0 && e.Args[0] == "-autorun";
            if (!autorun)
            {
                main.Show();
            }
            main.evtaTixMain_DoLoading();
            main.CheckTrayIcon();
            if (e.Args.Length > 0 && !autorun)
            {
                string ext = Path.GetExtension(e.Args[0]).ToLower();
                if (ext == ".esgw" || ext == ".esgm")
                {
                    main.menuitem_ImportFile_SendPathtoControlCenter(e.Args[0]);
                }
            }
        }
    }
}
