using System;
using System.ComponentModel;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using MSPANotify.Properties;

namespace MSPANotify
{
    /// <summary>
    /// Pairs a download URL with whether a newer version was found.
    /// </summary>
    class StringBool
    {
        private string _url;
        private bool _updated;

        public StringBool(string url, bool updated)
        {
            _url = url;
            _updated = updated;
        }

        public string URL
        {
            get { return _url; }
        }

        public bool Updated
        {
            get { return _updated; }
        }
    }
    class MSPAGetNewVer
    {
        public static BackgroundWorker bgw = new BackgroundWorker();

        /// <summary>
        /// Update method to download a newer version of the notifier if available. The program will continue to run
        /// without the check
        /// </summary>
        public static void GetIt()
        {
            // The handler is added on each call, so calling this twice runs the check twice per
            // start.
            bgw.DoWork += bgw_DoWork;
            bgw.RunWorkerAsync();
        }

        static void bgw_DoWork(object sender, DoWorkEventArgs e)
        {
            //see the Helper methods for more about these methods.
            var newVer = checkForNewVer();
            // The link comes from the fetched page and is opened only if it is an absolute http or
            // https address.
            if (newVer.Updated && IsWebUrl(newVer.URL))
            {
                if (MessageBox.Show(@"A new version of the MSPA Notifier is available. Would you like to download it?",
                            @"Update Available", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk,

                            MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                {

                    WebComponents.NavigateWebURL(newVer.URL, "default");

                }
            }
            else if (newVer.Updated)
            {
                MSPA.log.Error("Download link is not a web address: " + newVer.URL);
            }
        }

        /// <summary>
        /// Rejects relative paths and schemes such as file or javascript.
        /// </summary>
        private static bool IsWebUrl(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri)
                   && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Helper method to capture text between the start and end strings. The index says which portion of the input,
        /// split at the start string, is searched.
        /// </summary>
        /// <param name="input">String you'll be searching</param>
        /// <param name="str1">String where you'll start capturing</param>
        /// <param name="str2">String where you'll end capturing</param>
        /// <param name="index">Which portion of the split input is searched</param>
        /// <param name="trim">whether you want to trim the text or not</param>
        /// <returns>text between the string</returns>
        public static string GetBetween(string input, string str1, string str2, int index, bool trim)
        {
            // Split treats str1 and str2 as regex patterns, so metacharacters in them change the
            // match. Example: input "a-1.2-b", str1 "a-", str2 "-", index 1 gives "1.2". An index
            // past the last portion throws IndexOutOfRangeException.
            string holder = Regex.Split(input, str1)[index];

            if (trim) { return Regex.Split(holder, str2)[0].Trim(); }
            return Regex.Split(holder, str2)[0];
        }

        /// <summary>
        /// Compares the running version of the notifier against the version published online
        /// </summary>
        /// <returns>
        /// ../n
        /// StringBool struct - bool value
        /// -true if the published version is newer
        /// ../n
        /// -false otherwise
        /// </returns>
        public static StringBool checkForNewVer()
        {
            const string URL = "http://notifier-updates.example/notifier";

            var ver = ProgramVersion(URL);

            MSPA.log.Debug("Checking for new version at: " + URL);

            // Compared part by part, so 0.4.9.10 is older than 0.5.2.7 and 0.5.3 is newer.
            if (System.Reflection.Assembly.GetExecutingAssembly().GetName().Version
                < new Version(ver[0])
                )
            {

                MSPA.log.Debug(ver[0] + " is newer than " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString() + ". Please consider updating");

                return new StringBool(ver[1], true); //true time to update

            }
            MSPA.log.Debug(ver[0] + " is the current and latest version, which you are using.");
            return new StringBool(ver[1], false);

        }

        /// <summary>
        /// Goes online to the Notifier's homepage and reads the latest version #
        /// You can see the format in the following HTML contributions:
        /// <h2><strong>Latest version: -0.5.2.7-</strong></h2>
        /// </summary>
        /// <param name="URL">Prepopulated URL string</param>
        /// <returns>Two string array
        /// 0 first string contains the notifier's recorded version (#.#.#.#)
        /// 1 second string contains download URL (if exists) 
        /// </returns>
        public static string[] ProgramVersion(string URL)
        {
            MSPA.log.Debug("Grabbing " + URL);
            // GetResponse throws on HTTP errors and network failures, so the OK test below rarely
            // fails.
            var resp = (HttpWebResponse)((HttpWebRequest)HttpWebRequest.Create(URL)).GetResponse();
            var verTxt = new[] { string.Empty, string.Empty };

            if (resp.StatusCode == HttpStatusCode.OK)
            {
                using (var performance = new PerformanceTester())
                {
                    // Uses the charset from the response header when one is sent, otherwise
                    // StreamReader's default.
                    System.IO.StreamReader sr =
                        resp.CharacterSet == null
                            ? new System.IO.StreamReader(resp.GetResponseStream())
                            : new System.IO.StreamReader(resp.GetResponseStream(),
                                                         System.Text.Encoding.GetEncoding(resp.CharacterSet));

                    // Reports only the time taken to open the reader; the body is read after this
                    // line.
                    MSPA.log.Debug("Html download took " + performance.Result + @", now reading and parsing");
                    // Closed also when a marker is missing and GetBetween throws.
                    try
                    {
                        string strContent = sr.ReadToEnd();

                        verTxt[0] = GetBetween(strContent, @"Latest version: -", @"-", 1, false);
                        verTxt[1] = GetBetween(strContent, @"<p>Download here: -<a href=""", @""">", 1, false);

                        MSPA.log.Debug(@"Latest version is " + verTxt[0]);
                        MSPA.log.Debug(@"Download at : " + verTxt[1]);
                    }
                    finally
                    {
                        resp.Close();
                        sr.Close();
                    }
                }

                return verTxt;
            }
            return verTxt;

        }
    }

}
