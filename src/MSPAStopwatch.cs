using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using MSPANotify.Properties;

namespace MSPANotify
{
    ///<summary>
    ///Generates the timer in which will count down to the next check.
    ///</summary>
    public class MSPAStopwatch
    {
        /// <summary>
        /// Written under _lock in StopStopwatch but without it in StartStopwatch.
        /// </summary>
        public static bool _performCountdown;
        public static BackgroundWorker bgw = new BackgroundWorker();


        //Object used for lock()
        private static readonly object _lock = new object();
        public static bool _notExiting = true;

        public static System.Diagnostics.Stopwatch stopwatch()
        {
            var sw = new Stopwatch();

            // This event handler deals with the results of the background operation.
            bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_RunWorkerCompleted);
            // this allows us to be able to stop our background thread
            bgw.WorkerSupportsCancellation = true;
            // the countdown text goes to the UI thread through ReportProgress
            bgw.WorkerReportsProgress = true;

            //Assign the function that will run on the new thread
            bgw.DoWork += bgw_DoWork;

            return sw;

        }

        static void bgw_DoWork(object sender, DoWorkEventArgs e)
        {
            var sw = (System.Diagnostics.Stopwatch)e.Argument;

            // Item 0 of the context menu is taken to be the countdown label.
            ContextMenu cm = MSPA.ni.NotifyIcon.ContextMenu;
            // Raised on the thread that started the worker, so the label is set on the UI thread.
            bgw.ProgressChanged += (sender1, e1) => cm.MenuItems[0].Text = (string)e1.UserState;

            MSPA.log.Debug(@"Stopwatch Started");
            // Polls once a second for the whole run; nothing shown ever sets _notExiting to false.
            while (_notExiting == true)
            {
                bool performCountdown;
                lock (_lock)
                {
                    performCountdown = _performCountdown;
                }


                if (performCountdown)
                {
                    var sb = new StringBuilder("Next Check in: ");
                    // Remaining time is the interval minus elapsed time; with 60000 ms and 45 s
                    // elapsed it shows 0:00:15.
                    var span = TimeSpan.FromMilliseconds(MSPA.ti.Interval);
                    span = span.Subtract(sw.Elapsed);
                    sb.Append(string.Format(@"{0:h\:mm\:ss}", span));

                    bgw.ReportProgress(0, sb.ToString());
                }

                Thread.Sleep(1000);
            }

        }

        public static void StartStopwatch()
        {
            _performCountdown = true;
        }

        public static void StopStopwatch()
        {
            lock (_lock)
            {
                _performCountdown = false;
            }
        }


        static void bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            MSPA.log.Debug(@"Stopwatch Stopped");
        }

    }

}
