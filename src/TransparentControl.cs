/*
 * Shows an image scaled to fit and centred over whatever lies behind it, with an optional caption
 * on top. It paints no background and uses the transparent window style, so the parent shows
 * through around the image. A timer fires once shortly after construction to fix the layout and
 * start ImageAnimator, whose frame changes then invalidate the parent's area under the control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

public class TransparentControl : Control
{
    private Container components;
    private readonly Timer refresher;
    private Image _image;
    private Image buffer;
    private string _caption;
    private Graphics graphics;
    private int newHeight;
    private int newWidth;
    private int posX;
    private int posY;

    public TransparentControl(string caption="")
    {
        MSPANotify.MSPA.log.Debug("Initializing transparent control");
        SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        UpdateStyles();
        BackColor = Color.Transparent;
        refresher = new Timer();
        refresher.Tick += TimerOnTick;
        refresher.Interval = 50;
        refresher.Enabled = true;
        refresher.Start();
        // An empty caption leaves _caption null, so OnPaint draws no text.
        if (caption != "")
        {
            _caption = caption;
        }

        MouseEnter += Do_Nothing;
        MouseDown += Do_Nothing;
        MouseUp += Do_Nothing;
        MouseHover += Do_Nothing;
        MouseLeave += Do_Nothing;
    }

    private void Do_Nothing(object sender, EventArgs e)
    {
    }

    protected override CreateParams CreateParams
    {
        get
        {
            CreateParams cp = base.CreateParams;
            cp.ExStyle |= 0x20; // Set Window Style To WS_EX_TRANSPARENT
            return cp;
        }
    }

    protected override void OnMove(EventArgs e)
    {
        RecreateHandle();
    }

    public void InvalidateEx()
    {
        if (Parent == null)
        {
            return;
        }

        // Invalidating the parent's region makes it redraw what lies beneath first, since
        // OnPaintBackground draws nothing; false leaves the parent's child controls uninvalidated.
        Parent.Invalidate(Bounds, false);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        if (_image != null)
        {
            graphics = e.Graphics;
            graphics.DrawImage(_image, posX, posY, newWidth, newHeight);

            if (_caption != null)
            {
                var f = new StringFormat();
                f.Alignment = StringAlignment.Center;
                f.LineAlignment = StringAlignment.Center;
                var font = new Font("Courier New", 12, FontStyle.Bold);
                // The text is centred in the control's area less 5 pixels of width and 10 of
                // height.
                graphics.DrawString(_caption, font,
                                    Brushes.Black, new RectangleF(0, 0, Width - 5, Height - 10),
                                    f);
                font.Dispose();
                f.Dispose();
            }
            // Moves the image to its current animation frame, which the next paint draws.
            ImageAnimator.UpdateFrames(_image);

            GC.Collect();
        }
    }

    protected override void OnPaintBackground(PaintEventArgs e)
    {
    }

    /// <summary>
    ///   Redraw
    /// </summary>
    public void Redraw()
    {
        RecreateHandle();
    }

    /// <summary>
    /// Runs only on the first tick, because it stops the timer, so the layout is fixed from the
    /// size at that moment; Image must be set by then, as it is read without a null check. Example:
    /// a 200x100 control and a 400x400 image give ratios 0.5 and 0.25; the smaller, 0.25, yields
    /// 100x100 drawn at (50, 0).
    /// </summary>
    private void TimerOnTick(object source, EventArgs e)
    {
        double ratioX = (double) Width/_image.Width;
        double ratioY = (double) Height/_image.Height;
        double ratio = ratioX < ratioY ? ratioX : ratioY;
        newHeight = Convert.ToInt32(_image.Height*ratio);
        newWidth = Convert.ToInt32(_image.Width*ratio);
        posX = Convert.ToInt32((Width - (_image.Width*ratio))/2);
        posY = Convert.ToInt32((Height - (_image.Height*ratio))/2);

        buffer = new Bitmap(newWidth, newHeight, PixelFormat.Format32bppArgb);
        graphics = Graphics.FromImage(buffer);
        graphics.SmoothingMode = SmoothingMode.AntiAlias;
        graphics.CompositingQuality = CompositingQuality.HighQuality;
        graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
        // Nothing draws on the buffer, and OnPaint takes the paint's own graphics.
        graphics.Dispose();
        buffer.Dispose();

        RecreateHandle();
        refresher.Stop();
        // Each frame change of an animated image calls onFrameChangedHandler until Dispose calls
        // StopAnimate.
        ImageAnimator.Animate(_image, onFrameChangedHandler);
        MSPANotify.MSPA.log.Debug("Drawing frame");
    }

    private void onFrameChangedHandler(object sender, EventArgs e)
    {
        InvalidateEx();
    }

    /// <summary>
    ///   Input Image
    /// </summary>
    public Image Image
    {
        get { return _image; }
        set
        {
            _image = value;
            // The layout fields are not recomputed here; only the timer's single tick sets them.
            RecreateHandle();
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        // The animator would otherwise keep invalidating the disposed control.
        if (disposing && _image != null)
        {
            ImageAnimator.StopAnimate(_image, onFrameChangedHandler);
        }
        base.Dispose(disposing);
    }
}
