// Replaces the library MouseKeyboardActivityMonitor, which no registry serves: raises MouseMove
// for every move of the mouse anywhere on the desktop.
namespace MouseKeyboardActivityMonitor
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using MouseKeyboardActivityMonitor.WinApi;

    public class MouseHookListener : HookListener
    {
        private const int WH_MOUSE_LL = 14;
        private const int WM_MOUSEMOVE = 0x0200;

        public event MouseEventHandler MouseMove;

        public MouseHookListener(GlobalHooker hooker) : base(hooker, WH_MOUSE_LL)
        {
        }

        protected override void Process(int message, IntPtr data)
        {
            MouseEventHandler handler = this.MouseMove;
            if (message == WM_MOUSEMOVE && handler != null)
            {
                // MSLLHOOKSTRUCT starts with the cursor's position in screen coordinates.
                handler(this, new MouseEventArgs(MouseButtons.None, 0, Marshal.ReadInt32(data), Marshal.ReadInt32(data, 4), 0));
            }
        }
    }
}
