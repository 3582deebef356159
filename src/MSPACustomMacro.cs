/*
 * Lets the user turn a custom macro on or off from the tray menu. Turning it on runs a background
 * worker that shows an image picker and then a sound picker, each on its own STA thread, and saves
 * the chosen paths in the settings. The item is checked only once both an image path and a sound
 * path are set. Turning it off just clears the setting.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MSPANotify.Properties;
using System.IO;
using System.Threading;

namespace MSPANotify
{
    public class MSPACustomMacro
    {
        /// <summary>
        /// The item starts checked when the saved useCustomMacro setting is true.
        /// </summary>
        public static MenuItem Custom()
        {

            var mi = new MenuItem("Custom Macro") { Tag = "About" };
            mi.Click += new EventHandler(mi_Click);
            mi.Checked = Settings.Default.useCustomMacro;
            return mi;

        }

        /// <summary>
        /// One worker serves every click. Its DoWork handler is attached for each run and detached
        /// at the end of that run, so the handler runs once per run.
        /// </summary>
        public static BackgroundWorker bgw = new BackgroundWorker();

        static void mi_Click(object sender, EventArgs e)
        {
            var mi = (MenuItem)sender;
            // An unchecked item means the user is turning the macro on, which needs the pickers. A
            // checked item is turned off directly below.
            if (!mi.Checked)
            {
                // A click while the pickers of an earlier one are still open is ignored.
                if (bgw.IsBusy)
                {
                    return;
                }
                bgw.DoWork += new DoWorkEventHandler(bgw_DoWork);
                bgw.RunWorkerAsync(sender);
                return;

            }


            Settings.Default.useCustomMacro = false;
            Settings.Default.Save();
            mi.Checked = false;
        }

        static void bgw_DoWork(object sender, DoWorkEventArgs e)
        {
            // The menu item comes through as the worker argument, because the sender of this event
            // is the worker.
            var mi = (MenuItem)e.Argument;

            if (mi.Checked == false)
            {
                var dlgImg = new MSPAOpenFileDialog();
                if (Settings.Default.customImg != string.Empty)
                {
                    dlgImg.InitialDirectory = Path.GetDirectoryName(Settings.Default.customImg);

                }

                dlgImg.Filter = "Image File (*.jpg,*.jpeg,*.gif,*.png,*.bmp,*.tif,*.tiff) | *.jpg;*.jpeg;*.gif;*.png;*.bmp;*.tif;*.tiff";

                var dlgSnd = new MSPAOpenFileDialog();
                if (Settings.Default.customSnd != string.Empty)
                {
                    dlgSnd.InitialDirectory = Path.GetDirectoryName(Settings.Default.customSnd);

                }


                dlgSnd.Filter =
                    "Sound File (*.AIFF,*.ASF,.*ASX,*.DLS,*.FLAC,*.FSB,*.IT,*.M3U,*.MIDI,*.MOD,*.MP2,*.MP3,*.Ogg,*.PLS," +
                    @"*.S3M,*.VAG,*.WAV,*.WAX,*.WMA,*.XM) | *.AIFF;*.ASF;.*ASX;*.DLS;*.FLAC;*.FSB;*.IT;*.M3U;*.MIDI;*.MOD;" +
                    @"*.MP2;*.MP3;*.Ogg;*.PLS;*.S3M;*.VAG;*.WAV;*.WAX;*.WMA;*.XM)";


                // OpenFileDialog needs a single-threaded apartment and worker threads are not STA,
                // so each picker gets its own thread set to STA.
                var t1 = new Thread(dlgImg.GetFileName);
                var t2 = new Thread(dlgSnd.GetFileName);


                t1.SetApartmentState(ApartmentState.STA);
                t2.SetApartmentState(ApartmentState.STA);

                try
                {

                    t1.Start();
                    // Waits until the thread is running, then Join blocks until the user closes
                    // the dialog.
                    do
                    {
                    } while (!t1.IsAlive);
                    Thread.Sleep(1);
                    t1.Join(); //Wait until thread is terminated

                    // A cancelled picker leaves FileName empty, so the stored image is kept.
                    if (dlgImg.FileName != string.Empty)
                    {
                        Settings.Default.customImg = dlgImg.FileName;
                        Settings.Default.Save();
                    }
                }
                catch (Exception ex)
                {
                    MSPA.log.Error(ex.Message);

                }

                // This tests the stored path, so cancelling the image picker still leads on to the
                // sound picker when an earlier image was saved.
                if (Settings.Default.customImg != string.Empty)
                {
                    try
                    {
                        t2.Start();

                        do
                        {
                        } while (!t2.IsAlive);
                        Thread.Sleep(1);
                        t2.Join(); //Wait until thread is terminated



                        if (dlgSnd.FileName != string.Empty)
                        {
                            Settings.Default.customSnd = dlgSnd.FileName;
                            Settings.Default.Save();
                        }
                    }
                    catch (Exception ex)
                    {
                        MSPA.log.Error(ex.Message);

                    }

                    // The macro is switched on only when both paths are present. Cancelling with
                    // no saved sound leaves the item unchecked.
                    if (Settings.Default.customSnd != string.Empty)
                    {
                        mi.Checked = true;
                        Settings.Default.useCustomMacro = true;
                        Settings.Default.Save();
                    }

                }

            }

            bgw.DoWork -= bgw_DoWork;

        }

    }
}
