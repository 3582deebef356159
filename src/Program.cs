using System.Runtime.InteropServices;
namespace MSPANotify {
    [StructLayout(LayoutKind.Sequential)] //For Custom Taskbar: Location of Windows Taskbar
    public struct RECT {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

}
