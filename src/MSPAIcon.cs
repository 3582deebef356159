/*
 * Builds a tray NotifyIcon with the black image and the context menu, and turns embedded PNG
 * resources into icons. ChangeIcon looks a resource up by the name "MSPANotify.Resources."
 * followed by the file name.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace MSPANotify
{
    public class MSPAIcon
    {
        /// <summary>
        /// Sets the form's working icon notifier/taskbar
        /// </summary>
        /// <returns>NotifyIcon ni</returns>
        public static NotifyIcon appIcon()
        {

            var ni = new NotifyIcon {Icon = MSPAIcon.ChangeIcon("black.png"), Visible = true};
            ni.Disposed += new EventHandler(ni_Disposed);

            MSPA.log.Debug("Adding Context Menu to Icon");
            // The menu is attached after the icon exists, so its items can be built before the
            // icon is shown.
            ni.ContextMenu = MSPAContextMenu.Context();

            return ni;
        }

 



        /// <summary>
        /// Hides the disposed tray icon and clears its image. Any exception raised during this
        /// cleanup is logged rather than thrown.
        /// </summary>
        static void ni_Disposed(object sender, EventArgs e)
        {
            // release memory
            var ico = (NotifyIcon)sender;
            try
            {
                if (ico != null)
                {
                    ico.Visible = false;
                    ico.Icon = null;
                    ico = null;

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
            // A name that matches no embedded resource makes the Bitmap constructor throw. For
            // example, "black.png" loads "MSPANotify.Resources.black.png".
            var myBitmap = new Bitmap(Assembly.GetEntryAssembly().GetManifestResourceStream("MSPANotify.Resources." + IconName));
            Icon ico;

            using (myBitmap)
            {
                // GetHicon creates a separate icon handle, so the icon stays usable after the
                // bitmap is disposed.
                ico = Icon.FromHandle(myBitmap.GetHicon());
            }
            MSPA.log.Debug("Icon changed to " + IconName);
            return ico;
        }


          
    }
}
