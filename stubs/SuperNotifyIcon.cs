// Stand-in for Zhwang.SuperNotifyIcon, which no package registry serves. It wraps a real
// System.Windows.Forms.NotifyIcon and holds only the members the notifier calls.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zhwang.SuperNotifyIcon
{
    public class SuperNotifyIcon : IDisposable
    {
        public SuperNotifyIcon()
        {
            NotifyIcon = new NotifyIcon();
        }

        public NotifyIcon NotifyIcon { get; set; }

        public Icon Icon
        {
            get { return NotifyIcon.Icon; }
            set { NotifyIcon.Icon = value; }
        }

        /// <summary>
        /// When set, Dispose also releases the icon image.
        /// </summary>
        public bool AutoIconCleanup { get; set; }

        /// <summary>
        /// The icon's place on screen. This stand-in cannot find the icon itself, so it gives the
        /// bottom-right corner of the primary screen's working area, where the notification area
        /// sits, or null when only an accurate place will do.
        /// </summary>
        public Point? GetLocation(bool accurateOnly)
        {
            if (accurateOnly)
            {
                return null;
            }
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            return new Point(area.Right, area.Bottom);
        }

        public void Dispose()
        {
            if (NotifyIcon == null)
            {
                return;
            }
            if (AutoIconCleanup && NotifyIcon.Icon != null)
            {
                NotifyIcon.Icon.Dispose();
            }
            NotifyIcon.Dispose();
        }
    }
}
