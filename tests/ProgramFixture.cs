using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace MSPANotify.Tests
{
    /// <summary>
    /// Starts the notifier once for all tests through its own entry point, MSPA.Main, on an STA
    /// thread whose message loop the tests post their UI work to. The fixed URLs are answered by
    /// an HttpListener on loopback that stands as the web proxy.
    /// </summary>
    public class ProgramFixture
    {
        private static Control ui;

        /// <summary>Path to body; a missing path answers 404.</summary>
        public static readonly Dictionary<string, string> Site = new Dictionary<string, string>
        {
            { "/latestpage.txt", "1" },
            { "/notifier", "<h2><strong>Latest version: -0.5.2.7-</strong></h2><p>Download here: -<a href=\"http://x.example/n.zip\">n</a>-</p>" },
        };

        public ProgramFixture()
        {
            // Settings and the macro folder start empty on every run.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", NewFolder());
            Directory.CreateDirectory("Macros");
            StartSite();

            var ready = new ManualResetEvent(false);
            Exception error = null;
            var thread = new Thread(() =>
            {
                // The test host keeps running when a thread dies, so a failed start is handed on.
                try
                {
                    ui = new Control();
                    ui.CreateControl();
                    ready.Set();
                    // Running the exe's entry point also makes it the entry assembly, whose
                    // manifest resources MSPASuperIcon reads.
                    AppDomain.CurrentDomain.ExecuteAssembly(typeof(MSPA).Assembly.Location);
                }
                catch (Exception ex)
                {
                    error = ex;
                    ready.Set();
                }
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            Assert.Null(error);
            // No timed check while the tests run; the tests start checks themselves.
            Run(() => MSPA.ti.Stop());
        }

        private static void StartSite()
        {
            var listener = new HttpListener();
            int port = 18000 + new Random().Next(1000);
            listener.Prefixes.Add("http://+:" + port + "/");
            listener.Start();
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    string body;
                    lock (Site)
                    {
                        Site.TryGetValue(context.Request.Url.AbsolutePath, out body);
                    }
                    context.Response.StatusCode = body == null ? 404 : 200;
                    byte[] bytes = Encoding.UTF8.GetBytes(body ?? "");
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>A new empty folder under the temporary folder.</summary>
        public static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        }

        public static void SetPage(string path, string body)
        {
            lock (Site)
            {
                Site[path] = body;
            }
        }

        /// <summary>The tray menu's item with this text; read it on the UI thread.</summary>
        public static MenuItem Item(string text)
        {
            return MSPA.ni.NotifyIcon.ContextMenu.MenuItems.Cast<MenuItem>().First(mi => mi.Text == text);
        }

        public static Color IconPixel()
        {
            return Run(() => MSPA.ni.Icon.ToBitmap().GetPixel(8, 8));
        }

        public static Form[] OpenForms(string text)
        {
            return Run(() => Application.OpenForms.Cast<Form>().Where(f => f.Text == text).ToArray());
        }

        /// <summary>Closes the pop-ups once they have faded in; a fade-out started earlier never ends.</summary>
        public static void CloseMacroForms()
        {
            WaitFor(() => OpenForms("MacroForm").All(f => f.Opacity >= 1));
            Run(MSPACallMacro.CloseAllForms);
            WaitFor(() => OpenForms("MacroForm").Length == 0);
        }

        /// <summary>Runs the action on the program's UI thread and waits up to a minute for it.</summary>
        public static void Run(Action action)
        {
            Run<object>(() => { action(); return null; });
        }

        public static T Run<T>(Func<T> func)
        {
            if (!ui.InvokeRequired)
            {
                return func();
            }
            IAsyncResult result = ui.BeginInvoke(func);
            Assert.True(result.AsyncWaitHandle.WaitOne(TimeSpan.FromMinutes(1)), "the UI thread is blocked");
            return (T)ui.EndInvoke(result);
        }

        /// <summary>Waits up to ten seconds for the condition, read on the UI thread.</summary>
        public static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!Run(condition))
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(50);
            }
        }
    }

    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture>
    {
    }
}
