/*
 * Builds the notifier's context menu from items made by the other menu classes, in a fixed order.
 * The two "-" entries become separator lines that split the items into groups.
 */
using System;
using System.Windows.Forms;

namespace MSPANotify
{
    public class MSPAContextMenu
    {

        public static ContextMenu Context()
        {


            MSPA.log.Debug("Creating Context Menu");
            ContextMenu cm = new ContextMenu()
            {
                MenuItems =
                {
                    MSPATimerLabel.TimerLabel(), MSPATimerMenu.TimerMenu(), "-",
                    MSPAAboutMenuItem.About(),
                    MSPACustomBrowser.BrowserBrowse(),
                    MSPACustomMacro.Custom(),
                    MSPACheckUpdate.ForceCheck(),
                    MSPAFakeCheck.FakeCheck(),
                    MSPADnd.DND(), 
                    "-", 
                    MSPAQuit.Quit(),
                }

            };


            cm.Popup += new EventHandler(cm_Popup);

            return cm;
        }

        /// <summary>
        /// This handler is attached to Popup but empty, so opening the menu changes nothing.
        /// </summary>
        private static void cm_Popup(Object sender, EventArgs e)
        {
        }

    }
}
