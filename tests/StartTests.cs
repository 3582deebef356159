/*
 * Checks the state the started program leaves in the tray: the order of the context menu, the
 * visible icon and its countdown label. It also checks how the icon wrapper lets go of its
 * NotifyIcon when that icon is disposed.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;
using Zhwang.SuperNotifyIcon;

namespace MSPANotify.Tests
{
    [Collection("Program")]
    public class StartTests
    {
        [Fact]
        public void StartBuildsTheTrayIconWithItsMenuInOrder()
        {
            string[] items = ProgramFixture.Run(() => MSPA.ni.NotifyIcon.ContextMenu.MenuItems.Cast<MenuItem>().Select(mi => mi.Text).ToArray());

            // The first item is the live countdown, so only the rest is compared as fixed text.
            Assert.Equal(new[] { "Check every:", "-", "About the Notifier", "Custom Browser", "Custom Macro", "Check Now", "Fake Check", "DND Mode", "-", "Quit" }, items.Skip(1));
            Assert.StartsWith("Next Check in: ", items[0]);
            Assert.True(ProgramFixture.Run(() => MSPA.ni.NotifyIcon.Visible));
        }

        [Fact]
        public void DisposingTheTrayIconHidesItAndReleasesItsHolder()
        {
            ProgramFixture.Run(() =>
            {
                SuperNotifyIcon icon = MSPASuperIcon.appIcon();
                NotifyIcon inner = icon.NotifyIcon;

                // Disposing the inner icon must clear the wrapper's reference to it and hide it.
                inner.Dispose();

                Assert.Null(icon.NotifyIcon);
                Assert.False(inner.Visible);
            });
        }

        [Fact]
        public void CountdownLabelShowsTheTimeLeft()
        {
            // The countdown is shown as one-digit hours, minutes and seconds, for example Next
            // Check in: 0:04:59.
            ProgramFixture.WaitFor(() => Regex.IsMatch(MSPA.ni.NotifyIcon.ContextMenu.MenuItems[0].Text, @"^Next Check in: \d:\d\d:\d\d$"));
        }
    }
}
