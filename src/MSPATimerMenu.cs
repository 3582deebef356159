/*
 * Builds the "Check every:" submenu with radio items for 1 minute, 5 minutes and 1 hour, each
 * carrying its TimeSpan in Tag. A click pauses the countdown, stopwatch and timer, saves the
 * chosen index and interval, restarts the timer for whatever is left of the new interval, and
 * restarts the countdown. After the next check, MSPAUpdate puts the full saved interval back on
 * the timer.
 */
using MSPANotify.Properties;
using System;
using System.Windows.Forms;

namespace MSPANotify
{
    /*v 0.5.2.7 - This class will contain all the timer intervals and then the code to  change the timers.
     */

    public static class MSPATimerMenu
    {
        /// <summary>
        /// Generates all the timer options in the menu;
        /// </summary>
        /// <returns>The MenuItem</returns>

        public static MenuItem TimerMenu()
        {
            var mi = new MenuItem("Check every:")
            {
                MenuItems =
                    {
                        SubTimerMenuItem(new TimeSpan(0,0,1,0)),
                        SubTimerMenuItem(new TimeSpan(0,0,5,0)),
                        SubTimerMenuItem(new TimeSpan(0,1,0,0))
                    }
            };
            // timerChecked is the saved index of the chosen item and must be 0, 1 or 2. Any other
            // value makes this indexer throw.
            mi.MenuItems[Settings.Default.timerChecked].Checked = true;

            return mi;
        }

        /// <summary>
        /// Tasks with each menu item
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        private static MenuItem SubTimerMenuItem(TimeSpan time)
        {
            // The label shows hours, minutes and seconds, so 5 minutes reads "0:05:00".
            var mi = new MenuItem(time.ToString(@"h\:mm\:ss",
                                                 System.Globalization.CultureInfo.CurrentCulture))
            {
                RadioCheck = true,
                Tag = time
            };

            mi.Click += new EventHandler(item_Click);

            return mi;

        }

        private static void item_Click(object sender, EventArgs e)
        {
           // The countdown, stopwatch and timer are halted first, so no tick or label update
           // happens while the interval is being changed.
           MSPAStopwatch.StopStopwatch();
            MSPA.sw.Stop();
            MSPA.ti.Stop();

            var mi = (MenuItem)sender;
            //change the radio checks
            foreach (MenuItem item in mi.Parent.MenuItems)
            {
                if (item != sender)
                {
                    item.Checked = false;
                }
                else
                {
                    item.Checked = true;
                    // Index and interval are saved together, so TimerMenu checks the matching item
                    // at the next start.
                    Settings.Default.timerChecked = item.Index;
                    Settings.Default.TimerInterval = (TimeSpan)item.Tag;
                    Settings.Default.Save();
                }

            }

            var itemSpan = (TimeSpan)mi.Tag;

            MSPA.log.Debug("Stopwatch time has been changed from: " + MSPA.sw.Elapsed.ToString(@"h\:mm\:ss",
                                                                                        System.Globalization.CultureInfo.CurrentCulture));
            // Takes the time left in the new interval: 5 minutes with 2 elapsed gives a 3-minute
            // interval. If more has elapsed the check is due, so it comes at once; if equal it is
            // the full span.
            if (itemSpan > MSPA.sw.Elapsed)
            {
                itemSpan = itemSpan.Subtract(MSPA.sw.Elapsed);
            }
            else if (itemSpan < MSPA.sw.Elapsed)
            {
                itemSpan = TimeSpan.FromMilliseconds(1);
            }

            MSPA.log.Debug(" to " + MSPA.sw.Elapsed.ToString(@"h\:mm\:ss",
                                                                                        System.Globalization.CultureInfo.CurrentCulture));

            MSPA.log.Debug("Timer interval changed from " + TimeSpan.FromMilliseconds(MSPA.ti.Interval).ToString(@"h\:mm\:ss",
                                                                                        System.Globalization.CultureInfo.CurrentCulture));
            // The longest choice, 1 hour, is 3,600,000 ms and fits in an int. A due check gets 1
            // ms, so the timer ticks at once.
            MSPA.ti.Interval = (int)itemSpan.TotalMilliseconds;

            MSPA.log.Debug(" to " + TimeSpan.FromMilliseconds(MSPA.ti.Interval).ToString(@"h\:mm\:ss",
                                                                                        System.Globalization.CultureInfo.CurrentCulture));

            MSPA.log.Debug("Timer interval setting changed from " + Settings.Default.TimerInterval.ToString(@"h\:mm\:ss",
                                                                                        System.Globalization.CultureInfo.CurrentCulture) + " to " + ((TimeSpan)mi.Tag).ToString(@"h\:mm\:ss",
                                                                                        System.Globalization.CultureInfo.CurrentCulture));

            Settings.Default.TimerInterval = (TimeSpan)mi.Tag;

            MSPA.ti.Start();
            // Elapsed restarts from zero, so the countdown label, which is the interval minus
            // elapsed, shows the remaining span. For example, it reads 0:03:00 after 2 of 5
            // minutes.
            MSPA.sw.Restart();
            MSPAStopwatch.StartStopwatch();
        }
    }
}
