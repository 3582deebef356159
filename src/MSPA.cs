using System;
using MSPANotify.Properties;
using System.Diagnostics;
using System.Windows.Forms;



namespace MSPANotify
{
    /*Abstract
     * This is the central core of the Notifier. Upon launch the program does the following:
     * consults the settings of the app by calling the relevant static methods below
     * creates the system tray icon
     * check the internet connection
     * execute the call the icon
     * 
     * A timer in the background will check for updates every
     * x time (according to the set preferences). 
     */
    /// <summary>
    /// MSPANotifier - simple notifier app
    /// </summary>
    public class MSPA
    {

        /// <summary>
        /// The static fields start in the order they are written, so the timer and stopwatch exist
        /// before the icon, whose menu may refer to them.
        /// </summary>
        public static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public static System.Windows.Forms.Timer ti = MSPATimer.timer();
        public static System.Diagnostics.Stopwatch sw = MSPAStopwatch.stopwatch();
        public static Macro customMacro = new Macro(Settings.Default.customImg, Settings.Default.customSnd, null);
        public static System.Collections.Generic.List<Macro> ML = GenerateRandomMacros.Generate(new[] { Settings.Default.lastMacroDirectory });

        public static CustomUIControls.TaskbarNotifier tl = new CustomUIControls.TaskbarNotifier();
        public static Zhwang.SuperNotifyIcon.SuperNotifyIcon ni = MSPASuperIcon.appIcon();

        /// <summary>
        /// Initialization method
        /// </summary>
        [STAThread]
        public static void Main()
        {
            try
            {
                log4net.Config.XmlConfigurator.Configure();
                MSPA.log.Debug("Initializing Application");
                string[] resourceNames = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames();
                MSPA.log.Debug("Begin Listing Embedded Resources");
                foreach (string resourceName in resourceNames)
                {
                    MSPA.log.Debug(resourceName);
                }

                MSPA.log.Debug("End Resources.");

                // Touching ni here also forces the static fields to start before anything else
                // runs.
                ni.NotifyIcon.Visible = true;
                log.Debug("Icon Created. Creating Macro.");

                //will set x to false at the start of each program run
                Settings.Default.currentlyChecking = false;
                log.Debug("Setting the internal checking value to false");

                log.Debug("Checking internet connection....");
                WebComponents.CheckInternet(); //Ensure that program doesn't run without internet connection

                // Runs on a worker, so a slow or failed version check does not delay startup.
                MSPAGetNewVer.GetIt();  //This needs to run after checking for internet connection but will prompt seperately if there is a conneciton

                MSPADnd.PerformInitialCheck();

                Application.ApplicationExit += new EventHandler(Application_ApplicationExit);

                log.Debug("Begin running Application");

                // The countdown worker reads sw, so sw has to be running before the worker starts.
                sw.Start();
                MSPAStopwatch.bgw.RunWorkerAsync(sw);
                MSPAStopwatch.StartStopwatch();

                // The first check comes one minute after start, whatever interval was saved.
                ti.Interval = 60000;
                ti.Start();

            }
            catch (Exception ex)
            {
                MSPA.log.Error(ex);
            }
            // Runs even after a startup error, so the tray icon stays up without a form.
            Application.Run();
        }

        static void Application_ApplicationExit(object sender, EventArgs e)
        {
            Settings.Default.aboutBoxIsActive = false;
            GC.Collect();
            Application.Exit();
        }
    }
}
