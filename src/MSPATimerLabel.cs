using System.Windows.Forms;

namespace MSPANotify
{
    /// <summary>
    /// Generates the countdown to the next check of the page
    /// </summary>
    class MSPATimerLabel
    {
        /// <summary>
        /// Creates the timer until the next page check
        /// </summary>
        /// <returns>string with  countdown</returns>
        public static MenuItem TimerLabel()
        {
            // Placeholder text; the countdown worker replaces it every second.
            return new MenuItem("Next Check in: ");
        }
    }
}
