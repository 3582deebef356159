/*
 * Adds a "Fake Check" tray menu item whose click plays the notification through MSPACallMacro.Call
 * without checking for an update.
 */
using System;
using System.Windows.Forms;

namespace MSPANotify
{
    public class MSPAFakeCheck
    {
        public static MenuItem FakeCheck()
        {
            var mi = new MenuItem("Fake Check") { Tag = "FakeCheck" };
            mi.Click += new EventHandler(mi_Click);
            return mi;
        }

        static void mi_Click(object sender, EventArgs e)
        {
            MSPACallMacro.Call();
        }
    }
}
