using System;
using System.Windows.Forms;

namespace MSPANotify
{
    /// <summary>
    /// Quits the notifier;
    /// </summary>
    public class MSPAQuit
    {
        /// <summary>
        /// Generates the menu
        /// </summary>
        /// <returns></returns>
        public static MenuItem Quit()
        {

            var mi = new MenuItem("Quit");
            mi.Click += new EventHandler(mi_Click);
            return mi;
        }


        /// <summary>
        /// Does the work to quit the app
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void mi_Click(object sender, EventArgs e)
        {

            // Hides the icon first so it does not stay in the tray after the process exits.
            MSPA.ni.NotifyIcon.Visible = false;
            MSPA.ni.NotifyIcon = null;

            // Application.Exit only asks the message loop to end, so it returns here.
            if (Application.MessageLoop)
            {
                // WinForms app
                Application.Exit();
            }
            else
            {
                Environment.Exit(1);
            }


            // Reached after Application.Exit and ends the process at once.
            Environment.Exit(Environment.ExitCode);

        }
    }
}
