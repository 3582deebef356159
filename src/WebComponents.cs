/*
 * Static network helpers: a WinINet connection check, a URL launcher that uses the default or a
 * named browser, and two fetchers for the latest update date (from an RSS feed) and the latest
 * page number (from a text file). Both fetchers use a 60-second timeout, log their result and
 * force a garbage collection. They turn a WebException into a sentinel (DateTime.MinValue or 0),
 * while other failures reach the caller.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Xml;
using MSPANotify.Properties;

namespace MSPANotify
{
    internal class WebComponents
    {
        /// <summary>
        /// Names the bits that InternetGetConnectedState writes into its flags output.
        /// </summary>
        [Flags]
        private enum ConnectionStates
        {
            Modem = 0x1,
            LAN = 0x2,
            Proxy = 0x4,
            RasInstalled = 0x10,
            Offline = 0x20,
            Configured = 0x40
        }

        [DllImport("wininet.dll", SetLastError = true)]
        private static extern bool InternetGetConnectedState(out int lpdwFlags, int dwReserved);

        /// <summary>
        /// Returns the WinINet result directly; a call that throws is logged and yields false, and
        /// the finally block logs the result and the raw flags either way.
        /// </summary>
        public static bool CheckInternet()
        {
            int flag = 0;
            bool retVal = false;
            try
            {
                retVal = InternetGetConnectedState(out flag, 0);

                return retVal;
            }
            catch (Exception ex)
            {
                MSPA.log.Error(ex.Message);

                return retVal;
            }
            finally
            {
                MSPA.log.Debug(String.Format("Connected to the internet: {0}; With flag: {1}", retVal, flag));
            }
        }

        /// <summary>
        /// The literal "default" hands the URL to the shell; any other value is started as an
        /// executable with the URL as its argument, falling back to the shell if that start fails.
        /// A failure of the shell open itself is not caught.
        /// </summary>
        public static void NavigateWebURL(string URL, string browser = "default")
        {
            if(browser == "default") {
                System.Diagnostics.Process.Start(URL);
            } else {
                try {
                    System.Diagnostics.Process.Start(browser, URL);
                } catch(Exception e) {
                    System.Diagnostics.Process.Start(URL);
                    MSPA.log.Error(e);
                }//try-catch
            }
        } // NavigateWebURL

        public static DateTime XmlString()
        {
            MSPA.log.Debug("Now grabbing the latest comic's update date");
            try
            {
                PerformanceTester perfTest;
                string date;
                using (perfTest = new PerformanceTester()) {
                    const string url = @"http://www.mspaintadventures.com/rss/rss.xml";

                    // Fragment conformance relaxes document-level checks such as the single-root
                    // rule, and comments and whitespace are kept out of the loaded tree.
                    var settings = new XmlReaderSettings {
                        IgnoreComments = true,
                        IgnoreWhitespace = true,
                        ConformanceLevel = ConformanceLevel.Fragment,
                        CheckCharacters = true
                    };
                    MSPA.log.Debug("Now getting RSS, Icon might be unusable here");
                    WebRequest webRequest = WebRequest.Create(url);
                    webRequest.Timeout = 1000 * 60; // timeout in ms, 60 seconds

                    using (WebResponse response = webRequest.GetResponse()) {
                        using (var reader = XmlReader.Create(response.GetResponseStream(), settings)) {
                            var doc = new XmlDocument();
                            var nsmgr = new XmlNamespaceManager(doc.NameTable);
                            doc.Load(reader);

                            // The XPath returns the first pubDate in document order, which is the
                            // channel's first item; with none, node is null, and the resulting
                            // NullReferenceException isn't caught by the WebException handler.
                            var node = doc.SelectSingleNode("//channel/item/pubDate");
                            date = node.InnerText;
                        }//using (settings)
                    }//using (response)
                }//using (perfTest)
                MSPA.log.Debug("Getting and parsing the RSS took " + String.Format("{0:s\\:fff}", perfTest.Result) + " seconds");
                GC.Collect();
                MSPA.log.Debug("The latest update date is: " + DateTime.Parse(date));
                // DateTime.Parse uses the current culture, and an unreadable date throws
                // FormatException to the caller.
                return DateTime.Parse(date);
            }
            catch (WebException ex)
            {
                MSPA.log.Error(ex);
                GC.Collect();
                return DateTime.MinValue;
            }
        } // XmlString

        public static int TxtInt()
        {
            MSPA.log.Debug("Now grabbing the latest comic's page number");
            try
            {
                PerformanceTester perfTest;
                string pageNumber;
                using (perfTest = new PerformanceTester()) {
                    WebRequest webRequest = WebRequest.Create("http://upd8.ninja/latestpage.txt");
                    webRequest.Timeout = 1000 * 60; // timeout in ms, 60 seconds

                    using (WebResponse response = webRequest.GetResponse()) {
                        using (TextReader stream = new StreamReader(response.GetResponseStream())) {
                            // Only the first line counts. An empty body makes ReadLine return
                            // null, so Int32.Parse throws ArgumentNullException, and non-numeric
                            // text throws FormatException; neither is caught here.
                            pageNumber = stream.ReadLine();
                        }//using (StreamReader)
                    }//using (WebResponse)
                }//using (PerformanceTester)
                MSPA.log.Debug("Getting and parsing the RSS took " + String.Format("{0:s\\:fff}", perfTest.Result) + " seconds");
                GC.Collect();
                MSPA.log.Debug("The latest page number is: " + pageNumber + " and the last checked page number is " + Settings.Default.lastPage);
                return Int32.Parse(pageNumber);
            }
            catch (WebException ex)
            {
                MSPA.log.Error(ex);
                GC.Collect();
                // A timeout or any other network failure returns 0 instead of a page number.
                return 0;
            }
        } // TxtInt
    } // WebComponents
} // MSPANotify
