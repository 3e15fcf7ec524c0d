// Replaces the library MouseKeyboardActivityMonitor, which no registry serves: the global kind of
// hook, installed for every thread of the desktop through user32.
namespace MouseKeyboardActivityMonitor.WinApi
{
    using System;
    using System.Runtime.InteropServices;

    internal delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

    public class GlobalHooker
    {
        [DllImport("user32", SetLastError = true)]
        static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, int dwThreadId);

        [DllImport("user32", SetLastError = true)]
        static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32")]
        static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        static extern IntPtr GetModuleHandle(string lpModuleName);

        /// <summary>
        /// Installs a low-level hook (thread 0: all threads) and returns its handle.
        /// </summary>
        internal IntPtr Subscribe(int hookId, HookProc proc)
        {
            return SetWindowsHookEx(hookId, proc, GetModuleHandle(null), 0);
        }

        internal void Unsubscribe(IntPtr handle)
        {
            UnhookWindowsHookEx(handle);
        }

        internal IntPtr CallNext(IntPtr handle, int nCode, IntPtr wParam, IntPtr lParam)
        {
            return CallNextHookEx(handle, nCode, wParam, lParam);
        }
    }
}
