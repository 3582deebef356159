/*
 * Shows a macro's window through a background worker. The worker side only logs the macro's image
 * and audio paths and passes the macro through as its result. The completion handler then builds a
 * WinMacro from that result and shows it as a topmost modal dialog.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.IO;

namespace MSPANotify
{
    class BGWMacro
    {
        public static void RunMacro(Macro m)
        {
            BackgroundWorker genBGW = new BackgroundWorker();
            genBGW.DoWork +=
                new DoWorkEventHandler(bgw_DoWork);
            genBGW.RunWorkerCompleted +=
                new RunWorkerCompletedEventHandler(bgw_RunWorkerCompleted);
            genBGW.RunWorkerAsync(m);
        }

        private static void bgw_DoWork(object sender,
            DoWorkEventArgs e)
        {
            Macro m = (Macro)e.Argument;
            MSPA.log.Debug("Macro Created:");
            MSPA.log.Debug("Image File Used: " + m.ImgString);
            MSPA.log.Debug("Audio File Used: " + m.SoundString);
            e.Result = m;
        }

        private static void bgw_RunWorkerCompleted(object sender,
            RunWorkerCompletedEventArgs e)
        {

            WinMacro WM = new WinMacro((Macro)e.Result);
            WM.TopMost = true;
            // ShowDialog blocks until the window closes, so the second TopMost assignment runs
            // only after that.
            WM.ShowDialog();
            WM.TopMost = true;
            
        }
    }
}
