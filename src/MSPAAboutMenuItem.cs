using System;
using System.Windows.Forms;

namespace MSPANotify
{
    internal class MSPAAboutMenuItem
    {
        public static MenuItem About()
        {

            MenuItem mi = new MenuItem("About the Notifier");
            mi.Tag = "About";
            mi.Click += new EventHandler(mi_Click);
            return mi;

        }

        private static void mi_Click(Object sender, EventArgs e)
        {

            // The flag keeps a second about box from opening; the box clears it when it closes.
            if (!Properties.Settings.Default.aboutBoxIsActive)
            {

                Properties.Settings.Default.aboutBoxIsActive = true;

                AboutBox1 aBox = new AboutBox1();
                aBox.Show();
            }
        }


    }
}
