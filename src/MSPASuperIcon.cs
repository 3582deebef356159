using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Zhwang.SuperNotifyIcon;

namespace MSPANotify
{
    /// <summary>
    /// Creates the SuperNotifyIcon that MSPA.ni holds.
    /// </summary>
    class MSPASuperIcon
    {
        /// <summary>
        /// Sets the form's working icon notifier/taskbar
        /// </summary>
        /// <returns>SuperNotifyIcon ni</returns>
        public static SuperNotifyIcon appIcon()
        {

            // Starts as the black idle icon; DND mode may turn it red once startup completes.
            SuperNotifyIcon ni = new SuperNotifyIcon { NotifyIcon = { Icon = ChangeIcon("black.png"), Visible = true } };

            // Handed the SuperNotifyIcon, as the sender of Disposed is the inner NotifyIcon.
            ni.NotifyIcon.Disposed += (sender, e) => NotifyIcon_Disposed(ni, e);

           MSPA.log.Debug("Adding Context Menu to Icon");
           ni.NotifyIcon.ContextMenu = MSPAContextMenu.Context();

            return ni;
        }


        /// <summary>
        /// Hides the disposed NotifyIcon and releases the SuperNotifyIcon that holds it.
        /// </summary>
        static void NotifyIcon_Disposed(object sender, EventArgs e)
        {
            // release memory
            var ico = (SuperNotifyIcon)sender;
            try
            {
                if (ico != null)
                {
                    ico.NotifyIcon.Visible = false;
                    ico.NotifyIcon.Icon = null;
                    ico.NotifyIcon = null;
                    ico.AutoIconCleanup = true;
                    ico.Dispose();
                }


            }
            catch (Exception ex)
            {
                MSPA.log.Error(ex);

            }

        }
        /// <summary>
        /// Changes the Icon for the notifer
        /// </summary>
        /// <param name="IconName">string name of the PNG file</param>
        /// <returns>Icon</returns>
        public static Icon ChangeIcon(string IconName)
        {
            // Same lookup as in MSPAIcon; an unknown name throws.
            var myBitmap =
                new Bitmap(Assembly.GetEntryAssembly().GetManifestResourceStream("MSPANotify.Resources." + IconName));
            Icon ico;

            using (myBitmap)
            {
                ico = Icon.FromHandle(myBitmap.GetHicon());
            }
            MSPA.log.Debug("Icon changed to " + IconName);
            return ico;
        }
    }
}
