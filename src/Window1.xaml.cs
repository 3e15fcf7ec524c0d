using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.IO;

namespace eyeRelax
{
    /// <summary>
    /// Логика взаимодействия для Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        DispatcherTimer countdownTimer;

        public Window1()
        {
            InitializeComponent();
        }

        public void Update()
        {
            MainWindow obj = Owner as MainWindow;
            if (obj != null)
            {
                CheckBox1.IsChecked = obj.uslPereriv;

                // Выставление Combobox1_1

                for (int i = 0; i < Combobox1_1.Items.Count; i++)
                {
                    // An item matches when the first space-separated word of its text equals the
                    // setting. If nothing matches, the selection is left as it was.
                    if ((Combobox1_1.Items[i] as ComboBoxItem).Content.ToString().Split(' ')[0] == obj.timePereriv.ToString())
                    {
                        Combobox1_1.SelectedIndex = i;
                        break;
                    }
                }

                // Выставление Combobox1_2

                for (int i = 0; i < Combobox1_2.Items.Count; i++)
                {
                    if ((Combobox1_2.Items[i] as ComboBoxItem).Content.ToString().Split(' ')[0] == obj.timePererivTime.ToString())
                    {
                        Combobox1_2.SelectedIndex = i;
                        break;
                    }
                }
                
                CheckBox3.IsChecked = obj.uslKorPereriv;

                // Выставление Combobox3_1

                for (int i = 0; i < Combobox3_1.Items.Count; i++)
                {
                    if ((Combobox3_1.Items[i] as ComboBoxItem).Content.ToString().Split(' ')[0] == obj.timeKorPereriv.ToString())
                    {
                        Combobox3_1.SelectedIndex = i;
                        break;
                    }
                }

                // Выставление Combobox3_2

                for (int i = 0; i < Combobox3_2.Items.Count; i++)
                {
                    if ((Combobox3_2.Items[i] as ComboBoxItem).Content.ToString().Split(' ')[0] == obj.timeKorPererivTime.ToString())
                    {
                        Combobox3_2.SelectedIndex = i;
                        break;
                    }
                }

                CheckBox2.IsChecked = obj.uslNapominaniePereriv;

                // Выставление Combobox2_1

                for (int i = 0; i < Combobox2_1.Items.Count; i++)
                {
                    if ((Combobox2_1.Items[i] as ComboBoxItem).Content.ToString().Split(' ')[0] == obj.timeNapominaniePereriv.ToString())
                    {
                        Combobox2_1.SelectedIndex = i;
                        break;
                    }
                }

                // Выставление панды

                if (obj.typePanda == 1)
                    Radio1.IsChecked = true;
                else if (obj.typePanda == 2)
                    Radio2.IsChecked = true;
            }

            StartTimer(obj);
        }

        private void StartTimer(MainWindow obj)
        {
            if (!obj.timerStopPeriod)
            {
                if (obj.uslPereriv || obj.uslKorPereriv)
                {
                    TimeTillPereriv1Check(obj);
                    
                    // This first tick fills in the text at once instead of a second later.
                    CountdownTimer_Tick(null, null);
                    // The previous timer is stopped before being replaced, so only one ticks.
                    if (countdownTimer != null)
                        countdownTimer.Stop();

                    countdownTimer = new DispatcherTimer();
                    countdownTimer.Interval = new TimeSpan(0, 0, 1);
                    countdownTimer.Tick += CountdownTimer_Tick;
                    countdownTimer.Start();
                    return;
                }
            }

            TimeTillPereriv1.Text = "";
            TimeTillPereriv.Text = "Статус: Отключено";
        }

        private void TimeTillPereriv1Check(MainWindow obj)
        {
            // The break is long when long breaks are on and the step counter plus the short
            // interval reaches the long interval, or when only long breaks are on. Example:
            // stepTime 40, short 20, long 60 gives 60 >= 60, so long.
            if ((obj.uslPereriv && (obj.stepTime + obj.timeKorPereriv >= obj.timePereriv)) || (!obj.uslKorPereriv && obj.uslPereriv))
                TimeTillPereriv1.Text = "Перерыв будет большой.";
            else if (obj.uslKorPereriv)
                TimeTillPereriv1.Text = "Перерыв будет короткий.";
            else
                TimeTillPereriv1.Text = "";
        }

        private void CountdownTimer_Tick(object sender, EventArgs e)
        {
            MainWindow obj = Owner as MainWindow;
            if (!obj.timerStopPeriod)
            {
                if (obj.uslPereriv || obj.uslKorPereriv)
                {
                    DateTime res = DateTime.Now;
                    // With short breaks on, the target is the last break plus the short interval;
                    // otherwise it is the last break plus the long interval.
                    if (obj.uslKorPereriv)
                        res = obj.datePererivLast.AddMinutes(obj.timeKorPereriv);
                    else if (obj.uslPereriv)
                        res = obj.datePererivLast.AddMinutes(obj.timePereriv);

                    TimeSpan dt2 = res.Subtract(DateTime.Now);
                    // Only the hour, minute and second parts are shown; whole days are dropped.
                    int hours = dt2.Hours;
                    int minutes = dt2.Minutes;
                    int seconds = dt2.Seconds;

                    // Single-digit parts get a leading zero, so 1 h 5 min 9 s shows as "01:05:09".
                    TimeTillPereriv.Text = "Cледующий перерыв через: " + ((hours.ToString().Length >= 2 ? hours.ToString() : "0" + hours.ToString()) + ":" + (minutes.ToString().Length >= 2 ? minutes.ToString() : "0" + minutes.ToString()) + ":" + (seconds.ToString().Length >= 2 ? seconds.ToString() : "0" + seconds.ToString()));
                    
                    TimeTillPereriv1Check(obj);
                    return;
                }
            }
            
            TimeTillPereriv.Text = "Статус: Отключено";
            TimeTillPereriv1.Text = "";
        }

        public void Save()
        {
            var obj = Owner as MainWindow;

            obj.uslPereriv = (bool)CheckBox1.IsChecked;
            obj.timePereriv = Convert.ToDouble((Combobox1_1.SelectedValue as ComboBoxItem).Content.ToString().Split(' ')[0]);
            obj.timePererivTime = Convert.ToDouble((Combobox1_2.SelectedValue as ComboBoxItem).Content.ToString().Split(' ')[0]);

            obj.uslKorPereriv = (bool)CheckBox3.IsChecked;
            obj.timeKorPereriv = Convert.ToDouble((Combobox3_1.SelectedValue as ComboBoxItem).Content.ToString().Split(' ')[0]);
            obj.timeKorPererivTime = Convert.ToDouble((Combobox3_2.SelectedValue as ComboBoxItem).Content.ToString().Split(' ')[0]);

            obj.uslNapominaniePereriv = (bool)CheckBox2.IsChecked;
            obj.timeNapominaniePereriv = Convert.ToDouble((Combobox2_1.SelectedValue as ComboBoxItem).Content.ToString().Split(' ')[0]);

            if (Radio1.IsChecked == true)
                obj.typePanda = 1;
            else if(Radio2.IsChecked == true)
                obj.typePanda = 2;

            // Both timers stop before the counter is reset and timerStart runs, so none from the
            // old settings keeps going alongside the restart.
            if (obj.mainTimerPereriv != null)
                obj.mainTimerPereriv.Stop();
            if (obj.mainTimerPererivNapominanie != null)
                obj.mainTimerPererivNapominanie.Stop();

            obj.stepTime = 0;
            obj.timerStart();
            
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\PandaRelax";
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            
            path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\PandaRelax\\bik.big";

            // FileMode.Create overwrites any earlier file. Text uses code page 1251.
            StreamWriter sw = new StreamWriter(new FileStream(path, FileMode.Create, FileAccess.Write), Encoding.GetEncoding(1251));

            // There are nine pipe-separated fields in this order. Flags are written as 1 or 0,
            // numbers use the current culture, and typePanda comes last.
            string res = (obj.uslPereriv ? "1" : "0") + "|" +
                         obj.timePereriv.ToString() + "|" +
                         obj.timePererivTime.ToString() + "|" +

                         (obj.uslKorPereriv ? "1" : "0") + "|" +
                         obj.timeKorPereriv.ToString() + "|" +
                         obj.timeKorPererivTime.ToString() + "|" +

                         (obj.uslNapominaniePereriv ? "1" : "0") + "|" +
                         obj.timeNapominaniePereriv.ToString() + "|" +
                         obj.typePanda;


            
            sw.Write(res);
            sw.Close();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            // Marking the event handled stops WPF from also navigating to the link.
            e.Handled = true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Save();
            // Update reloads the controls from the saved values and restarts the countdown.
            Update();
            (Owner as MainWindow).UpdateImage();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            MainWindow mw = (Owner as MainWindow);
            if (!mw.uslKorPereriv)
            {
                // The flag is on only for this call and then restored, so the saved short-break
                // setting stays off.
                mw.uslKorPereriv = true;
                mw.StartPereriv(false);
                mw.uslKorPereriv = false;
            }
            else
            {
                // timerStart sees stepTime raised by the short interval, then the value is
                // restored. Example: stepTime 10 and short 5 means timerStart sees 15 and 10
                // remains afterwards.
                mw.stepTime += (int)mw.timeKorPereriv;
                
                mw.timerStart();
                mw.stepTime -= (int)mw.timeKorPereriv;
                mw.StartPereriv(false);
            }


            StartTimer(mw);
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            MainWindow mw = (Owner as MainWindow);

            if (!mw.uslPereriv)
            {
                // The flag is on only for this call and then restored, so the saved long-break
                // setting stays off.
                mw.uslPereriv = true;
                mw.StartPereriv(true);
                mw.uslPereriv = false;
            }
            else
            {
                mw.StartPereriv(true);
            }
            
            StartTimer(mw);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (countdownTimer != null)
            {
                countdownTimer.Stop();
            }

            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\PandaRelax";
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            
            path += "\\bik.big";

            // Closing writes settings only when no file exists yet, so an existing file is left
            // untouched.
            if (!File.Exists(path))
            {
                Save();
            }
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            Save();
            (Owner as MainWindow).UpdateImage();
            Close();
        }
    }
}
