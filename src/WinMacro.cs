/*
 * A borderless, top-most pop-up form that shows an image with a caption and can play a sound. The
 * constructor creates the sound, a TransparentControl that fills the form, the transparency key,
 * the size and the position, and then wires the events. On load a 10 ms timer raises opacity from
 * 0, and Shown plays the sound. A click closes the form; FormClosing cancels the first close and
 * fades out instead, and the second close reaches FormClosed, which stops the sound and disposes
 * everything.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FMODNet;
using MSPANotify.Properties;
using Timer = System.Windows.Forms.Timer;

namespace MSPANotify {
    // Created a macro class to encapsulate 
    // the runtime created component

    //encapsulates the displaying window for the notification
    public class WinMacro : Form {
        /// <summary>
        /// WS_EX_COMPOSITED makes Windows paint the form and its children double-buffered in one
        /// pass, which avoids flicker while the opacity changes.
        /// </summary>
        protected override CreateParams CreateParams {
            get {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= 0x02000000;// Turn on WS_EX_COMPOSITED
                return cp;
            }
        }
        private Sound sound;
        private bool isClosing;
        /// <summary>
        /// This stays true unless SoundString is exactly empty, and the Stop calls in the click and
        /// close handlers check it first.
        /// </summary>
        private bool hasSound = true;

        // Constructors
        public WinMacro(Macro macro, Point? pt=null, String caption="") {

            if(macro.SoundString == "") {
                hasSound = false; // we don't have a sound url, so don't expex it
            }//if
            {
                MSPA.log.Debug("Initalizing Macro");
                //set some form notifications
                this.DoubleBuffered = true;
                SetStyle(ControlStyles.SupportsTransparentBackColor, true);
                UpdateStyles();
                Text = "MacroForm";
                
                TopMost = true;
                FormBorderStyle = FormBorderStyle.None;
                ShowInTaskbar = false;
                AllowTransparency = true;

                Shown += WinMacro_Shown;
                MSPA.log.Debug("Creating Sound Device");
                
                if (hasSound) {
                    //create a sound device
                    var df = new SoundDevice();
                    df.Initialize(new SoundDeviceConfiguration
                        {
                            MaximumAllowedSounds = 1,
                            DebugMode = true,
                            StreamBufferSize = 65536
                        });

                    //obtain the controller for our sound object
                    if (macro.SoundString != "") {
                        sound = df.CreateSound(macro.SoundString);
                    }
                }
                MSPA.log.Debug("Creating Transparent Control");
                //new baby for labeling!
                var box = new TransparentControl(caption) {
                    Parent = this, //parent is the form in this context
                    Dock = DockStyle.Fill
                };
                box.BackColor = Color.Transparent;

                //n00b bitMAP!
                //check to see if the original image was an resource
                if (macro.ResourceImage != null) {
                    box.Image = macro.ResourceImage;
                } else {
                    // The file is used only when no resource image was given, and a missing file
                    // throws out of the constructor.
                    box.Image = Image.FromFile(macro.ImgString);
                }//if-else

                        // Because the control fills the form, these handlers receive clicks
                        // anywhere on the pop-up.
                        box.MouseClick += MacroBox_MouseClick;
                        box.MouseDoubleClick += MacroBox_MouseDoubleClick;

                        Controls.Add(box);
                        //Get the size and set the macro's stuff
                        MaximumSize = box.Image.Size;
                                    MinimumSize = box.Image.Size;

                        SetBounds(0, 0, Width, Height);

                            Bitmap bitmap = new Bitmap(box.Image);

                            MSPA.log.Debug("Confirming transparancies");

                            // The top-left pixel decides the key in both pixel-format branches. If
                            // it isn't fully transparent (alpha not 0), its colour becomes the key
                            // and every pixel of that colour shows through, so an opaque white
                            // corner makes all white areas see-through. Otherwise BackColor is
                            // used.
                            Color x = bitmap.GetPixel(0, 0);
                            if(box.Image.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb) {
                                if (x.A != Color.Transparent.A) {
                                    TransparencyKey = bitmap.GetPixel(0, 0);
                                } else {
                                    TransparencyKey = BackColor;
                            }//if-else
                        } else {
                            if(x.A != Color.Transparent.A) { 
                                TransparencyKey = bitmap.GetPixel(0, 0);
                      } else {
                                TransparencyKey = BackColor;
                            }//else-if
                        }//else
                        // This copy only served to read the corner pixel, so it is released right
                        // away.
                        bitmap.Dispose();

                        Size = box.Image.Size;
                        StartPosition = FormStartPosition.Manual;

                        // pt based check
                        if (pt != null) {
                            // The offset puts the pop-up's bottom edge at pt and its left edge a
                            // quarter of its width to the left: pt (1000, 700) with a 200x100
                            // image gives Location (950, 600).
                            Size ourSize = new Size(box.Image.Width / 4, box.Image.Height);
                            Location = Point.Subtract((Point)pt, ourSize);
                        } else {
                            // default
                            Location = new Point(Screen.PrimaryScreen.Bounds.Width - Width,
                                                    Screen.PrimaryScreen.Bounds.Height - Height);
                        }
                      
                        // Each 10 ms tick of FadeIn adds 0.05, so fading in from 0 takes about 20
                        // ticks; the timer is started in WinMacro_Load, not here.
                        var t1 = new Timer();
                        Opacity = 0.0;
                        t1.Interval = 10;
                        t1.Tick += FadeIn;

                        // The lambda captures t1 and passes it by ref, so the load handler starts
                        // this same timer.
                        Load += (sender1, e1) => WinMacro_Load(sender1, e1, ref t1);
                        // The form is disposed once it closes, so the fade-in stops then.
                        FormClosed += (sender1, e1) => t1.Stop();
            }

            FormClosing += WinMacro_FormClosing;
            FormClosed += WinMacro_FormClosed;

            GC.Collect();
        }// WinMacro constructor

        private void InitializeComponent() {
            SuspendLayout();
            // 
            // WinMacro
            // 
            ClientSize = new Size(0, 0);
            Name = "WinMacro";
            ShowIcon = false;
            ShowInTaskbar = false;
            WindowState = FormWindowState.Minimized;
            ResumeLayout(false);
        }

        /// <summary>
        /// If this throws, the error is only logged, the timer may never start, and the form then
        /// stays at opacity 0.
        /// </summary>
        private void WinMacro_Load(object sender, EventArgs e, ref Timer t1) {
            try {
                WindowState = FormWindowState.Normal;
                t1.Start();
            } catch(Exception e1) {
                MSPA.log.Debug(e1);
            }
        }

        private void FadeIn(object sender, EventArgs e) {
            var t = (Timer)sender;

            Visible = true;
            TopMost = true;
            TopLevel = true;

            // The check comes before the increment, so the timer stops on the first tick after
            // opacity reaches 1.
            if(Opacity >= 1) {
                t.Stop();
                return;
            }//if
            Opacity += .05;
        }

        /// <summary>
        /// The first close request is cancelled and replaced by a fade-out. Because isClosing is
        /// already set, the Close that FadeOut calls at opacity 0 goes through instead of starting
        /// another fade.
        /// </summary>
        private void WinMacro_FormClosing(object sender, FormClosingEventArgs e) {
            if(!isClosing) {
                isClosing = true;
                e.Cancel = true;

                var t1 = new Timer();
                t1.Interval = 10;
                t1.Enabled = true;
                t1.Tick += (sender1, e1) => FadeOut(sender1, e1, ref t1);
                t1.Start();
            }//if
        }

        /// <summary>
        /// Going from 1 to 0 takes about 20 ticks; the timer is stopped before Close, so no later
        /// tick calls Close again.
        /// </summary>
        private void FadeOut(object sender, EventArgs e, ref Timer t1) {
            if(Opacity <= 0) {
                t1.Stop();
                Close();
                return;
            }
            Opacity -= .05;
        }

        /// <summary>
        /// Stops the sound and disposes the children and the form however the pop-up was closed.
        /// </summary>
        private void WinMacro_FormClosed(object sender, FormClosedEventArgs e) {
            foreach(Control child in Controls) {
                child.Dispose();
            }
            // With an empty sound string no sound object was created, so Stop is skipped.
            if (hasSound) {
                sound.Stop();
            }
            Dispose();
            GC.Collect();
        }//WinMacro_FormClosed

        /// <summary>
        /// sound is null when no sound string was given, and that case lands in the
        /// NullReferenceException handler, where it is only logged.
        /// </summary>
        private void WinMacro_Shown(object sender, EventArgs e) {
            try {
                MSPA.log.Debug("Now playing audio");
                sound.Play();
            } catch(NullReferenceException) {
                MSPA.log.Error("Sound not found. A 'No Update Yet' check?");
            } catch(Exception ex) {
                MSPA.log.Error("Sound could not be played: " + ex);
            }
        }//WinMacro_Shown

        private void MacroBox_MouseDoubleClick(object sender, MouseEventArgs e) {
        }//MacroBox_MouseDoubleClick

        /// <summary>
        /// Any button stops the sound and starts the fade-out close. Only the left button also
        /// opens the page, in the browser named by customBrowser, or through the shell when that
        /// setting is "default".
        /// </summary>
        private void MacroBox_MouseClick(object sender, MouseEventArgs e) {
            MSPA.log.Debug("Macro clicked with the " + e.Button.ToString() + " Mouse Button");
            if(e.Button == MouseButtons.Left) {
                WebComponents.NavigateWebURL("http://www.mspaintadventures.com/?game=load",Settings.Default.customBrowser);
            }// self

            if (hasSound) {
                sound.Stop();
            }
            Close();
        }//MacroBox_MouseClick
    }//WinMacro
}//MSPANotify
