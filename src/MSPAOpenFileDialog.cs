/*
 * Wraps an OpenFileDialog so that it can be shown from any thread, owned by whichever window is in
 * the foreground. Callers set Filter and InitialDirectory, call GetFileName, and then read
 * FileName.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace MSPANotify
{
    class MSPAOpenFileDialog
    {
        OpenFileDialog _oFileDialog = new OpenFileDialog();

        public string FileName
        {
            get { return _oFileDialog.FileName; }
            set { _oFileDialog.FileName = value; }
        }

        public string Filter
        {
            get { return _oFileDialog.Filter; }
            set { _oFileDialog.Filter = value; }
        }

        public string InitialDirectory
        {
            get { return _oFileDialog.InitialDirectory; }
            set { _oFileDialog.InitialDirectory = value; }
        }

        public OpenFileDialog GetFileNameClass()
        {
            // Replaces the dialog, so any Filter, InitialDirectory or FileName set earlier is
            // lost.
            _oFileDialog = new OpenFileDialog();
            return _oFileDialog;
           
        }
        public void GetFileName()
        {
            // Owning the dialog by the foreground window keeps it above the window the user is
            // working in.
            var window = new WindowWrapper(GetForegroundWindow());

            // On cancel FileName is set to empty, and callers test for that.
            if (_oFileDialog.ShowDialog(window) != DialogResult.OK)
            {
                _oFileDialog.FileName = string.Empty;
            }
            window = null;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        static extern System.IntPtr GetForegroundWindow();

    }
    /// <summary>
    /// Adapts a raw window handle into the IWin32Window that ShowDialog accepts as owner.
    /// </summary>
    public class WindowWrapper : System.Windows.Forms.IWin32Window
    {
        private System.IntPtr _hwnd;

        public virtual System.IntPtr Handle
        {
            get { return _hwnd; }
        }
        public WindowWrapper(System.IntPtr handle)
        {
            _hwnd = handle;
        }
    }
}
