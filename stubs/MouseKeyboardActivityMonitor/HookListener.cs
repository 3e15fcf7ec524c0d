// Replaces the library MouseKeyboardActivityMonitor, which no registry serves: what the keyboard
// and mouse listeners share, turning their hook on and off.
namespace MouseKeyboardActivityMonitor
{
    using System;
    using MouseKeyboardActivityMonitor.WinApi;

    public abstract class HookListener
    {
        private readonly GlobalHooker hooker;
        private readonly int hookId;
        // Kept in a field: Windows calls this delegate for as long as the hook stays installed, so
        // the collector must not free it.
        private readonly HookProc proc;
        private IntPtr handle;

        internal HookListener(GlobalHooker hooker, int hookId)
        {
            this.hooker = hooker;
            this.hookId = hookId;
            this.proc = this.HookCallback;
        }

        public bool Enabled
        {
            get
            {
                return this.handle != IntPtr.Zero;
            }
            set
            {
                if (value && this.handle == IntPtr.Zero)
                {
                    this.handle = this.hooker.Subscribe(this.hookId, this.proc);
                }
                else if (!value && this.handle != IntPtr.Zero)
                {
                    this.hooker.Unsubscribe(this.handle);
                    this.handle = IntPtr.Zero;
                }
            }
        }

        private IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0)
            {
                this.Process(wParam.ToInt32(), lParam);
            }
            return this.hooker.CallNext(this.handle, nCode, wParam, lParam);
        }

        /// <summary>
        /// Handles one hook message; data points at the hook's structure for it.
        /// </summary>
        protected abstract void Process(int message, IntPtr data);
    }
}
