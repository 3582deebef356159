/*
 * Shows a test pop-up with a resource image and a two-line caption, placed by subtracting a
 * quarter of the image width and its full height from the point GetLocation returns.
 */
using System;
using System.Drawing;
using MSPANotify.Properties;

namespace MSPANotify
{


    public class TaskbarNotifyTest
    {
        public static void Notify()
        {
            Point iconPosition = MSPA.ni.GetLocation(false).Value;

            Size offset = new Size(Resources.pest_test.Width / 4, Resources.pest_test.Height);

            WinMacro win = new WinMacro(new Macro(String.Empty, String.Empty, Resources.pest_test), Point.Subtract(iconPosition, offset),
                                        "This is\n" + " A test");
            win.Show();
        }
    }
}
