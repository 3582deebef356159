/*
 * Builds the "Check Now" menu item. Its click sets up a background worker wired to MSPAUpdate's
 * handlers, unless the currentlyChecking setting shows a check is already under way.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace MSPANotify
{
    internal class MSPACheckUpdate
    {
        public static MenuItem ForceCheck()
        {

            MenuItem miForceCheck = new MenuItem("Check Now");
            miForceCheck.Tag = "CheckNow";
            miForceCheck.Click += new EventHandler(mi_Click);
            return miForceCheck;

        }

        private static void mi_Click(Object sender, EventArgs e)
        {

            if (!Properties.Settings.Default.currentlyChecking)
            {
                BackgroundWorker checkBGW = new BackgroundWorker();
                checkBGW.DoWork +=
                    new DoWorkEventHandler(MSPAUpdate.bgw_DoWork);
                checkBGW.RunWorkerCompleted +=
                    new RunWorkerCompletedEventHandler(MSPAUpdate.checkBGW_RunWorkerCompleted);

                // The worker is handed over with both handlers attached; nothing here starts it.
                MSPAUpdate.Checking(checkBGW);
            }

        }


    }
}
