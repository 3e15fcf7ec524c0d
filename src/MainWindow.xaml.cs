/*
 * Runs from the tray and shows timed eye breaks with an animated panda face. The constructor
 * blocks a second instance with a named mutex, loads nine pipe-separated settings or defaults,
 * hooks global keyboard and mouse input and calls timerStart, whose break timer runs StartPereriv;
 * stepTime adds up short intervals there until a long break is due. Each break shows MainGrid with
 * a per-second countdown, and an optional reminder shows SecondGrid before a long break. After
 * minuteAdd idle minutes or on suspend the timers stop until OnUserInput sees input. Animations
 * are chains of Completed handlers steered by shared exercise flags.
 */
namespace eyeRelax
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using Forms = System.Windows.Forms;
    using MouseKeyboardActivityMonitor;
    using MouseKeyboardActivityMonitor.WinApi;

    public partial class MainWindow : Window
    {
        /// <summary>
        /// Every call in this class passes -1 for both sizes, which asks Windows to trim the
        /// process working set as far as it can. The call is repeated before and after most
        /// animation steps, and its return value is ignored everywhere.
        /// </summary>
        [DllImport( "kernel32", EntryPoint = "SetProcessWorkingSetSize", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool SetProcessWorkingSetSize(IntPtr handle, int minSize, int maxSize);

        /// <summary>
        /// Creates the named mutex and asks for initial ownership. The out flag is true only when
        /// this call created the mutex, so a second process gets false. The mutex is stored in a
        /// field so it stays referenced for the window's lifetime.
        /// </summary>
        private bool InstanceCheck()
        {
            bool AppStrated = false; 
            InstanceCheckMutex = new System.Threading.Mutex(true, "PandaRelax", out AppStrated);
            return AppStrated;
        }

        /// <summary>
        /// Drives the per-second countdown of a running break. StartPereriv stops the previous
        /// instance and creates a new one for each break.
        /// </summary>
        public System.Windows.Threading.DispatcherTimer mainTimer;
        /// <summary>
        /// Fires when the next break is due. timerStart and PerenosUvedomlanie_Click stop the old
        /// instance before creating a new one, so only the newest one ticks.
        /// </summary>
        public System.Windows.Threading.DispatcherTimer mainTimerPereriv;
        /// <summary>
        /// Fires the reminder shortly before a long break. Its Tick handler stops it, so it fires
        /// once per scheduling.
        /// </summary>
        public System.Windows.Threading.DispatcherTimer mainTimerPererivNapominanie;
        System.Windows.Forms.NotifyIcon MyNotifyIcon;
        /// <summary>
        /// True until StartPereriv first takes its left/right branch. While it is true, a random
        /// draw of 1 does not start circles and falls through to left/right, which then clears it.
        /// </summary>
        bool uslStart = true;

        /// <summary>
        /// Settings loaded in the constructor. uslPereriv, uslKorPereriv and uslNapominaniePereriv
        /// switch long breaks, short breaks and the reminder on or off.
        /// </summary>
        public bool uslPereriv;
        /// <summary>
        /// Long-break interval in minutes; stepTime is compared against it.
        /// </summary>
        public double timePereriv; 
        /// <summary>
        /// Long-break length in minutes; StartPereriv multiplies it by 60 into timerCurent, so 5
        /// gives a 300-second countdown.
        /// </summary>
        public double timePererivTime;
        public bool uslKorPereriv;
        /// <summary>
        /// Short-break interval in minutes; it sets the break timer interval and is the step added
        /// to stepTime per tick.
        /// </summary>
        public double timeKorPereriv;
        /// <summary>
        /// Short-break length in seconds; StartPereriv copies it straight into timerCurent, so 20
        /// shows 00:20.
        /// </summary>
        public double timeKorPererivTime;
        public bool uslNapominaniePereriv;
        /// <summary>
        /// Reminder lead time in seconds; it is subtracted from the seconds left before a long
        /// break and is the start value of the SecondGrid countdown.
        /// </summary>
        public double timeNapominaniePereriv;

        /// <summary>
        /// Selects one of two image and transform sets: 1 or 2. Any other value leaves the image
        /// visibility unchanged and skips every eye-offset animation.
        /// </summary>
        public int typePanda;

        private Mutex InstanceCheckMutex;

        private Random rnd = new Random();

        /// <summary>
        /// Gate for the blink and squint exercises. Swing_Completed closes it when a cycle starts,
        /// and BlinkOpened_Completed or SquintOpened_Completed reopens it, so cycles never overlap.
        /// </summary>
        private bool eyelidsOpen = true;

        /// <summary>
        /// Exercise flags. StartPereriv and the button handlers set at most one of them to true and
        /// clear the rest, and each animation chain checks its own flag before it starts the next
        /// step.
        /// </summary>
        private bool isleftrightuslstart;
        /// <summary>
        /// Direction toggle flipped on each up/down or left/right pass; both chains share it.
        /// </summary>
        private bool leftrightusl;
        private bool isupdownuslstart;
        private bool isAroundUslstart;
        private bool isMarguslstart;
        private bool isLongMarguslstart;

        /// <summary>
        /// Startup order matters: the instance check returns early before any hook or timer exists,
        /// and settings are loaded before timerStart reads them.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // A second instance shows the message and closes without creating a tray icon, hooks
            // or timers.
            if (!InstanceCheck())
            {
                System.Windows.MessageBox.Show("Приложение уже запущено! Проверьте значки в области уведомлений(системный трей).");  
                this.Close();
                return;
            }

            SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);

            // SystemEvents.PowerModeChanged is a static event, so this subscription keeps the
            // window referenced for as long as it stays attached.
            Microsoft.Win32.SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;

            MyNotifyIcon = new Forms.NotifyIcon();
            // The icon is read from the application resource stream, so icon.ico must be built
            // into the assembly as a resource.
            MyNotifyIcon.Icon = new System.Drawing.Icon(System.Windows.Application.GetResourceStream(new Uri("/icon.ico", UriKind.Relative)).Stream);

            MyNotifyIcon.Text = "PandaRelax";
            // A double-click on the tray icon opens settings the same way as the menu item. A
            // single click also reaches MyNotifyIcon_MouseClick.
            MyNotifyIcon.DoubleClick += new System.EventHandler(this.MenuSettings_Click);
            MyNotifyIcon.MouseClick += new Forms.MouseEventHandler(this.MyNotifyIcon_MouseClick);

            Forms.ContextMenu cm_MyContextMenu = new Forms.ContextMenu();
            cm_MyContextMenu.MenuItems.Add("Сделать перерыв сейчас", new EventHandler(this.PererivNow));
            cm_MyContextMenu.MenuItems.Add("Настройки", new EventHandler(this.MenuSettings_Click));
            cm_MyContextMenu.MenuItems.Add("Выход", new EventHandler(this.MenuExit_Click));
            MyNotifyIcon.ContextMenu = cm_MyContextMenu;

            // Both grids start collapsed, so the window shows content only during a break or a
            // reminder.
            MainGrid.Visibility = System.Windows.Visibility.Collapsed;
            SecondGrid.Visibility = System.Windows.Visibility.Collapsed;

            this.ShowInTaskbar = false;

            MyNotifyIcon.Visible = true;

            // The settings file sits in a PandaRelax folder under the user's Personal (Documents)
            // folder.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\PandaRelax\bik.big";
            string fileText = "";
            string[] settings = new[] { "" };
            // The file is read as code page 1251. Every line overwrites settings, so only the last
            // line counts. A missing or empty file leaves the single-empty-string array, which has
            // fewer than nine fields.
            if (File.Exists(path))
            {
                StreamReader reader = new StreamReader(path, System.Text.Encoding.GetEncoding(1251));
                while ((fileText = reader.ReadLine()) != null)
                {
                    settings = fileText.Split('|');
                }
                reader.Close();
            }
            bool firstRun = false;
            // Nine or more fields load the stored values, and any extra fields are ignored. A
            // field that is not an integer makes Convert.ToInt32 throw. Flags are false only for
            // the exact text "0".
            if (settings.Length >= 9)
            {
                this.uslPereriv = settings[0] != "0";
                this.timePereriv = Convert.ToInt32(settings[1]);
                this.timePererivTime = Convert.ToInt32(settings[2]);
                this.uslKorPereriv = settings[3] != "0";
                this.timeKorPereriv = Convert.ToInt32(settings[4]);
                this.timeKorPererivTime = Convert.ToInt32(settings[5]);
                this.uslNapominaniePereriv = settings[6] != "0";
                this.timeNapominaniePereriv = Convert.ToInt32(settings[7]);
                this.typePanda = Convert.ToInt32(settings[8]);
            }
            else
            {
                // Defaults: a long break of 5 minutes every 60, a short break of 20 seconds every
                // 20 minutes, and a reminder 20 seconds ahead. The panda type is 1.
                firstRun = true;
                this.uslPereriv = true;
                this.timePereriv = 60;
                this.timePererivTime = 5;
                this.uslKorPereriv = true;
                this.timeKorPereriv = 20;
                this.timeKorPererivTime = 20;
                this.uslNapominaniePereriv = true;
                this.timeNapominaniePereriv = 20;
                this.typePanda = 1;
            }

            // new DateTime() is DateTime.MinValue. The first idle check will find it more than
            // minuteAdd minutes old and pause the timers unless some input has arrived before it.
            dateMouseLastClick = new DateTime();

            // Global hooks. Only key-down and mouse-move events count as input, and both go to
            // OnUserInput.
            this.m_KeyboardHookManager = new KeyboardHookListener(new GlobalHooker());
            this.m_KeyboardHookManager.Enabled = true;
            this.m_KeyboardHookManager.KeyDown += M_KeyboardHookManager_KeyDown;

            this.m_MouseHookManager = new MouseHookListener(new GlobalHooker());
            this.m_MouseHookManager.Enabled = true;
            this.m_MouseHookManager.MouseMove += M_MouseHookManager_MouseMove;
            
            this.stepTime = 0;

            // A local timer that checks for idleness once a minute. The WPF dispatcher keeps a
            // running DispatcherTimer referenced, so it keeps ticking after the constructor
            // returns.
            System.Windows.Threading.DispatcherTimer idleTimer = new System.Windows.Threading.DispatcherTimer();
            idleTimer.Interval = new TimeSpan(0, 1, 0);

            idleTimer.Tick += IdleTimer_Tick;
            idleTimer.Start();

            // stepTime was just set to 0, so the first long break is counted from startup.
            timerStart();

            // On first run the settings window opens one second after startup and its Save is
            // called, while the defaults are already in effect.
            if (firstRun)
            {
                this.firstRunTimer = new System.Windows.Threading.DispatcherTimer();
                firstRunTimer.Interval = new TimeSpan(0, 0, 1);
                this.firstRunTimer.Tick += FirstRunTimer_Tick;
                firstRunTimer.Start();
            }

            // Balloon shown for 10000 ms.
            MyNotifyIcon.ShowBalloonTip(10000, "Внимание!", "Я запустился.", Forms.ToolTipIcon.Info);
            SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);
        }

        System.Windows.Threading.DispatcherTimer firstRunTimer;

        /// <summary>
        /// Hook listeners stay in readonly fields for the window's lifetime, since their Enabled
        /// state keeps the global hooks installed.
        /// </summary>
        readonly MouseKeyboardActivityMonitor.KeyboardHookListener m_KeyboardHookManager;
        readonly MouseKeyboardActivityMonitor.MouseHookListener m_MouseHookManager;

        /// <summary>
        /// Despite its name, this holds the time of the last key-down or mouse move. Every idle
        /// test compares it with minuteAdd minutes.
        /// </summary>
        DateTime dateMouseLastClick;

        /// <summary>
        /// Pauses only when not already paused and the last input is at least minuteAdd minutes
        /// old; with the default 10, input at 09:00 and no more means the tick at or after 09:10
        /// pauses. Only the break and reminder timers stop, so a break already counting down in
        /// mainTimer finishes.
        /// </summary>
        private void IdleTimer_Tick(object sender, System.EventArgs e)
        {
            if (!this.timerStopPeriod)
            {
                if (DateTime.Now >= this.dateMouseLastClick.AddMinutes(minuteAdd))
                {
                    this.timerStopPeriod = true;
                    if (this.mainTimerPereriv != null)
                    {
                        this.mainTimerPereriv.Stop();
                    }
                    if (this.mainTimerPererivNapominanie != null)
                    {
                        this.mainTimerPererivNapominanie.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Idle threshold in minutes, used by the idle timer and by the break, reminder and
        /// break-now handlers.
        /// </summary>
        int minuteAdd = 10;

        /// <summary>
        /// True while paused for idleness or suspend. OnUserInput uses it to recognise the first
        /// input after a pause.
        /// </summary>
        public bool timerStopPeriod;
        /// <summary>
        /// Minutes of work counted toward the next long break, in steps of timeKorPereriv. Several
        /// paths reset it to 0, and a 0 here is also how MainTimer_Tick and Button_Click recognise
        /// that a long break has just run.
        /// </summary>
        public int stepTime;

        /// <summary>
        /// The one settings window kept open. MenuSettings_Click closes the previous one before
        /// creating another.
        /// </summary>
        private Window1 win;

        /// <summary>
        /// Stops its own timer first so it runs once. It opens settings and calls Save on the new
        /// window.
        /// </summary>
        private void FirstRunTimer_Tick(object sender, System.EventArgs e)
        {
            if (this.firstRunTimer != null)
            {
                this.firstRunTimer.Stop();
            }
            MenuSettings_Click(null, null);
            if (this.win != null)
            {
                this.win.Save();
            }
        }

        private System.Windows.Threading.DispatcherTimer reminderTimer;
        /// <summary>
        /// Seconds left in the current break. MainTimer_Tick counts it down and hides the break
        /// once it drops below 0.
        /// </summary>
        private int timerCurent;

        private void M_MouseHookManager_MouseMove(object sender, Forms.MouseEventArgs e)
        {
            this.OnUserInput();
        }

        private void M_KeyboardHookManager_KeyDown(object sender, Forms.KeyEventArgs e)
        {
            this.OnUserInput();
        }

        /// <summary>
        /// While not paused, input only refreshes the timestamp. The first input after a pause also
        /// clears the pause, resets stepTime to 0 and rearms the timers, so the long break is
        /// counted again from that moment.
        /// </summary>
        private void OnUserInput()
        {
            if (!this.timerStopPeriod)
            {
                this.dateMouseLastClick = DateTime.Now;
                return;
            }
            this.dateMouseLastClick = DateTime.Now;
            this.timerStopPeriod = false;
            this.stepTime = 0;

            this.timerStart();
        }

        /// <summary>
        /// Sleep is treated like idleness. On resume OnUserInput runs as if input had arrived,
        /// restarting full intervals.
        /// </summary>
        private void SystemEvents_PowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            if (e.Mode == Microsoft.Win32.PowerModes.Suspend)
            {
                this.timerStopPeriod = true;
                if (this.mainTimerPereriv != null)
                {
                    this.mainTimerPereriv.Stop();
                }
                if (this.mainTimerPererivNapominanie != null)
                {
                    this.mainTimerPererivNapominanie.Stop();
                }
            }
            else if (e.Mode == Microsoft.Win32.PowerModes.Resume)
            {
                this.OnUserInput();
            }
        }

        /// <summary>
        /// timerStart sets this to now, a long break sets it to the break's end, and the postpone
        /// handler sets it into the past by the break interval minus the delay.
        /// </summary>
        public DateTime datePererivLast;

        /// <summary>
        /// Stops both break timers and replaces them. The break timer is recreated only if at least
        /// one break kind is on, and the reminder only when long breaks and reminders are both on.
        /// </summary>
        public void timerStart()
        {
            if (this.mainTimerPereriv != null)
            {
                this.mainTimerPereriv.Stop();
            }
            if (this.mainTimerPererivNapominanie != null)
            {
                this.mainTimerPererivNapominanie.Stop();
            }
            if (this.uslPereriv || this.uslKorPereriv)
            {
                this.datePererivLast = DateTime.Now;
                // With short breaks on, this timer always runs at the short interval. Long breaks
                // are reached by counting: each tick adds timeKorPereriv to stepTime in
                // StartPereriv until it reaches timePereriv. Only with short breaks off does
                // it run at the long interval. Fractional minutes are truncated.
                double interval = this.timeKorPereriv;
                if (this.uslPereriv && !this.uslKorPereriv)
                {
                    interval = this.timePereriv;
                }
                this.mainTimerPereriv = new System.Windows.Threading.DispatcherTimer();
                // TimeSpan(0, m, 0) is m minutes. This timer repeats every interval until it is
                // stopped or replaced.
                this.mainTimerPereriv.Interval = new TimeSpan(0, (int)interval, 0);
                this.mainTimerPereriv.Tick += this.MainTimerPereriv_Tick;
                this.mainTimerPereriv.Start();
            }
            // The reminder is aimed at the long break: the remaining minutes are timePereriv less
            // stepTime, unless stepTime is 0 or already at the long interval. Example with 60 and
            // a 20-second lead: stepTime 0 gives 3600 - 20 = 3580 s, and stepTime 40 gives 20 * 60
            // - 20 = 1180 s.
            if (this.uslPereriv && this.uslNapominaniePereriv)
            {
                double remaining = this.timePereriv;
                if (this.stepTime < (int)this.timePereriv && this.stepTime != 0)
                {
                    remaining = this.timePereriv - this.stepTime;
                }
                this.mainTimerPererivNapominanie = new System.Windows.Threading.DispatcherTimer();
                this.mainTimerPererivNapominanie.Interval = new TimeSpan(0, 0, (int)(remaining * 60 - this.timeNapominaniePereriv));
                this.mainTimerPererivNapominanie.Tick += this.MainTimerPererivNapominanie_Tick;
                this.mainTimerPererivNapominanie.Start();
            }
         }

       /// <summary>
       /// At the reminder time, if the user has been idle past minuteAdd, it pauses like the idle
       /// timer instead. Otherwise it stops itself, shows SecondGrid with the lead seconds and
       /// starts a one-second countdown. The break itself still comes from mainTimerPereriv.
       /// </summary>
       private void MainTimerPererivNapominanie_Tick(object obj, EventArgs ea)
        {
            if (DateTime.Now > this.dateMouseLastClick.AddMinutes(this.minuteAdd))
            {
                this.timerStopPeriod = true;
                if (this.mainTimerPereriv != null)
                {
                    this.mainTimerPereriv.Stop();
                }
                if (this.mainTimerPererivNapominanie != null)
                {
                    this.mainTimerPererivNapominanie.Stop();
                }
            }
            else
            {
                if (this.mainTimerPererivNapominanie != null)
                {
                    this.mainTimerPererivNapominanie.Stop();
                }
                this.SecondGrid.Visibility = System.Windows.Visibility.Visible;
                this.MainGrid.Visibility = System.Windows.Visibility.Collapsed;
                this.TextSec.Text = this.timeNapominaniePereriv.ToString();
                // Stopping any earlier countdown first keeps only one reminderTimer decrementing
                // TextSec.
                if (this.reminderTimer != null)
                {
                    this.reminderTimer.Stop();
                }
                this.reminderTimer = new System.Windows.Threading.DispatcherTimer();
                this.reminderTimer.Interval = new TimeSpan(0, 0, 1);
                this.reminderTimer.Tick += ReminderTimer_Tick;
                this.reminderTimer.Start();
            }
        }

        /// <summary>
        /// The countdown state lives in TextSec's text, which is parsed, decremented and written
        /// back. Starting from 20, the display runs 19 down to 0, and the 21st tick reaches -1,
        /// stops the timer and hides SecondGrid. -1 is written to the hidden text.
        /// </summary>
        private void ReminderTimer_Tick(object sender, System.EventArgs e)
        {
            double seconds = Convert.ToDouble(this.TextSec.Text);
            seconds--;
            if (seconds < 0)
            {
                if (this.reminderTimer != null)
                {
                    this.reminderTimer.Stop();
                }
            }
            if (seconds < 0)
            {
                this.SecondGrid.Visibility = System.Windows.Visibility.Collapsed;
            }
            this.TextSec.Text = seconds.ToString();
        }

        /// <summary>
        /// Owner is set to this window, so the settings window stays above it and closes with it.
        /// Update runs before Show.
        /// </summary>
        private void MenuSettings_Click(object obj, EventArgs ea)
        {
            if (this.win != null)
            {
                this.win.Close();
            }
            this.win = new Window1();
            this.win.Owner = this;
            this.win.Update();
            this.win.Show();
        }

        /// <summary>
        /// The menu's break-now command. If the user has been idle past minuteAdd, it pauses
        /// instead of starting a break. With only long breaks on, it forces a long break.
        /// </summary>
        private void PererivNow(object obj, EventArgs ea)
        {
            if (DateTime.Now > this.dateMouseLastClick.AddMinutes(this.minuteAdd))
            {
                this.timerStopPeriod = true;
                if (this.mainTimerPereriv != null)
                {
                    this.mainTimerPereriv.Stop();
                }
                if (this.mainTimerPererivNapominanie != null)
                {
                    this.mainTimerPererivNapominanie.Stop();
                }
                return;
            }
            if (this.uslPereriv && !this.uslKorPereriv)
            {
                this.StartPereriv(true);
                return;
            }
            // stepTime is raised by one short interval only while timerStart runs, so the reminder
            // is scheduled as if this break were already counted. The raise is taken back before
            // StartPereriv adds the interval again. Example: long 60, short 20, stepTime 20:
            // timerStart sees 40, the reminder fires after 1180 s, and stepTime ends at 40.
            this.stepTime += (int)this.timeKorPereriv;
            // This also rearms the break timer, so the next regular short break is a full interval
            // after this manual one.
            this.timerStart();
            this.stepTime -= (int)this.timeKorPereriv;
            this.StartPereriv();
        }

        /// <summary>
        /// Regular break tick. It runs the idle pause like the reminder tick, forces a long break
        /// when only long breaks are on, and otherwise adds one short interval through
        /// StartPereriv.
        /// </summary>
        private void MainTimerPereriv_Tick(object obj, EventArgs ea)
        {
            if (DateTime.Now > this.dateMouseLastClick.AddMinutes(this.minuteAdd))
            {
                this.timerStopPeriod = true;
                if (this.mainTimerPereriv != null)
                {
                    this.mainTimerPereriv.Stop();
                }
                if (this.mainTimerPererivNapominanie != null)
                {
                    this.mainTimerPererivNapominanie.Stop();
                }
                return;
            }
            if (this.uslPereriv && !this.uslKorPereriv)
            {
                this.StartPereriv(true);
                return;
            }
            this.StartPereriv();
        }

        /// <summary>
        /// longPereriv true forces a long break, false resets the count to 0 first, and null adds
        /// one short interval. Example with long 60 and short 20: three ticks raise stepTime to 20,
        /// 40 and 60, and the third gives the long break. With long 50 the long break still comes
        /// at 60, since counting goes in steps of 20.
        /// </summary>
        public void StartPereriv(bool? longPereriv = default(bool?))
        {
            SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);
            // Stopping the previous countdown keeps one mainTimer driving TextBlock1 when breaks
            // overlap.
            if (this.mainTimer != null)
            {
                this.mainTimer.Stop();
            }
            if (longPereriv == true)
            {
                this.stepTime = (int)this.timePereriv;
            }
            else if (longPereriv == false)
            {
                this.stepTime = 0;
            }
            else
            {
                this.stepTime += (int)this.timeKorPereriv;
            }
            // Long break: the break timers stop so no short break interrupts it, and stepTime
            // returns to 0. MainTimer_Tick later sees 0 and rearms them.
            if (this.uslPereriv && this.stepTime >= (int)this.timePereriv)
            {
                this.TextBlock2.Text = "Время большого перерыва. Встаньте и дайте глазам расслабиться.";
                this.isupdownuslstart = false;
                this.isAroundUslstart = false;
                this.isMarguslstart = false;
                this.isLongMarguslstart = false;
                this.isleftrightuslstart = false;
                if (this.mainTimerPereriv != null)
                {
                    this.mainTimerPereriv.Stop();
                }
                if (this.mainTimerPererivNapominanie != null)
                {
                    this.mainTimerPererivNapominanie.Stop();
                }
                this.datePererivLast = DateTime.Now.AddMinutes(timePererivTime);
                this.stepTime = 0;
                // Minutes become seconds: 5 gives 300.
                this.timerCurent = (int)this.timePererivTime * 60;
            }
            else if (!this.uslKorPereriv)
            {
                return;
            }
            else
            {
                this.datePererivLast = DateTime.Now;
                this.rnd = new Random();
                // Next(0, 5) returns 0 to 4, one value per exercise. A 1 is used for circles only
                // after uslStart is cleared.
                int exercise = this.rnd.Next(0, 5);
                if (exercise == 0)
                {
                    this.TextBlock2.Text = "Короткий перерыв! Двигайте глазами вверх и вниз.";
                    this.isupdownuslstart = true;
                    this.isAroundUslstart = false;
                    this.isMarguslstart = false;
                    this.isLongMarguslstart = false;
                    this.isleftrightuslstart = false;
                    // Calling the Completed handler directly starts that exercise's chain, which
                    // then re-enters itself from its animation's Completed event.
                    this.UpDown_Completed(null, null);
                }
                else if (exercise == 1 && !this.uslStart)
                {
                    this.TextBlock2.Text = "Короткий перерыв! Делайте круговые движения глазами.";
                    this.isupdownuslstart = false;
                    this.isAroundUslstart = true;
                    this.isMarguslstart = false;
                    this.isLongMarguslstart = false;
                    this.isleftrightuslstart = false;
                    this.Around_Completed(null, null);
                }
                else if (exercise == 2)
                {
                    // Blink and squint start no animation here. Swing_Completed picks them up from
                    // the flags on the next swing.
                    this.TextBlock2.Text = "Короткий перерыв! Поморгайте глазами.";
                    this.isupdownuslstart = false;
                    this.isAroundUslstart = false;
                    this.isMarguslstart = true;
                    this.isLongMarguslstart = false;
                    this.isleftrightuslstart = false;
                }
                else if (exercise == 3)
                {
                    this.TextBlock2.Text = "Короткий перерыв! Зажмурьте глаза на несколько секунд.";
                    this.isupdownuslstart = false;
                    this.isAroundUslstart = false;
                    this.isMarguslstart = false;
                    this.isLongMarguslstart = true;
                    this.isleftrightuslstart = false;
                }
                else
                {
                    if (this.uslStart)
                    {
                        this.uslStart = false;
                    }
                    this.TextBlock2.Text = "Короткий перерыв! Двигайте глазами влево и вправо.";
                    this.isupdownuslstart = false;
                    this.isAroundUslstart = false;
                    this.isMarguslstart = false;
                    this.isLongMarguslstart = false;
                    this.isleftrightuslstart = true;
                    // Left/right is the fallback branch for both a draw of 4 and a draw of 1 while
                    // uslStart is still set.
                    this.LeftRight_Completed(null, null);
                }
                // Taken as seconds without scaling, unlike the long-break length.
                this.timerCurent = (int)this.timeKorPererivTime;
            }
            // Short breaks on means a break is shown on every path that gets here. With short
            // breaks off, only the long branch gets here, and it has set stepTime to 0.
            if (this.uslKorPereriv || (this.uslPereriv && this.stepTime == 0))
            {
                // UpdateImage runs on every break, so a typePanda changed since the last break is
                // shown.
                this.UpdateImage();
                this.MainGrid.Visibility = System.Windows.Visibility.Visible;
                this.SecondGrid.Visibility = System.Windows.Visibility.Collapsed;
                // Angles are in degrees with chislo at ±1. The tongue and right ear move against
                // the face, and the nose swings 1.5 times as far.
                DoubleAnimation da = new DoubleAnimation(-chislo, timeT);
                // Each DoubleAnimation here sets only To, so it starts from the current angle. da3
                // finishing calls Swing_Completed, which builds the next swing and hooks itself
                // again. This endless chain is what keeps the panda moving during a break.
                da.AccelerationRatio = 0.15;
                da.DecelerationRatio = 0.15;
                this.RotateYazik.BeginAnimation(RotateTransform.AngleProperty, da, HandoffBehavior.SnapshotAndReplace);

                DoubleAnimation dalu1 = new DoubleAnimation(chislo, timeT);
                dalu1.AccelerationRatio = 0.35;
                dalu1.DecelerationRatio = 0.35;
                this.RotateLeftUho.BeginAnimation(RotateTransform.AngleProperty, dalu1, HandoffBehavior.SnapshotAndReplace);

                DoubleAnimation dalu2 = new DoubleAnimation(-chislo, timeT);
                dalu2.AccelerationRatio = 0.15;
                dalu2.DecelerationRatio = 0.15;
                this.RotateRightUho.BeginAnimation(RotateTransform.AngleProperty, dalu2, HandoffBehavior.SnapshotAndReplace);

                DoubleAnimation danos = new DoubleAnimation(chislo * 1.5, timeT);
                danos.AccelerationRatio = 0.15;
                danos.DecelerationRatio = 0.15;
                this.RotateNos.BeginAnimation(RotateTransform.AngleProperty, danos, HandoffBehavior.SnapshotAndReplace);

                DoubleAnimation dalg1 = new DoubleAnimation(chislo, timeT);
                dalg1.AccelerationRatio = 0.15;
                dalg1.DecelerationRatio = 0.15;
                this.RotateLeftGlass.BeginAnimation(RotateTransform.AngleProperty, dalg1, HandoffBehavior.SnapshotAndReplace);

                DoubleAnimation dalg2 = new DoubleAnimation(chislo, timeT);
                dalg2.AccelerationRatio = 0.15;
                dalg2.DecelerationRatio = 0.15;
                this.RotateRightGlass.BeginAnimation(RotateTransform.AngleProperty, dalg2, HandoffBehavior.SnapshotAndReplace);

                DoubleAnimation da3 = new DoubleAnimation(chislo, timeT);
                // chislo changes sign after da3 has taken its value, so the next swing goes the
                // other way. Example: chislo -1 sends the face to -1°, and the next
                // Swing_Completed sends it to +1°.
                chislo = -chislo;

                da3.Completed += Swing_Completed;
                da3.AccelerationRatio = 0.35;
                da3.DecelerationRatio = 0.35;
                this.RotateFace.BeginAnimation(RotateTransform.AngleProperty, da3, HandoffBehavior.SnapshotAndReplace);

                int minutes = 0;
                int seconds = this.timerCurent;
                // Splits seconds into minutes and seconds: 300 becomes 5 and 0, shown as 05:00,
                // and 20 shows 00:20. Single digits get a leading zero, while minutes of 100 or
                // more print three digits.
                while (seconds >= 60)
                {
                    minutes++;
                    seconds -= 60;
                }

                string secondsText = seconds.ToString().Length == 1 ? "0" + seconds.ToString() : seconds.ToString();
                string minutesText = minutes.ToString().Length == 1 ? "0" + minutes.ToString() : minutes.ToString();

                this.TextBlock1.Text = minutesText + ":" + secondsText;

                // A new one-second timer replaces the one stopped at the top of this method.
                this.mainTimer = new System.Windows.Threading.DispatcherTimer();
                mainTimer.Interval = new TimeSpan(0, 0, 1);
                this.mainTimer.Tick += MainTimer_Tick;
                mainTimer.Start();
            }
            SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);

        }

        /// <summary>
        /// Duration of one face swing; each swing lasts one second.
        /// </summary>
        private TimeSpan timeT = TimeSpan.FromSeconds(1);

        /// <summary>
        /// Swing amplitude in degrees. Its sign alternates on every swing.
        /// </summary>
        private int chislo = -1;

        private void Swing_Completed(object sender, EventArgs e)
        {
            SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);
            // The swing chain stops here. Once MainGrid is collapsed, no new animation is started,
            // so nothing calls Swing_Completed again.
            if (this.MainGrid.Visibility != System.Windows.Visibility.Collapsed)
            {
                // Scale of the face relative to a 1161.6 reference size, taken from the smaller of
                // the grid's width and height. A 580.8-pixel-high, wider grid gives 0.5, so a lid
                // offset of 122 becomes 61. Every eye and lid offset is multiplied by this.
                koeficentZoom = this.GridFace.ActualHeight < this.GridFace.ActualWidth ? this.GridFace.ActualHeight / 1161.6 : this.GridFace.ActualWidth / 1161.6;

                rnd = new Random();
                // Blink and squint run only while the eyelidsOpen gate is open. The gate closes at
                // the start of a cycle and reopens only when the close and open chain ends in
                // BlinkOpened_Completed or SquintOpened_Completed. Other exercises get a random
                // extra blink at a 1 in 5 chance per swing.
                if ((this.isMarguslstart && this.eyelidsOpen) || ((this.isLongMarguslstart && this.eyelidsOpen) || (!this.isMarguslstart && !this.isLongMarguslstart && rnd.Next(0, 5) == 0)))
                {

                    // Only an exercise blink or squint closes the gate. A random blink leaves it
                    // open, and its reopening handler sets it to true again.
                    if (this.isMarguslstart || this.isLongMarguslstart)
                    {
                        this.eyelidsOpen = false;
                    }
                    // The four lid transforms move from 0 to their closed offsets in 0.15 s. Only
                    // da14 gets Completed, and EyesClosed_Completed then chooses how the lids
                    // reopen.
                    DoubleAnimation da11 = new DoubleAnimation();
                    da11.Duration = timeTGlas;
                    da11.From = 0;
                    da11.To = 122 * koeficentZoom;
                    DoubleAnimation da12 = new DoubleAnimation();
                    da12.Duration = timeTGlas;
                    da12.From = 0;
                    da12.To = -86 * koeficentZoom;
                    DoubleAnimation da13 = new DoubleAnimation();
                    da13.Duration = timeTGlas;
                    da13.From = 0;
                    da13.To = 110 * koeficentZoom;
                    DoubleAnimation da14 = new DoubleAnimation();
                    da14.Completed += EyesClosed_Completed;
                    da14.Duration = timeTGlas;
                    da14.From = 0;
                    da14.To = -86 * koeficentZoom;

                    this.TranslateLeftUp.BeginAnimation(TranslateTransform.YProperty, da11, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateLeftDown.BeginAnimation(TranslateTransform.YProperty, da12, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateRightUp.BeginAnimation(TranslateTransform.YProperty, da13, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateRightDown.BeginAnimation(TranslateTransform.YProperty, da14, HandoffBehavior.SnapshotAndReplace);
                }

                // Random glance: when no moving-eye exercise runs, each swing has a 1 in 3 chance
                // to shift the pupils within 0.15 s. randomX and randomY take the values 0, 0.01,
                // up to 0.99.
                if (!this.isupdownuslstart && !this.isAroundUslstart && !this.isleftrightuslstart && rnd.Next(0, 3) == 0)
                {
                    TimeSpan timeTGlas1 = TimeSpan.FromSeconds(0.15);
                    double randomX = rnd.Next(0, 100);
                    randomX = randomX / 100;
                    double randomY = rnd.Next(0, 100);
                    randomY = randomY / 100;
                    double leftX = 0;
                    double leftY = 0;
                    double rightX = 0;
                    double rightY = 0;
                    // Type 1 moves both eyes by the same offset, r * (-30 + 60r). r = 0.5 gives 0,
                    // r = 0.9 gives 21.6, and the smallest value is -3.75 at r = 0.25.
                    if (this.typePanda == 1)
                    {
                        rightX = randomX * (-30 + 60 * randomX);
                        rightY = randomY * (-25 + 50 * randomY);

                        leftX = rightX;
                        leftY = rightY;
                    }
                    else if (this.typePanda == 2)
                    {
                        if (randomX < 0.5)
                        {
                            leftX = -40 + 30 * randomX * 2;
                        }
                        else
                        {
                            leftX = -10 + 10 * randomX;
                        }
                        leftY = randomY * (-10 + 20 * randomY);
                        if (randomX < 0.5)
                        {
                            rightX = 0 + 10 * randomX * 2;
                        }
                        else
                        {
                            rightX = 10 + 20 * randomX;
                        }
                        rightY = randomY * (-10 + 20 * randomY);
                    }

                    // These animations set only To, so each glance starts from wherever the pupils
                    // are now. The offsets stay in place until the next glance or exercise moves
                    // them.
                    DoubleAnimation da21 = new DoubleAnimation();
                    da21.Duration = timeTGlas1;
                    da21.To = rightX * koeficentZoom;
                    DoubleAnimation da22 = new DoubleAnimation();
                    da22.Duration = timeTGlas1;
                    da22.To = rightY * koeficentZoom;
                    DoubleAnimation da23 = new DoubleAnimation();
                    da23.Duration = timeTGlas1;
                    da23.To = leftX * koeficentZoom;
                    DoubleAnimation da24 = new DoubleAnimation();
                    da24.Duration = timeTGlas1;
                    da24.To = leftY * koeficentZoom;

                    if (this.typePanda == 1)
                    {
                        this.TranslateLeftGlass11.BeginAnimation(TranslateTransform.XProperty, da23, HandoffBehavior.SnapshotAndReplace);
                        this.TranslateLeftGlass11.BeginAnimation(TranslateTransform.YProperty, da24, HandoffBehavior.SnapshotAndReplace);
                        this.TranslateRightGlass11.BeginAnimation(TranslateTransform.XProperty, da21, HandoffBehavior.SnapshotAndReplace);
                        this.TranslateRightGlass11.BeginAnimation(TranslateTransform.YProperty, da22, HandoffBehavior.SnapshotAndReplace);
                    }
                    else if (this.typePanda == 2)
                    {
                        this.TranslateLeftGlass.BeginAnimation(TranslateTransform.XProperty, da23, HandoffBehavior.SnapshotAndReplace);
                        this.TranslateLeftGlass.BeginAnimation(TranslateTransform.YProperty, da24, HandoffBehavior.SnapshotAndReplace);
                        this.TranslateRightGlass.BeginAnimation(TranslateTransform.XProperty, da21, HandoffBehavior.SnapshotAndReplace);
                        this.TranslateRightGlass.BeginAnimation(TranslateTransform.YProperty, da22, HandoffBehavior.SnapshotAndReplace);
                    }
                }
                // Same swing as the first one in StartPereriv, except that the right ear swings
                // twice as far here.
                DoubleAnimation da = new DoubleAnimation(-chislo, timeT);
                da.AccelerationRatio = 0.15;
                da.DecelerationRatio = 0.15;
                this.RotateYazik.BeginAnimation(RotateTransform.AngleProperty, da, HandoffBehavior.SnapshotAndReplace);

                DoubleAnimation dalu1 = new DoubleAnimation(chislo, timeT);
                dalu1.AccelerationRatio = 0.35;
                dalu1.DecelerationRatio = 0.35;
                this.RotateLeftUho.BeginAnimation(RotateTransform.AngleProperty, dalu1, HandoffBehavior.SnapshotAndReplace);

                DoubleAnimation dalu2 = new DoubleAnimation(-chislo * 2, timeT);
                dalu2.AccelerationRatio = 0.15;
                dalu2.DecelerationRatio = 0.15;
                this.RotateRightUho.BeginAnimation(RotateTransform.AngleProperty, dalu2, HandoffBehavior.SnapshotAndReplace);

                DoubleAnimation danos = new DoubleAnimation(chislo * 1.5, timeT);
                danos.AccelerationRatio = 0.15;
                danos.DecelerationRatio = 0.15;
                this.RotateNos.BeginAnimation(RotateTransform.AngleProperty, danos, HandoffBehavior.SnapshotAndReplace);

                DoubleAnimation dalg1 = new DoubleAnimation(chislo, timeT);
                dalg1.AccelerationRatio = 0.15;
                dalg1.DecelerationRatio = 0.15;
                this.RotateLeftGlass.BeginAnimation(RotateTransform.AngleProperty, dalg1, HandoffBehavior.SnapshotAndReplace);

                DoubleAnimation dalg2 = new DoubleAnimation(chislo, timeT);
                dalg2.AccelerationRatio = 0.15;
                dalg2.DecelerationRatio = 0.15;
                this.RotateRightGlass.BeginAnimation(RotateTransform.AngleProperty, dalg2, HandoffBehavior.SnapshotAndReplace);

                DoubleAnimation da3 = new DoubleAnimation(chislo, timeT);
                chislo = -chislo;

                da3.AccelerationRatio = 0.35;
                da3.DecelerationRatio = 0.35;
                da3.Completed += Swing_Completed;
                this.RotateFace.BeginAnimation(RotateTransform.AngleProperty, da3, HandoffBehavior.SnapshotAndReplace);
            }
            SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);
        }

        /// <summary>
        /// Shows the image set for typePanda 1 or 2 and collapses the other. Other values change
        /// nothing.
        /// </summary>
        public void UpdateImage()
        {
            if (this.typePanda == 1)
            {
                this.ImageRightGlass.Visibility = System.Windows.Visibility.Collapsed;
                this.ImageRightGlass1.Visibility = System.Windows.Visibility.Visible;
                this.ImageLeftGlass.Visibility = System.Windows.Visibility.Collapsed;
                this.ImageLeftGlass1.Visibility = System.Windows.Visibility.Visible;
                this.Glaza.Visibility = System.Windows.Visibility.Collapsed;
                this.Glaza1.Visibility = System.Windows.Visibility.Visible;
                this.ImageFace.Visibility = System.Windows.Visibility.Collapsed;
                this.ImageFace1.Visibility = System.Windows.Visibility.Visible;
            }
            else if (this.typePanda == 2)
            {
                this.ImageRightGlass.Visibility = System.Windows.Visibility.Visible;
                this.ImageRightGlass1.Visibility = System.Windows.Visibility.Collapsed;
                this.ImageLeftGlass.Visibility = System.Windows.Visibility.Visible;
                this.ImageLeftGlass1.Visibility = System.Windows.Visibility.Collapsed;
                this.Glaza.Visibility = System.Windows.Visibility.Visible;
                this.Glaza1.Visibility = System.Windows.Visibility.Collapsed;
                this.ImageFace.Visibility = System.Windows.Visibility.Visible;
                this.ImageFace1.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Set only by Swing_Completed. It keeps its last value between breaks and is 0 before the
        /// first swing completes, so offsets computed before then scale to 0.
        /// </summary>
        private double koeficentZoom;

        /// <summary>
        /// Duration used to close the eyelids and to reopen them after a random blink.
        /// </summary>
        TimeSpan timeTGlas = TimeSpan.FromSeconds(0.15);

        /// <summary>
        /// Second phase of the eyelid animation. Only da14 carries Completed, which is fine because
        /// all four share one duration. A blink reopens over 0.7 s and then reopens the gate. A
        /// long squint holds the closed offsets for 2 s and then continues in
        /// SquintHeld_Completed. A random blink reopens in 0.15 s.
        /// </summary>
        private void EyesClosed_Completed(object sender, EventArgs e)
        {
            SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);
            DoubleAnimation da11 = new DoubleAnimation();
            DoubleAnimation da12 = new DoubleAnimation();
            DoubleAnimation da13 = new DoubleAnimation();
            DoubleAnimation da14 = new DoubleAnimation();
            da11.Duration = timeTGlas;
            da12.Duration = timeTGlas;
            da13.Duration = timeTGlas;
            da14.Duration = timeTGlas;
            if (this.isMarguslstart)
            {
                da11.To = 0;
                da12.To = 0;
                da13.To = 0;
                da14.Completed += BlinkOpened_Completed;
                da14.To = 0;
                // An acceleration ratio of 0.99 spends almost all of the 0.7 s speeding up, so the
                // lids start slowly and open quickly at the end.
                da11.AccelerationRatio = 0.99;
                da12.AccelerationRatio = 0.99;
                da13.AccelerationRatio = 0.99;
                da14.AccelerationRatio = 0.99;

                TimeSpan timeTGlas1 = TimeSpan.FromSeconds(0.7);
                da11.Duration = timeTGlas1;
                da12.Duration = timeTGlas1;
                da13.Duration = timeTGlas1;
                da14.Duration = timeTGlas1;
            }
            else if (this.isLongMarguslstart)
            {
                da14.Completed += SquintHeld_Completed;

                TimeSpan timeTGlas1 = TimeSpan.FromSeconds(2);
                // From is not set, so these animate from the current closed offsets to the same
                // values. This holds the lids shut for 2 s before SquintHeld_Completed reopens
                // them.
                da11.To = 122 * koeficentZoom;
                da12.To = -86 * koeficentZoom;
                da13.To = 110 * koeficentZoom;
                da14.To = -86 * koeficentZoom;
                da11.Duration = timeTGlas1;
                da12.Duration = timeTGlas1;
                da13.Duration = timeTGlas1;
                da14.Duration = timeTGlas1;
            }
            else
            {
                // Random blink: the lids reopen in 0.15 s with no easing.
                da11.To = 0;
                da12.To = 0;
                da13.To = 0;
                da14.Completed += BlinkOpened_Completed;
                da14.To = 0;
            }
            this.TranslateLeftUp.BeginAnimation(TranslateTransform.YProperty, da11, HandoffBehavior.SnapshotAndReplace);
            this.TranslateLeftDown.BeginAnimation(TranslateTransform.YProperty, da12, HandoffBehavior.SnapshotAndReplace);
            this.TranslateRightUp.BeginAnimation(TranslateTransform.YProperty, da13, HandoffBehavior.SnapshotAndReplace);
            this.TranslateRightDown.BeginAnimation(TranslateTransform.YProperty, da14, HandoffBehavior.SnapshotAndReplace);
            SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);
        }

        /// <summary>
        /// Opening phase of the long squint: 1 s back to 0, weighted toward a late slowdown.
        /// SquintOpened_Completed then reopens the blink gate.
        /// </summary>
        private void SquintHeld_Completed(object sender, EventArgs e)
        {
            SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);
            DoubleAnimation daq1 = new DoubleAnimation();
            DoubleAnimation daq2 = new DoubleAnimation();
            DoubleAnimation daq3 = new DoubleAnimation();
            DoubleAnimation daq4 = new DoubleAnimation();
            daq1.To = 0;
            daq2.To = 0;
            daq3.To = 0;
            daq4.Completed += SquintOpened_Completed;
            daq4.To = 0;
            // Acceleration and deceleration add up to 1.0, the largest total allowed, so there is
            // no constant-speed stretch.
            daq1.AccelerationRatio = 0.7;
            daq2.AccelerationRatio = 0.7;
            daq3.AccelerationRatio = 0.7;
            daq4.AccelerationRatio = 0.7;
            daq1.DecelerationRatio = 0.3;
            daq2.DecelerationRatio = 0.3;
            daq3.DecelerationRatio = 0.3;
            daq4.DecelerationRatio = 0.3;
            TimeSpan timeTGlasOpen = TimeSpan.FromSeconds(1);
            daq1.Duration = timeTGlasOpen;
            daq2.Duration = timeTGlasOpen;
            daq3.Duration = timeTGlasOpen;
            daq4.Duration = timeTGlasOpen;
            this.TranslateLeftUp.BeginAnimation(TranslateTransform.YProperty, daq1, HandoffBehavior.SnapshotAndReplace);
            this.TranslateLeftDown.BeginAnimation(TranslateTransform.YProperty, daq2, HandoffBehavior.SnapshotAndReplace);
            this.TranslateRightUp.BeginAnimation(TranslateTransform.YProperty, daq3, HandoffBehavior.SnapshotAndReplace);
            this.TranslateRightDown.BeginAnimation(TranslateTransform.YProperty, daq4, HandoffBehavior.SnapshotAndReplace);
            SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);
        }

        /// <summary>
        /// Reopening the gate lets the next Swing_Completed start another squint while the squint
        /// flag stays set.
        /// </summary>
        private void SquintOpened_Completed(object sender, EventArgs e)
        {
            this.eyelidsOpen = true;
        }

        /// <summary>
        /// Reopens the gate after an exercise blink. Random blinks end here too and leave it true.
        /// </summary>
        private void BlinkOpened_Completed(object sender, EventArgs e)
        {
            this.eyelidsOpen = true;
        }

        /// <summary>
        /// Counts one second per tick. From 20 the display runs 00:19 to 00:00, and the tick after
        /// that reaches -1, stops the timer and hides both grids, so the break lasts one tick
        /// longer than timerCurent.
        /// </summary>
        private void MainTimer_Tick(object sender, System.EventArgs e)
        {
            this.timerCurent--;
            if (this.timerCurent < 0)
            {
                if (this.mainTimer != null)
                {
                    this.mainTimer.Stop();
                }
                this.MainGrid.Visibility = System.Windows.Visibility.Collapsed;
                this.SecondGrid.Visibility = System.Windows.Visibility.Collapsed;
                // Timers are restarted only after a long break, since the long-break branch reset
                // stepTime to 0 and stopped them. After a short break the break timer is still
                // running. While paused, OnUserInput restarts them on the next input instead.
                if (this.stepTime == 0 && !this.timerStopPeriod)
                {
                    this.timerStart();
                    return;
                }
            }
            else
            {
                int minutes = 0;
                int seconds = this.timerCurent;
                while (seconds >= 60)
                {
                    minutes++;
                    seconds -= 60;
                }

                string secondsText = seconds.ToString().Length == 1 ? "0" + seconds.ToString() : seconds.ToString();
                string minutesText = minutes.ToString().Length == 1 ? "0" + minutes.ToString() : minutes.ToString();

                this.TextBlock1.Text = minutesText + ":" + secondsText;
            }
        }

        /// <summary>
        /// Disposes the tray icon, which removes it from the notification area, closes any settings
        /// window and then closes this window.
        /// </summary>
        private void MenuExit_Click(object obj, EventArgs ea)
        {
            if (this.MyNotifyIcon != null)
            {
                this.MyNotifyIcon.Dispose();
            }
            this.MyNotifyIcon.Dispose();
            if (this.win != null)
            {
                this.win.Close();
            }
            this.Close();
        }

        /// <summary>
        /// A click with any button shows MainGrid but starts no countdown or animation.
        /// </summary>
        private void MyNotifyIcon_MouseClick(object sender, Forms.MouseEventArgs e)
        {
            this.MainGrid.Visibility = System.Windows.Visibility.Visible;
            this.SecondGrid.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Counts passes of the circle exercise from 0 to 6.
        /// </summary>
        int stepAround = 0;

        /// <summary>
        /// Closes a break or reminder early and stops both countdowns. The timers are rearmed only
        /// when stepTime is 0, as after a long break, and not when the sender is SecondGrid itself.
        /// </summary>
        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.reminderTimer != null)
            {
                this.reminderTimer.Stop();
            }
            if (this.mainTimer != null)
            {
                this.mainTimer.Stop();
            }
            if (sender != this.SecondGrid && this.stepTime == 0)
            {
                this.timerStart();
            }
            this.MainGrid.Visibility = System.Windows.Visibility.Collapsed;
            this.SecondGrid.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Circle exercise: each pass moves the outer eye transforms to a fixed offset in 1 s and
        /// runs a 3-second loop on the inner transforms. The Y animation of the right eye calls
        /// this method again. Once isAroundUslstart is cleared, the next call returns every inner
        /// transform to 0 over 3 s and ends the chain.
        /// </summary>
        private void Around_Completed(object sender, EventArgs e)
        {
            SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);

            TimeSpan timeTGlas1 = TimeSpan.FromSeconds(3);
            TimeSpan timeTGlas51 = TimeSpan.FromSeconds(1);
            if (this.isAroundUslstart)
            {
                DoubleAnimation anim1 = new DoubleAnimation();
                anim1.Duration = timeTGlas51;
                anim1.To = -40 * koeficentZoom;
                DoubleAnimation anim2 = new DoubleAnimation();
                anim2.Duration = timeTGlas51;
                anim2.To = -20 * koeficentZoom;
                DoubleAnimation anim3 = new DoubleAnimation();
                anim3.Duration = timeTGlas51;
                anim3.To = 10 * koeficentZoom;
                DoubleAnimation anim4 = new DoubleAnimation();
                anim4.Duration = timeTGlas51;
                anim4.To = -25 * koeficentZoom;
                if (this.typePanda == 2)
                {
                    this.TranslateLeftGlass.BeginAnimation(TranslateTransform.XProperty, anim1, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateLeftGlass.BeginAnimation(TranslateTransform.YProperty, anim2, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateRightGlass.BeginAnimation(TranslateTransform.XProperty, anim3, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateRightGlass.BeginAnimation(TranslateTransform.YProperty, anim4, HandoffBehavior.SnapshotAndReplace);
                }
                else if (this.typePanda == 1)
                {
                    anim1.To = 0;
                    anim2.To = -25 * koeficentZoom;
                    anim3.To = 0;
                    anim4.To = -25 * koeficentZoom;
                    this.TranslateLeftGlass11.BeginAnimation(TranslateTransform.XProperty, anim1, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateLeftGlass11.BeginAnimation(TranslateTransform.YProperty, anim2, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateRightGlass11.BeginAnimation(TranslateTransform.XProperty, anim3, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateRightGlass11.BeginAnimation(TranslateTransform.YProperty, anim4, HandoffBehavior.SnapshotAndReplace);
                }
                // Passes 1 to 3 loop counterclockwise, the default for ArcSegment, and passes 4 to
                // 6 clockwise. After the sixth pass the count wraps to 0.
                this.stepAround++;

                // With uslAroundJoke set, the seventh call clears the exercise flag. The path
                // animation of that pass still starts, and its completion then runs the reset
                // branch.
                if (this.uslAroundJoke && stepAround > 6)
                {
                    this.stepAround = 0;
                    this.uslAroundJoke = false;
                    this.isAroundUslstart = false;
                }

                if (this.stepAround > 6)
                {
                    this.stepAround = 0;
                }
                // Each figure starts at the origin, which is PathFigure's default start point. One
                // arc goes to (0, 40) and a second arc returns, scaled by koeficentZoom, so the
                // loop closes and the eye ends where it started.
                PathGeometry PathGeometryDo = new PathGeometry();
                PathFigure PathFigureDo = new PathFigure();
                ArcSegment ArcDo = new ArcSegment();
                if (this.stepAround > 3)
                {
                    ArcDo.SweepDirection = SweepDirection.Clockwise;
                }
                ArcDo.Point = new Point(0, 40 * koeficentZoom);
                ArcDo.Size = new System.Windows.Size(8 * koeficentZoom, 8 * koeficentZoom);
                ArcSegment ArcDo1 = new ArcSegment();
                if (this.stepAround > 3)
                {
                    ArcDo1.SweepDirection = SweepDirection.Clockwise;
                }
                ArcDo1.Point = new Point(0, 0);
                ArcDo1.Size = new System.Windows.Size(10 * koeficentZoom, 8 * koeficentZoom);
                PathFigureDo.Segments.Add(ArcDo);
                PathFigureDo.Segments.Add(ArcDo1);
                PathGeometryDo.Figures.Add(PathFigureDo);

                PathGeometry PathGeometryPosle = new PathGeometry();
                PathFigure PathFigurePosle = new PathFigure();
                ArcSegment ArcPosle = new ArcSegment();
                if (this.uslAroundJoke && this.stepAround < 3)
                {
                    ArcPosle.SweepDirection = SweepDirection.Clockwise;
                }
                else if (this.stepAround > 3)
                {
                    ArcPosle.SweepDirection = SweepDirection.Clockwise;
                }
                ArcPosle.Point = new Point(0, 40 * koeficentZoom);
                ArcPosle.Size = new System.Windows.Size(8 * koeficentZoom, 8 * koeficentZoom);
                ArcSegment ArcPosle1 = new ArcSegment();
                if (this.uslAroundJoke && this.stepAround < 3)
                {
                    ArcPosle1.SweepDirection = SweepDirection.Clockwise;
                }
                else if (this.stepAround > 3)
                {
                    ArcPosle1.SweepDirection = SweepDirection.Clockwise;
                }
                ArcPosle1.Point = new Point(0, 0);
                if (this.typePanda == 2)
                {
                    ArcPosle1.Size = new System.Windows.Size(8 * koeficentZoom, 8 * koeficentZoom);
                }
                else if (this.typePanda == 1)
                {
                    ArcPosle1.Size = new System.Windows.Size(13 * koeficentZoom, 8 * koeficentZoom);
                }
                PathFigurePosle.Segments.Add(ArcPosle);
                PathFigurePosle.Segments.Add(ArcPosle1);
                PathGeometryPosle.Figures.Add(PathFigurePosle);

                // DoubleAnimationUsingPath with Source X or Y follows one coordinate of the path
                // over 3 s. Type 1 drives the left eye's Y from the second figure, while type 2
                // uses the first figure for both left coordinates.
                DoubleAnimationUsingPath da1 = new DoubleAnimationUsingPath();
                da1.Duration = timeTGlas1;
                da1.PathGeometry = PathGeometryDo;
                da1.Source = PathAnimationSource.X;
                DoubleAnimationUsingPath da2 = new DoubleAnimationUsingPath();
                da2.Duration = timeTGlas1;
                if (this.typePanda == 2)
                {
                    da2.PathGeometry = PathGeometryDo;
                }
                else if (this.typePanda == 1)
                {
                    da2.PathGeometry = PathGeometryPosle;
                }
                da2.Source = PathAnimationSource.Y;
                DoubleAnimationUsingPath da3 = new DoubleAnimationUsingPath();
                da3.Duration = timeTGlas1;
                da3.PathGeometry = PathGeometryPosle;
                da3.Source = PathAnimationSource.X;
                DoubleAnimationUsingPath da4 = new DoubleAnimationUsingPath();
                da4.Duration = timeTGlas1;
                da4.PathGeometry = PathGeometryPosle;
                da4.Source = PathAnimationSource.Y;
                da4.Completed += Around_Completed;
                if (this.typePanda == 2)
                {
                    this.TranslateLeftGlass1.BeginAnimation(TranslateTransform.XProperty, da1, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateLeftGlass1.BeginAnimation(TranslateTransform.YProperty, da2, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateRightGlass1.BeginAnimation(TranslateTransform.XProperty, da3, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateRightGlass1.BeginAnimation(TranslateTransform.YProperty, da4, HandoffBehavior.SnapshotAndReplace);
                }
                else if (this.typePanda == 1)
                {
                    this.TranslateLeftGlass12.BeginAnimation(TranslateTransform.XProperty, da1, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateLeftGlass12.BeginAnimation(TranslateTransform.YProperty, da2, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateRightGlass12.BeginAnimation(TranslateTransform.XProperty, da3, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateRightGlass12.BeginAnimation(TranslateTransform.YProperty, da4, HandoffBehavior.SnapshotAndReplace);
                }
            }
            else
            {
                // Reset branch: no Completed is attached, so the chain stops here. Type 1 also
                // returns its outer transforms, which glances and the circle exercise move.
                DoubleAnimation anim1 = new DoubleAnimation();
                anim1.Duration = timeTGlas1;
                anim1.To = 0;
                DoubleAnimation anim2 = new DoubleAnimation();
                anim2.Duration = timeTGlas1;
                anim2.To = 0;
                DoubleAnimation anim3 = new DoubleAnimation();
                anim3.Duration = timeTGlas1;
                anim3.To = 0;
                DoubleAnimation anim4 = new DoubleAnimation();
                anim4.Duration = timeTGlas1;
                anim4.To = 0;
                if (this.typePanda == 2)
                {
                    this.TranslateLeftGlass1.BeginAnimation(TranslateTransform.XProperty, anim1, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateLeftGlass1.BeginAnimation(TranslateTransform.YProperty, anim2, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateRightGlass1.BeginAnimation(TranslateTransform.XProperty, anim3, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateRightGlass1.BeginAnimation(TranslateTransform.YProperty, anim4, HandoffBehavior.SnapshotAndReplace);
                }
                else if (this.typePanda == 1)
                {
                    this.TranslateLeftGlass12.BeginAnimation(TranslateTransform.XProperty, anim1, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateLeftGlass12.BeginAnimation(TranslateTransform.YProperty, anim2, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateRightGlass12.BeginAnimation(TranslateTransform.XProperty, anim3, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateRightGlass12.BeginAnimation(TranslateTransform.YProperty, anim4, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateLeftGlass11.BeginAnimation(TranslateTransform.XProperty, anim1, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateLeftGlass11.BeginAnimation(TranslateTransform.YProperty, anim2, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateRightGlass11.BeginAnimation(TranslateTransform.XProperty, anim3, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateRightGlass11.BeginAnimation(TranslateTransform.YProperty, anim4, HandoffBehavior.SnapshotAndReplace);
                }
            }
            SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);
        }

        /// <summary>
        /// When set, the circle exercise ends on its seventh pass. No shown code sets it to true.
        /// </summary>
        private bool uslAroundJoke = false;

        /// <summary>
        /// Starts circles directly by setting the flags and calling the chain handler.
        /// </summary>
        private void Button_Click_1(object sender, System.Windows.RoutedEventArgs e)
        {
            this.isupdownuslstart = false;
            this.isAroundUslstart = true;
            this.isMarguslstart = false;
            this.isLongMarguslstart = false;
            this.isleftrightuslstart = false;
            this.Around_Completed(null, null);
        }

        private void UpDown_Completed(object sender, EventArgs e)
        {
            SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);
            // Up/down exercise. leftrightusl flips each pass, and anim4 re-enters this method
            // every 0.8 s. Clearing isupdownuslstart stops it with the eyes left at their last
            // offset. leftrightusl is shared with LeftRight_Completed.
            if (this.isupdownuslstart)
            {
                this.leftrightusl = !this.leftrightusl;
                double leftX = 0;
                double leftY = 0;
                double rightX = 0;
                double rightY = 0;
                // Type 2 moves the eyes separately: the up pass puts the left at (-10, -15) and
                // the right at (10, -15), and the down pass puts them at (-10, 10) and (15, 15).
                // Type 1 moves both by 25 up or down.
                if (this.typePanda == 2)
                {
                    if (this.leftrightusl)
                    {
                        leftX = -10;
                        leftY = -15;
                        rightX = 10;
                        rightY = -15;
                    }
                    else
                    {
                        leftX = -10;
                        leftY = 10;
                        rightX = 15;
                        rightY = 15;
                    }
                }
                else if (this.typePanda == 1)
                {
                    if (this.leftrightusl)
                    {
                        leftX = 0;
                        leftY = -25;
                        rightX = 0;
                        rightY = -25;
                    }
                    else
                    {
                        leftX = 0;
                        leftY = 25;
                        rightX = 0;
                        rightY = 25;
                    }
                }
                // Each pass takes 0.8 s, and anim4 on the left eye's Y re-enters the method.
                TimeSpan timeTGlas34 = TimeSpan.FromSeconds(0.8);
                DoubleAnimation anim1 = new DoubleAnimation();
                anim1.Duration = timeTGlas34;
                anim1.To = rightX * koeficentZoom;
                DoubleAnimation anim2 = new DoubleAnimation();
                anim2.Duration = timeTGlas34;
                anim2.To = rightY * koeficentZoom;
                DoubleAnimation anim3 = new DoubleAnimation();
                anim3.Duration = timeTGlas34;
                anim3.To = leftX * koeficentZoom;
                DoubleAnimation anim4 = new DoubleAnimation();
                anim4.Duration = timeTGlas34;
                anim4.Completed += UpDown_Completed;
                anim4.To = leftY * koeficentZoom;
                if (this.typePanda == 2)
                {
                    this.TranslateRightGlass.BeginAnimation(TranslateTransform.XProperty, anim1, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateRightGlass.BeginAnimation(TranslateTransform.YProperty, anim2, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateLeftGlass.BeginAnimation(TranslateTransform.XProperty, anim3, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateLeftGlass.BeginAnimation(TranslateTransform.YProperty, anim4, HandoffBehavior.SnapshotAndReplace);
                }
                else if (this.typePanda == 1)
                {
                    this.TranslateRightGlass12.BeginAnimation(TranslateTransform.XProperty, anim1, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateRightGlass12.BeginAnimation(TranslateTransform.YProperty, anim2, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateLeftGlass12.BeginAnimation(TranslateTransform.XProperty, anim3, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateLeftGlass12.BeginAnimation(TranslateTransform.YProperty, anim4, HandoffBehavior.SnapshotAndReplace);
                }
            }
            SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);
        }

        /// <summary>
        /// Starts the up/down exercise directly.
        /// </summary>
        private void Button_Click_2(object sender, System.Windows.RoutedEventArgs e)
        {
            this.isupdownuslstart = true;
            this.isAroundUslstart = false;
            this.isMarguslstart = false;
            this.isLongMarguslstart = false;
            this.isleftrightuslstart = false;
            this.UpDown_Completed(null, null);
        }

        /// <summary>
        /// Direction toggle of the click jump. It flips on every Jump_Completed call.
        /// </summary>
        private bool jumpUp;

        /// <summary>
        /// Left/right exercise, built like UpDown_Completed. It flips the shared toggle on each
        /// 0.8-second pass and re-enters from anim4 until isleftrightuslstart is cleared.
        /// </summary>
        private void LeftRight_Completed(object sender, EventArgs e)
        {
            SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);
            if (this.isleftrightuslstart)
            {
                this.leftrightusl = !this.leftrightusl;
                double leftX = 0;
                double leftY = 0;
                double rightX = 0;
                double rightY = 0;
                if (this.typePanda == 2)
                {
                    // Type 2 moves one eye at a time: the left goes to -50 while the right returns
                    // to 0, then the right goes to 40 while the left returns. Type 1 moves both to
                    // -40 and then both to 30.
                    if (this.leftrightusl)
                    {
                        leftX = -50;
                        leftY = 0;
                        rightX = 0;
                        rightY = 0;
                    }
                    else
                    {
                        leftX = 0;
                        leftY = 0;
                        rightX = 40;
                        rightY = 0;
                    }
                }
                else if (this.typePanda == 1)
                {
                    if (this.leftrightusl)
                    {
                        leftX = -40;
                        leftY = 0;
                        rightX = -40;
                        rightY = 0;
                    }
                    else
                    {
                        leftX = 30;
                        leftY = 0;
                        rightX = 30;
                        rightY = 0;
                    }
                }
                TimeSpan timeTGlas34 = TimeSpan.FromSeconds(0.8);
                DoubleAnimation anim1 = new DoubleAnimation();
                anim1.Duration = timeTGlas34;
                anim1.To = rightX * koeficentZoom;
                DoubleAnimation anim2 = new DoubleAnimation();
                anim2.Duration = timeTGlas34;
                anim2.To = rightY * koeficentZoom;
                DoubleAnimation anim3 = new DoubleAnimation();
                anim3.Duration = timeTGlas34;
                anim3.To = leftX * koeficentZoom;
                DoubleAnimation anim4 = new DoubleAnimation();
                anim4.Duration = timeTGlas34;
                anim4.Completed += LeftRight_Completed;
                anim4.To = leftY * koeficentZoom;
                if (this.typePanda == 2)
                {
                    this.TranslateLeftGlass.BeginAnimation(TranslateTransform.XProperty, anim3, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateLeftGlass.BeginAnimation(TranslateTransform.YProperty, anim4, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateRightGlass.BeginAnimation(TranslateTransform.XProperty, anim1, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateRightGlass.BeginAnimation(TranslateTransform.YProperty, anim2, HandoffBehavior.SnapshotAndReplace);
                }
                else if (this.typePanda == 1)
                {
                    this.TranslateLeftGlass12.BeginAnimation(TranslateTransform.XProperty, anim3, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateLeftGlass12.BeginAnimation(TranslateTransform.YProperty, anim4, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateRightGlass12.BeginAnimation(TranslateTransform.XProperty, anim1, HandoffBehavior.SnapshotAndReplace);
                    this.TranslateRightGlass12.BeginAnimation(TranslateTransform.YProperty, anim2, HandoffBehavior.SnapshotAndReplace);
                }
            }
            SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);
        }

        /// <summary>
        /// Starts the left/right exercise directly.
        /// </summary>
        private void Button_Click_3(object sender, System.Windows.RoutedEventArgs e)
        {
            this.isupdownuslstart = false;
            this.isAroundUslstart = false;
            this.isMarguslstart = false;
            this.isLongMarguslstart = false;
            this.isleftrightuslstart = true;
            this.LeftRight_Completed(null, null);
        }

        private void Button_Click_4(object sender, System.Windows.RoutedEventArgs e)
        {
            this.isupdownuslstart = false;
            this.isAroundUslstart = false;
            // Only the flag is set. The blink itself starts from Swing_Completed on the next swing.
            this.isMarguslstart = true;
            this.isLongMarguslstart = false;
            this.isleftrightuslstart = false;
        }

        /// <summary>
        /// Sets only the squint flag. Swing_Completed starts the squint on a later swing when the
        /// eyelid gate is open.
        /// </summary>
        private void Button_Click_5(object sender, System.Windows.RoutedEventArgs e)
        {
            this.isupdownuslstart = false;
            this.isAroundUslstart = false;
            this.isMarguslstart = false;
            this.isLongMarguslstart = true;
            this.isleftrightuslstart = false;
        }

        /// <summary>
        /// Clears every exercise. Running chains stop at their next completion, circles return to
        /// the centre, and random blinks and glances resume.
        /// </summary>
        private void Button_Click_6(object sender, System.Windows.RoutedEventArgs e)
        {
            this.isupdownuslstart = false;
            this.isAroundUslstart = false;
            this.isMarguslstart = false;
            this.isLongMarguslstart = false;
            this.isleftrightuslstart = false;
        }

        private void MainGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A click starts a jump only when none is running. jumpCount is 0 only between
            // jumps.
            if (this.jumpCount == 0)
            {
                this.Jump_Completed(null, null);
            }
        }

        /// <summary>
        /// Steps taken in the current jump. It returns to 0 after the ninth call.
        /// </summary>
        private int jumpCount = 0;

        /// <summary>
        /// A jump is eight 0.08-second moves of the face, alternately +10 and -10 times
        /// koeficentZoom, and a ninth call returns it to 0 with no Completed attached. jumpUp flips
        /// nine times per jump, so each new jump starts in the opposite direction.
        /// </summary>
        private void Jump_Completed(object sender, EventArgs e)
        {
            SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);
            this.jumpUp = !this.jumpUp;
            this.jumpCount++;
            TimeSpan timeTGlasJump = TimeSpan.FromSeconds(0.08);
            if (this.jumpCount > 8)
            {
                this.jumpCount = 0;
                DoubleAnimation dalook = new DoubleAnimation();
                dalook.Duration = timeTGlasJump;
                dalook.To = 0;
                this.TranslateFace.BeginAnimation(TranslateTransform.YProperty, dalook, HandoffBehavior.SnapshotAndReplace);
            }
            else if (this.jumpUp)
            {
                DoubleAnimation dalook = new DoubleAnimation();
                dalook.Duration = timeTGlasJump;
                dalook.Completed += Jump_Completed;
                dalook.To = 10 * koeficentZoom;
                this.TranslateFace.BeginAnimation(TranslateTransform.YProperty, dalook, HandoffBehavior.SnapshotAndReplace);
            }
            else
            {
                DoubleAnimation dalook = new DoubleAnimation();
                dalook.Duration = timeTGlasJump;
                dalook.Completed += Jump_Completed;
                dalook.To = -10 * koeficentZoom;
                this.TranslateFace.BeginAnimation(TranslateTransform.YProperty, dalook, HandoffBehavior.SnapshotAndReplace);
            }
            SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);
        }

        /// <summary>
        /// Hover feedback: the first child of SecondGrid goes to 0.9 opacity while the pointer is
        /// over it and back to 0.7 when it leaves.
        /// </summary>
        private void SecondGrid_MouseEnter(object sender, MouseEventArgs e)
        {
            this.SecondGrid.Children[0].Opacity = 0.9;
        }

        private void SecondGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            this.SecondGrid.Children[0].Opacity = 0.7;
        }

        /// <summary>
        /// Dismisses the reminder and puts off the long break: stepTime returns to 0 and timerStart
        /// rearms both timers, so with a 60-minute setting the long break is due 60 minutes from
        /// now.
        /// </summary>
        private void CancelUvedomlanie_Click(object sender, RoutedEventArgs e)
        {
            if (this.reminderTimer != null)
            {
                this.reminderTimer.Stop();
            }
            if (this.mainTimer != null)
            {
                this.mainTimer.Stop();
            }
            this.MainGrid.Visibility = System.Windows.Visibility.Collapsed;
            this.SecondGrid.Visibility = System.Windows.Visibility.Collapsed;
            this.stepTime = 0;
            this.timerStart();
        }

        /// <summary>
        /// Puts off the coming break by three minutes and keeps stepTime. Example with long 60 and
        /// short 20: the reminder appears at stepTime 40, and three minutes later the tick adds 20,
        /// reaching 60 and the long break.
        /// </summary>
        private void PerenosUvedomlanie_Click(object sender, RoutedEventArgs e)
        {
            if (this.reminderTimer != null)
            {
                this.reminderTimer.Stop();
            }
            if (this.mainTimer != null)
            {
                this.mainTimer.Stop();
            }
            if (this.mainTimerPereriv != null)
            {
                this.mainTimerPereriv.Stop();
            }
            if (this.mainTimerPererivNapominanie != null)
            {
                this.mainTimerPererivNapominanie.Stop();
            }
            this.MainGrid.Visibility = System.Windows.Visibility.Collapsed;
            this.SecondGrid.Visibility = System.Windows.Visibility.Collapsed;
            int delayMinutes = 3;
            if (this.uslPereriv || this.uslKorPereriv)
            {
                // Example: short breaks on every 20 minutes sets this to 3 - 20 = 17 minutes
                // before now.
                this.datePererivLast = DateTime.Now.AddMinutes(delayMinutes - (this.uslKorPereriv ? this.timeKorPereriv : this.timePereriv));
                this.mainTimerPereriv = new System.Windows.Threading.DispatcherTimer();
                this.mainTimerPereriv.Interval = new TimeSpan(0, delayMinutes, 0);
                this.mainTimerPereriv.Tick += this.MainTimerPereriv_Tick;
                this.mainTimerPereriv.Start();
            }
            if (this.uslPereriv && this.uslNapominaniePereriv)
            {
                this.mainTimerPererivNapominanie = new System.Windows.Threading.DispatcherTimer();
                // The reminder is moved as well: 180 s minus a 20-second lead fires it after 160
                // s, 20 s before the postponed break.
                this.mainTimerPererivNapominanie.Interval = new TimeSpan(0, 0, (int)(delayMinutes * 60 - this.timeNapominaniePereriv));
                this.mainTimerPererivNapominanie.Tick += this.MainTimerPererivNapominanie_Tick;
                this.mainTimerPererivNapominanie.Start();
            }
        }
    }
}
