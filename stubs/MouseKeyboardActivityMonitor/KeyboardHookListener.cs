// Replaces the library MouseKeyboardActivityMonitor, which no registry serves: raises KeyDown for
// every key pressed anywhere on the desktop.
namespace MouseKeyboardActivityMonitor
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using MouseKeyboardActivityMonitor.WinApi;

    public class KeyboardHookListener : HookListener
    {
        private const int WH_KEYBOARD_LL = 13;
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_SYSKEYDOWN = 0x0104;

        public event KeyEventHandler KeyDown;

        public KeyboardHookListener(GlobalHooker hooker) : base(hooker, WH_KEYBOARD_LL)
        {
        }

        protected override void Process(int message, IntPtr data)
        {
            KeyEventHandler handler = this.KeyDown;
            if ((message == WM_KEYDOWN || message == WM_SYSKEYDOWN) && handler != null)
            {
                // The key's virtual-key code is the first field of KBDLLHOOKSTRUCT.
                handler(this, new KeyEventArgs((Keys)Marshal.ReadInt32(data)));
            }
        }
    }
}
