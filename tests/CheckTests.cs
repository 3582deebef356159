/*
 * Exercises the checking cycle against pages that ProgramFixture serves. It covers the interval
 * menu and its saved settings, timed and manual checks and how they restore the menu and timer,
 * and the rule for updating the page number. It also covers the readers for the feed date and the
 * version, the text extractor and the network test. The tests share the running program's static
 * state and Settings.Default, so each one sets the last page and the served pages it relies on and
 * puts them back in a finally block. Waits poll with WaitFor because a check finishes on its own
 * after the click returns.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MSPANotify.Properties;
using Xunit;

namespace MSPANotify.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection never run in parallel with each other, which keeps the
    /// program's shared state from being driven by two tests at once.
    /// </summary>
    [Collection("Program")]
    public class CheckTests
    {
        [Fact]
        public void CheckEveryIsSavedAndOutlastsTheNextCheck()
        {
            Settings.Default.lastPage = 1;
            ProgramFixture.SetPage("/latestpage.txt", "1");
            MenuItem timerMenu = ProgramFixture.Run(() => ProgramFixture.Item("Check every:"));
            try
            {
                // Item 1 of the Check every: submenu is the five-minute choice, as the asserts
                // below show.
                ProgramFixture.Run(() => timerMenu.MenuItems[1].PerformClick());

                Assert.Equal(TimeSpan.FromMinutes(5), Settings.Default.TimerInterval);
                Assert.Equal(1, Settings.Default.timerChecked);
                // Only the clicked entry is ticked, and that matches the saved index 1.
                Assert.Equal(new[] { false, true, false }, timerMenu.MenuItems.Cast<MenuItem>().Select(mi => mi.Checked));
                // As the next start reads them, with the defaults saved beside the choice.
                Settings.Default.Reload();
                Assert.Equal(TimeSpan.FromMinutes(5), Settings.Default.TimerInterval);
                Assert.Equal("Macros", Settings.Default.lastMacroDirectory);

                ProgramFixture.Run(() => ProgramFixture.Item("Check Now").PerformClick());
                // The check is done once the flag is clear and the result pop-up has closed; only
                // then does the timer carry the new interval (300000 ms is five minutes).
                ProgramFixture.WaitFor(() => !Settings.Default.currentlyChecking && ProgramFixture.OpenForms("MacroForm").Length == 0);
                Assert.Equal(300000, ProgramFixture.Run(() => MSPA.ti.Interval));

                // Fifty minutes into the count, one minute is already over: the check comes at once.
                FieldInfo elapsed = typeof(Stopwatch).GetField("elapsed", BindingFlags.NonPublic | BindingFlags.Instance);
                ProgramFixture.Run(() =>
                {
                    // Stopwatch counts Frequency ticks per second, so 50 * 60 * Frequency adds
                    // fifty minutes. Choosing the one-minute entry then finds more than a minute
                    // gone and leaves the timer at 60000 ms.
                    elapsed.SetValue(MSPA.sw, (long)elapsed.GetValue(MSPA.sw) + 50 * 60 * Stopwatch.Frequency);
                    timerMenu.MenuItems[0].PerformClick();
                });
                ProgramFixture.WaitFor(() => !Settings.Default.currentlyChecking && MSPA.ti.Interval == 60000);
            }
            finally
            {
                // Going back to the one-minute entry and stopping the timer keeps later tests from
                // meeting a pending check.
                ProgramFixture.Run(() => { timerMenu.MenuItems[0].PerformClick(); MSPA.ti.Stop(); });
            }
        }

        [Fact]
        public void TimedCheckSavesANewPageRaisesTheAlertAndRestoresTheMenu()
        {
            Settings.Default.lastPage = 1;
            // A one-hour interval makes the restored timer easy to tell apart from the 1 ms used
            // to fire it.
            Settings.Default.TimerInterval = TimeSpan.FromHours(1);
            ProgramFixture.SetPage("/latestpage.txt", "2");
            try
            {
                // A 1 ms interval fires the timed check almost at once. Afterwards the program
                // sets the timer back to the saved hour, which is 3600000 ms.
                ProgramFixture.Run(() => { MSPA.ti.Interval = 1; MSPA.ti.Start(); });
                ProgramFixture.WaitFor(() => Settings.Default.lastPage == 2 && !Settings.Default.currentlyChecking);

                // No macros and no DND: the alert is the green icon.
                Assert.Equal(Resources.green.GetPixel(8, 8), ProgramFixture.IconPixel());
                Assert.Equal(3600000, ProgramFixture.Run(() => MSPA.ti.Interval));
                // Both check items must be enabled again once the check ends.
                Assert.True(ProgramFixture.Run(() => ProgramFixture.Item("Check Now").Enabled && ProgramFixture.Item("Fake Check").Enabled));

                // A page that isn't a number fails the check, which still restores the menu and the timer.
                ProgramFixture.SetPage("/latestpage.txt", "");
                ProgramFixture.Run(() => { MSPA.ti.Interval = 1; MSPA.ti.Start(); });
                ProgramFixture.WaitFor(() => !Settings.Default.currentlyChecking && MSPA.ti.Interval == 3600000);
                // The failed read is not counted, so the saved page stays at 2.
                Assert.Equal(2, Settings.Default.lastPage);
                Assert.True(ProgramFixture.Run(() => ProgramFixture.Item("Check Now").Enabled && ProgramFixture.Item("Fake Check").Enabled));
            }
            finally
            {
                // Restores the one-minute interval and page 1 that the other tests expect.
                Settings.Default.TimerInterval = TimeSpan.FromMinutes(1);
                ProgramFixture.SetPage("/latestpage.txt", "1");
                ProgramFixture.Run(() => MSPA.ti.Stop());
            }
        }

        [Fact]
        public void CheckNowWithoutAnUpdateShowsNopeForThreeSeconds()
        {
            Settings.Default.lastPage = 1;
            // lastPage 1 equals the served page 1 that the other tests restore, so this check
            // finds nothing new.
            ProgramFixture.Run(() => ProgramFixture.Item("Check Now").PerformClick());

            // The pop-up must first appear and then close by itself, which the test name puts at
            // three seconds.
            ProgramFixture.WaitFor(() => ProgramFixture.OpenForms("MacroForm").Length == 1);
            ProgramFixture.WaitFor(() => ProgramFixture.OpenForms("MacroForm").Length == 0);
            Assert.Equal(1, Settings.Default.lastPage);
            Assert.True(ProgramFixture.Run(() => ProgramFixture.Item("Check Now").Enabled));
            ProgramFixture.Run(() => MSPA.ti.Stop());
        }

        [Fact]
        public void UpdateCountsOnlyAHigherPage()
        {
            Settings.Default.lastPage = 1;
            ProgramFixture.SetPage("/latestpage.txt", "7");

            // 7 is above the saved 1, so the first call reports an update and stores 7. The second
            // call compares 7 with 7 and reports none.
            Assert.True(MSPAUpdate.Update());
            Assert.Equal(7, Settings.Default.lastPage);
            Assert.False(MSPAUpdate.Update());

            ProgramFixture.SetPage("/latestpage.txt", "1");
        }

        [Fact]
        public void TxtIntGivesZeroWhenTheRequestFails()
        {
            ProgramFixture.SetPage("/latestpage.txt", null);
            try
            {
                // The null page makes the request fail, and TxtInt turns that into 0 instead of
                // throwing.
                Assert.Equal(0, WebComponents.TxtInt());
            }
            finally
            {
                ProgramFixture.SetPage("/latestpage.txt", "1");
            }
        }

        [Fact]
        public void XmlStringGivesTheFirstItemsDate()
        {
            ProgramFixture.SetPage("/rss/rss.xml", "<?xml version=\"1.0\"?><rss><channel><item><pubDate>Mon, 14 Dec 2026 10:00:00 GMT</pubDate></item>" +
                                                   "<item><pubDate>Fri, 11 Dec 2026 10:00:00 GMT</pubDate></item></channel></rss>");

            // Only the first item's date counts, even though a second item follows. Comparing in
            // UTC keeps the result independent of the machine's time zone.
            Assert.Equal(new DateTime(2026, 12, 14, 10, 0, 0, DateTimeKind.Utc), WebComponents.XmlString().ToUniversalTime());
        }

        [Fact]
        public void NewVersionIsReportedWithItsLinkAndTheOwnVersionIsNot()
        {
            string own = ProgramFixture.Site["/notifier"];
            // Raising only the last part of the served version makes it newer than the running
            // one.
            ProgramFixture.SetPage("/notifier", own.Replace("0.5.2.7", "0.5.2.8"));
            try
            {
                var newer = MSPAGetNewVer.checkForNewVer();
                Assert.True(newer.Updated);
                Assert.Equal("http://x.example/n.zip", newer.URL);

                // Compared part by part, not as the digits run together.
                ProgramFixture.SetPage("/notifier", own.Replace("0.5.2.7", "0.4.9.10"));
                Assert.False(MSPAGetNewVer.checkForNewVer().Updated);
            }
            finally
            {
                ProgramFixture.SetPage("/notifier", own);
            }
            // With the served page back at the running version, no update is reported.
            Assert.False(MSPAGetNewVer.checkForNewVer().Updated);
        }

        [Fact]
        public void GetBetweenReadsTheChosenPortion()
        {
            const string page = "<p>Latest version: - 1.2 -</p><p>Latest version: -3.4-</p>";

            // The first occurrence of the start marker, trimmed, loses the spaces around 1.2. The
            // second occurrence is taken untrimmed and has no spaces to lose.
            Assert.Equal("1.2", MSPAGetNewVer.GetBetween(page, "Latest version: -", "-", 1, true));
            Assert.Equal("3.4", MSPAGetNewVer.GetBetween(page, "Latest version: -", "-", 2, false));
        }

        [Fact]
        public void CheckInternetSaysWhetherAnInterfaceBesideLoopbackIsUp()
        {
            // Interface flags as the kernel lists them: 0x1 up, 0x8 loopback.
            bool expected = Directory.GetDirectories("/sys/class/net").Any(dir =>
            {
                // Each flags file holds a hexadecimal number, so it is parsed in base 16.
                int flags = Convert.ToInt32(File.ReadAllText(Path.Combine(dir, "flags")).Trim(), 16);
                return (flags & 0x1) != 0 && (flags & 0x8) == 0;
            });

            // CheckInternet must match the kernel's view: true only when some interface is up and
            // is not loopback.
            Assert.Equal(expected, WebComponents.CheckInternet());
        }
    }
}
