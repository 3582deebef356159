using System;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Windows.Forms;
using MSPANotify.Properties;
using System.Threading;

namespace MSPANotify
{
    /// <summary>
    /// Runs a page check on a worker and disables and restores the menu items around it.
    /// </summary>
    public class MSPAUpdate
    {
        static bool isChecked;

        public static void Checking(BackgroundWorker bgw)
        {
            // A busy worker is left alone, so no second check starts.
            if (bgw.IsBusy != true)
            {

                // Set before the timers stop so that temp_Tick skips while this check runs.
                Settings.Default.currentlyChecking = true;
                //stop the timer as it will restart when the check has been completed

                MSPA.ti.Stop();
                MSPAStopwatch.StopStopwatch();
                MSPA.sw.Stop();

                //Disable items and set the index before handing info to the Background Worker
                int[] indArray = new int[4];
                foreach (MenuItem mi in MSPA.ni.NotifyIcon.ContextMenu.MenuItems)
                {

                    if (mi.IsParent)
                    {
                        indArray[0] = mi.Index; //Timer Menu
                        foreach (MenuItem tmi in mi.MenuItems)
                        {
                            if (tmi.Checked)
                                indArray[1] = tmi.Index;
                        }

                        continue;
                    }
                    if ((string)mi.Tag == "CheckNow")
                    {
                        mi.Text = @"Now Checking, Please Wait...";
                        mi.Enabled = false;
                        indArray[2] = mi.Index;
                    }
                    else if ((string)mi.Tag == "FakeCheck")
                    {
                        mi.Enabled = false;
                        indArray[3] = mi.Index;
                    }
                }
                // The indexes go through as the argument; DoWork copies them to Result for the
                // completion handler.
                bgw.RunWorkerAsync(indArray);

            }

            //Perform update check...

            //		-is a new page update visible?
            //			-notify user and update icon
            //              -play Macro and show dialog box
            //          -no new update
            //              -do nothing


            //Stopwatch-based timer is the count down

        }

        public static void bgw_DoWork(object sender, DoWorkEventArgs e)
        {
            // A check that throws counts as no update, so RunWorkerCompleted can still read the
            // indexes, restore the menu and restart the timer.
            bool isUpdated = false;
            try
            {
                isUpdated = Update();
                if (isUpdated)
                {
                    MSPACallMacro.Call();
                }
            }
            catch (Exception ex)
            {
                MSPA.log.Error(ex);
            }

            isChecked = isUpdated;
            // Passes the menu indexes through to RunWorkerCompleted.
            e.Result = e.Argument;
        }

        public static void bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var indArray = (int[])e.Result;
            // The next check comes after the interval picked in "Check every:".
            var time = Settings.Default.TimerInterval;
            MSPA.ti.Interval = (int)time.TotalMilliseconds;
            MSPA.ni.NotifyIcon.ContextMenu.MenuItems[indArray[2]].Text = "Check Now";
            MSPA.ni.NotifyIcon.ContextMenu.MenuItems[indArray[2]].Enabled = true;
            MSPA.ni.NotifyIcon.ContextMenu.MenuItems[indArray[3]].Enabled = true;


            MSPA.ti.Start();
            MSPA.sw.Restart();
            MSPAStopwatch.StartStopwatch();

            ((BackgroundWorker)sender).Dispose();
            Settings.Default.currentlyChecking = false;
        }
        /// <summary>
        /// Restores the menu and timers after a check, showing a short notice when there was no update
        /// </summary>

        public static void checkBGW_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var indArray = (int[])e.Result;
            // Shows a three-second notice by the icon when no new page was found.
            if (!isChecked)
            {
                var ti = new System.Windows.Forms.Timer {Enabled = true, Interval = 3000};
                var wm = new WinMacro(new Macro(string.Empty, string.Empty, Resources.pest_test),
                                  MSPA.ni.GetLocation(false),"Nope. No update yet");
                wm.Show();
                ti.Tick+= (object x, EventArgs f) =>
                              {
                                  ti.Stop();
                                  wm.Close();
                              };
                ti.Start();

            }
            //When the above thread is completed, the timer, which will have been stopped after the user clicked, will restart
            //along with the stopwatch

            var time = Settings.Default.TimerInterval;
            MSPA.ti.Interval = (int)time.TotalMilliseconds;
            MSPA.ni.NotifyIcon.ContextMenu.MenuItems[indArray[2]].Text = "Check Now";
            MSPA.ni.NotifyIcon.ContextMenu.MenuItems[indArray[2]].Enabled = true;
            MSPA.ni.NotifyIcon.ContextMenu.MenuItems[indArray[3]].Enabled = true;


            MSPA.ti.Start();
            MSPA.sw.Restart();
            MSPAStopwatch.StartStopwatch();

            ((BackgroundWorker)sender).Dispose();
            Settings.Default.currentlyChecking = false;
        }

        /// <summary>
        /// Executes the check: compares the latest page number with the last one seen and stores it if newer
        /// </summary>
        /// <returns></returns>
        public static bool Update()
        {
            MSPA.log.Debug("An authentic update check has been initiated");

            int pageNumber = WebComponents.TxtInt(); //any update to the value is NEW... should be

            // Only a higher page number counts as an update, so an equal or lower one returns
            // false.
            if (Settings.Default.lastPage < pageNumber)
            {
                MSPA.log.Debug(@"This is a true-blue, honest update!");
                // Saved before returning so a restart does not alert again for the same page.
                Settings.Default.lastPage = pageNumber;
                Settings.Default.Save();
                return true;
            }
            MSPA.log.Debug(@"This is not newer than your last check");
            return false;
        }
       
    }
}
