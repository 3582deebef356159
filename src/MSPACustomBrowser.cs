/*
 * Builds a checkable menu item that toggles the customBrowser setting between a chosen browser
 * executable and the literal "default". The setting is saved after each change.
 */
using System;
using System.Windows.Forms;

namespace MSPANotify
{
    class MSPACustomBrowser
    {

        public static MenuItem BrowserBrowse()
        {

            MenuItem mi = new MenuItem("Custom Browser");
            mi.Tag = "CustomBrowse";
            // Any stored value other than "default" counts as a custom browser, so the item starts
            // checked.
            mi.Checked = Properties.Settings.Default.customBrowser != "default";
            mi.Click += new EventHandler(mi_Click);
            return mi;

        }

        private static void mi_Click(Object sender, EventArgs e)
        {
            MenuItem currentMI = (MenuItem)sender;
            // Unchecked means pick a browser; checked means clear it. Cancelling the dialog leaves
            // both the check mark and the setting unchanged.
            if (!currentMI.Checked)
            {
                OpenFileDialog browser = new OpenFileDialog();
                browser.Title = "Please select the browser you wish to use.";
                browser.DefaultExt = ".exe";
                browser.Filter = "Web Browser Executable | *.exe";
                if (browser.ShowDialog() == DialogResult.OK)
                {
                    // An empty file name is skipped, so the item becomes checked only when a path
                    // is actually stored.
                    if (browser.FileName != "")
                    {
                        currentMI.Checked = true;
                        Properties.Settings.Default.customBrowser = browser.FileName;
                        // auto save settings
                        Properties.Settings.Default.Save();
                    }
                }
            }
            else
            {
                currentMI.Checked = false;

                // reset browser to default
                Properties.Settings.Default.customBrowser = "default";

                // auto save settings
                Properties.Settings.Default.Save();
            }
        }
    }
}
