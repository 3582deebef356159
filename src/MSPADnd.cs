using System;
using System.Drawing;
using System.Windows.Forms;
using CustomUIControls;
using MSPANotify.Properties;

namespace MSPANotify
{
    /// <summary>
    /// Toggles the icon between red and black depending on whether the DND mode is checked.
    /// </summary>
    public static class MSPADnd
    {

        /// <summary>
        /// Creates the DND menu item
        /// </summary>
        /// <returns>MenuItem</returns>
        public static MenuItem DND()
        {
            var mi = new MenuItem("DND Mode")
                         {
                             Tag = "dndmode",
                             Checked = Settings.Default.dndModeOn
                         };
            mi.Click += new EventHandler(mi_Click);
            return mi;

        }

        /// <summary>
        /// The stuff that goes on after the DND mode has been selected.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static void mi_Click(object sender, EventArgs e)
        {
            //Toggle dndModeOn
            var mi = (MenuItem)sender;
            if (!mi.Checked)
            {
                mi.Checked = true;
                Settings.Default.dndModeOn = true;
                Settings.Default.Save();

                // Red marks do-not-disturb on; black is the normal idle icon.
                MSPA.ni.Icon = Icon.FromHandle(Resources.red.GetHicon());
                return;
            }

            mi.Checked = false;
            Settings.Default.dndModeOn = false;
            Settings.Default.Save();


            MSPA.ni.Icon = Icon.FromHandle(Resources.black.GetHicon());

        }

        /// <summary>
        /// Checks for initial DND Setting on startup
        /// </summary>
        public static void PerformInitialCheck()
        {
            if (Settings.Default.dndModeOn)
            {
                MSPA.ni.Icon = Icon.FromHandle(Resources.red.GetHicon());
            }
        }


        /// <summary>
        /// Turns the icon green and arms a one-shot left-click that opens the comic and restores
        /// the idle icon.
        /// </summary>
        public static void Update()
        {
            MSPA.ni.Icon = Icon.FromHandle(Resources.green.GetHicon());

            // Each handler is taken off before it is added, so however many updates come the
            // next click runs it once; the first press takes all three off.
            MSPA.ni.NotifyIcon.MouseClick -= ni_MouseClick;
            MSPA.ni.NotifyIcon.MouseClick += new MouseEventHandler(ni_MouseClick);
            MSPA.ni.NotifyIcon.MouseDoubleClick -= ni_MouseDoubleClick;
            MSPA.ni.NotifyIcon.MouseDoubleClick += new MouseEventHandler(ni_MouseDoubleClick);
            MSPA.ni.NotifyIcon.MouseDown -= ni_MouseDown;
            MSPA.ni.NotifyIcon.MouseDown += new MouseEventHandler(ni_MouseDown);

        }

        /// <summary>
        /// After the first press the icon goes back to red or black according to DND mode, and the
        /// handlers detach themselves.
        /// </summary>
        static void ni_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                WebComponents.NavigateWebURL("http://www.mspaintadventures.com/?game=load", Settings.Default.customBrowser);
            }
            var ni = (NotifyIcon)sender;

            if (Settings.Default.dndModeOn)
            {
                ni.Icon = Icon.FromHandle(Resources.red.GetHicon());
            }
            else
            {
                ni.Icon = Icon.FromHandle(Resources.black.GetHicon());
            }

            ni.MouseDown -= ni_MouseDown;
            ni.MouseClick -= ni_MouseClick;
            ni.MouseDoubleClick -= ni_MouseDoubleClick;

        }

        static void ni_MouseDoubleClick(object sender, MouseEventArgs e)
        {
        }


        static void ni_MouseClick(object sender, MouseEventArgs e)
        {
        }
    }
}
