/*
 * Drives the tray menu items and the macro pop-ups through the running program. Helpers build
 * throwaway macro folders of images and same-named .WAV files, and raise protected mouse handlers
 * by reflection. Another helper points customBrowser at a shell script that records each address
 * it is asked to open, and each test that uses it resets the setting to default afterwards. Tests
 * that swap MSPA.ML keep the old list and put it back in a finally block, because every test in
 * the collection shares that list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MSPANotify.Properties;
using Xunit;

namespace MSPANotify.Tests
{
    [Collection("Program")]
    public class MenuTests
    {
        /// <summary>A folder holding an image of the given size and a sound file for each name.</summary>
        private static string MacroFolder(Size size, params string[] names)
        {
            // Each name gets a PNG of the given size and a .WAV file holding plain text, which is
            // all the pairing checked below needs.
            string dir = ProgramFixture.NewFolder();
            foreach (string name in names)
            {
                using (var image = new Bitmap(size.Width, size.Height))
                {
                    image.Save(Path.Combine(dir, name + ".png"), ImageFormat.Png);
                }
                File.WriteAllText(Path.Combine(dir, name + ".WAV"), "sound");
            }
            return dir;
        }

        private static void Click(Control control, MouseButtons button)
        {
            // OnMouseClick is protected, so it is called by reflection to raise MouseClick with
            // the given button at (5, 5), without a real mouse.
            typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(control, new object[] { new MouseEventArgs(button, 1, 5, 5, 0) });
        }

        /// <summary>Makes the chosen browser a script that adds each address it is given to the returned file.</summary>
        private static string RecordingBrowser()
        {
            string dir = ProgramFixture.NewFolder();
            string browser = Path.Combine(dir, "browser"), opened = Path.Combine(dir, "opened");
            // The script appends its first argument to the opened file, one line per launch, and
            // chmod makes it runnable.
            File.WriteAllText(browser, "#!/bin/sh\necho \"$1\" >> " + opened + "\n");
            System.Diagnostics.Process.Start("chmod", "+x " + browser).WaitForExit();
            // This changes a shared setting, so callers reset customBrowser to default in a
            // finally block.
            Settings.Default.customBrowser = browser;
            return opened;
        }

        [Fact]
        public void DndModeTogglesAndTurnsTheAlertIntoTheGreenIcon()
        {
            MenuItem dnd = ProgramFixture.Run(() => ProgramFixture.Item("DND Mode"));
            string opened = RecordingBrowser();
            try
            {
                ProgramFixture.Run(() => dnd.PerformClick());
                Assert.True(Settings.Default.dndModeOn);
                Assert.True(dnd.Checked);
                // With DND on and no alert waiting, the icon is red.
                Assert.Equal(Resources.red.GetPixel(8, 8), ProgramFixture.IconPixel());

                // Two alerts before the click: the click opens the comic once and the icon goes red.
                ProgramFixture.Run(() => { MSPACallMacro.Call(); MSPACallMacro.Call(); });
                Assert.Equal(Resources.green.GetPixel(8, 8), ProgramFixture.IconPixel());
                // OnMouseDown is protected, so a left press on the tray icon is raised by
                // reflection.
                ProgramFixture.Run(() => typeof(NotifyIcon).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(MSPA.ni.NotifyIcon, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) }));
                Assert.Equal(Resources.red.GetPixel(8, 8), ProgramFixture.IconPixel());
                ProgramFixture.WaitFor(() => File.Exists(opened));
                // The pause gives a second launch time to write, so a single line shows that both
                // alerts opened the comic only once.
                Thread.Sleep(1000);
                Assert.Single(File.ReadAllLines(opened));

                ProgramFixture.Run(() => dnd.PerformClick());
                Assert.False(Settings.Default.dndModeOn);
                Assert.False(dnd.Checked);
                // With DND off and no alert waiting, the icon is black.
                Assert.Equal(Resources.black.GetPixel(8, 8), ProgramFixture.IconPixel());
            }
            finally
            {
                Settings.Default.customBrowser = "default";
            }
        }

        [Fact]
        public void CustomBrowserClickedWhenSetGoesBackToDefault()
        {
            Settings.Default.customBrowser = "/usr/bin/browser";
            // With a browser already set, the returned item starts checked, and clicking it clears
            // the setting instead of choosing a new one.
            MenuItem browser = ProgramFixture.Run(MSPACustomBrowser.BrowserBrowse);
            Assert.True(browser.Checked);

            ProgramFixture.Run(() => browser.PerformClick());

            Assert.Equal("default", Settings.Default.customBrowser);
            Assert.False(browser.Checked);
        }

        [Fact]
        public void GenerateRandomMacrosPairsImageAndSoundOfOneName()
        {
            // A single name gives one macro whose image and sound share that name.
            Macro macro = GenerateRandomMacros.Generate(new[] { MacroFolder(new Size(4, 4), "x") }).Single();
            List<Macro> macros = GenerateRandomMacros.Generate(new[] { MacroFolder(new Size(4, 4), "a", "b", "c", "d", "e", "f") });
            string twoImages = MacroFolder(new Size(4, 4), "a", "b");
            // Renaming b.png to a.gif leaves two images, both named a, and two sounds, a and b;
            // each sound must still be used exactly once.
            File.Move(Path.Combine(twoImages, "b.png"), Path.Combine(twoImages, "a.gif"));
            List<Macro> oneSoundEach = GenerateRandomMacros.Generate(new[] { twoImages });

            Assert.Equal("x.png", Path.GetFileName(macro.ImgString));
            Assert.Equal("x.WAV", Path.GetFileName(macro.SoundString));
            Assert.Equal(6, macros.Count);
            Assert.All(macros, m => Assert.Equal(Path.GetFileNameWithoutExtension(m.ImgString), Path.GetFileNameWithoutExtension(m.SoundString)));
            Assert.Equal(new[] { "a.WAV", "b.WAV" }, oneSoundEach.Select(m => Path.GetFileName(m.SoundString)).OrderBy(n => n));
            // Two images more than sounds: every sound still gets an image.
            string moreImages = MacroFolder(new Size(4, 4), "a", "b", "c");
            // The copies make five images against three sounds.
            File.Copy(Path.Combine(moreImages, "a.png"), Path.Combine(moreImages, "d.png"));
            File.Copy(Path.Combine(moreImages, "a.png"), Path.Combine(moreImages, "e.png"));
            Assert.Equal(new[] { "a.WAV", "b.WAV", "c.WAV" },
                         GenerateRandomMacros.Generate(new[] { moreImages }).Select(m => Path.GetFileName(m.SoundString)).OrderBy(n => n));
            // A folder with no files gives an empty list.
            Assert.Empty(GenerateRandomMacros.Generate(new[] { MacroFolder(new Size(4, 4)) }));
        }

        [Fact]
        public void FakeCheckShowsTheNextMacroThenTheCustomOne()
        {
            List<Macro> saved = MSPA.ML;
            // Two macros in order. The Fake Check pop-up uses the first and removes it, leaving
            // only the second in the list.
            MSPA.ML = GenerateRandomMacros.Generate(new[] { MacroFolder(new Size(30, 20), "a", "b") });
            Macro second = MSPA.ML[1];
            try
            {
                ProgramFixture.Run(() => ProgramFixture.Item("Fake Check").PerformClick());
                ProgramFixture.WaitFor(() => ProgramFixture.OpenForms("MacroForm").Length == 1);
                Assert.Equal(new[] { second }, MSPA.ML);
                ProgramFixture.CloseMacroForms();

                string custom = MacroFolder(new Size(33, 22), "custom");
                Settings.Default.customImg = Path.Combine(custom, "custom.png");
                Settings.Default.customSnd = Path.Combine(custom, "custom.WAV");
                // With useCustomMacro set, Call shows the custom image instead of one from the
                // list, and the pop-up takes that image's 33 by 22 size.
                Settings.Default.useCustomMacro = true;
                ProgramFixture.Run(MSPACallMacro.Call);
                ProgramFixture.WaitFor(() => ProgramFixture.OpenForms("MacroForm").Length == 1);
                Assert.Equal(new Size(33, 22), ProgramFixture.OpenForms("MacroForm")[0].Size);
                ProgramFixture.CloseMacroForms();
            }
            finally
            {
                Settings.Default.useCustomMacro = false;
                MSPA.ML = saved;
            }
        }

        [Fact]
        public void AlertOverAPopupThatClosesAtOnceShowsTheNewPopup()
        {
            List<Macro> saved = MSPA.ML;
            MSPA.ML = GenerateRandomMacros.Generate(new[] { MacroFolder(new Size(30, 20), "a") });
            try
            {
                // Asked to close once while it fades in, the old pop-up closes at once when the
                // alert closes it.
                ProgramFixture.Run(() =>
                {
                    // The old pop-up is built from the pest_test resource, and Close right after
                    // Show comes while it is still fading in.
                    var old = new WinMacro(new Macro(string.Empty, string.Empty, Resources.pest_test));
                    old.Show();
                    old.Close();
                    MSPACallMacro.Call();
                });
                ProgramFixture.WaitFor(() => ProgramFixture.OpenForms("MacroForm").Length == 1);
                Form popup = ProgramFixture.OpenForms("MacroForm")[0];
                // Only the alert's pop-up is left, and closing it disposes it.
                ProgramFixture.CloseMacroForms();
                Assert.True(popup.IsDisposed);
            }
            finally
            {
                MSPA.ML = saved;
            }
        }

        [Fact]
        public void MacroPopupSitsByThePointAndALeftClickOpensTheComicThenFadesOut()
        {
            string opened = RecordingBrowser();
            try
            {
                WinMacro macro = ProgramFixture.Run(() =>
                {
                    // The pop-up is anchored at the point (500, 400).
                    var form = new WinMacro(new Macro(string.Empty, string.Empty, Resources.pest_test), new Point(500, 400));
                    form.Show();
                    return form;
                });
                Assert.Equal(Resources.pest_test.Size, macro.Size);
                // The form is as large as its image. It sits a quarter of the image's width left
                // of the point and its full height above it, so an image 100 by 80 would sit at
                // (475, 320).
                Assert.Equal(new Point(500 - Resources.pest_test.Width / 4, 400 - Resources.pest_test.Height), macro.Location);
                ProgramFixture.WaitFor(() => macro.Opacity >= 1);

                // A left click on the picture starts a fade-out instead of closing at once, and
                // the comic's address reaches the recording browser.
                ProgramFixture.Run(() => Click(macro.Controls[0], MouseButtons.Left));
                Assert.False(macro.IsDisposed);
                ProgramFixture.WaitFor(() => macro.IsDisposed);
                ProgramFixture.WaitFor(() => File.Exists(opened) && File.ReadAllText(opened).Contains("mspaintadventures"));
            }
            finally
            {
                Settings.Default.customBrowser = "default";
            }
        }

        [Fact]
        public void CustomMacroClickedAgainWhileItsPickerIsOpenIsIgnored()
        {
            // With no custom image or sound saved, clicking the item opens the file picker.
            Settings.Default.customImg = string.Empty;
            Settings.Default.customSnd = string.Empty;
            MenuItem custom = ProgramFixture.Run(() => ProgramFixture.Item("Custom Macro"));

            ProgramFixture.Run(() => custom.PerformClick());
            ProgramFixture.WaitFor(() => ProgramFixture.OpenForms("Open").Length == 1);
            // A second click while the picker is open must not open another picker.
            ProgramFixture.Run(() => custom.PerformClick());

            // Cancelled on its own thread, the picker leaves the macro off.
            Form picker = ProgramFixture.OpenForms("Open")[0];
            // The picker belongs to its own thread, so Close goes through Invoke on that thread.
            picker.Invoke((Action)picker.Close);
            // The background worker finishes once the picker returns.
            ProgramFixture.WaitFor(() => !MSPACustomMacro.bgw.IsBusy);
            Assert.False(custom.Checked);
            Assert.Empty(ProgramFixture.OpenForms("Open"));
        }

        [Fact]
        public void AboutOpensOneBoxAtATime()
        {
            MenuItem about = ProgramFixture.Run(() => ProgramFixture.Item("About the Notifier"));

            // The second click finds a box already open and shows nothing, so exactly one window
            // carries the About title.
            ProgramFixture.Run(() => { about.PerformClick(); about.PerformClick(); });
            Form[] boxes = ProgramFixture.OpenForms("About MSPANotify");
            Assert.Single(boxes);

            ProgramFixture.Run(() => boxes[0].Close());
            // Closing the box cleared aboutBoxIsActive, so this click opens a new box.
            ProgramFixture.Run(() => about.PerformClick());
            Form[] again = ProgramFixture.OpenForms("About MSPANotify");
            Assert.Single(again);
            ProgramFixture.Run(() => again[0].Close());
        }
    }
}
