using System;
using System.ComponentModel;
using MSPANotify.Properties;
using System.Windows.Forms;

namespace MSPANotify
{
    public class MSPATimer
    {
        /// <summary>
        /// Creates the timer and sets it begins the update checks when it expires;
        /// </summary>
        /// <returns>System.Windows.Forms.Timer return</returns>
        public static System.Windows.Forms.Timer timer()
        {
            // Later overwritten in Main with one minute before the timer starts.
            var temp = new System.Windows.Forms.Timer
            {
                Interval = (int)Settings.Default.TimerInterval.TotalMilliseconds

            };

            temp.Tick += new EventHandler(temp_Tick);

            return temp;
        }

        /// <summary>
        /// Method to runthe timer until it expires;
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static void temp_Tick(object sender, EventArgs e)
        {
            // Skips a tick while a check is still running, so checks never overlap.
            if (!Settings.Default.currentlyChecking)
            {
                // A fresh worker each time, disposed when it completes.
                var bw = new BackgroundWorker();
                bw.DoWork += new DoWorkEventHandler(MSPAUpdate.bgw_DoWork);
                bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(MSPAUpdate.bgw_RunWorkerCompleted);
                MSPAUpdate.Checking(bw);
            }
        }
    }

}
