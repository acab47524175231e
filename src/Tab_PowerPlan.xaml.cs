/*
 * Shows power-usage statistics for the current day, week and month, and lets the user pick one of
 * three power schemes. The constructor hands the XAML panels and axis text blocks to
 * SettingPowerPlan and to static fields, then starts a timer aligned to five-minute marks. Each
 * tick saves data through SettingPowerPlan.SavePowerPlan and, at midnight, refreshes the titles on
 * the UI thread. The three scheme radio buttons share one click handler that raises the tunnelling
 * ChangeValueEvent and switches the scheme only if it differs from the one in force. Setting
 * IsApplyPowerPlan to true records the current scheme, and setting it to false re-applies that
 * recorded scheme, so the true call has to come first.
 */
namespace ZenraTix {
    using System;
    using System.Globalization;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Tab_PowerPlan.xaml 的互動邏輯
    /// </summary>
    public partial class Tab_PowerPlan : UserControl, Tab_BasicInterface
    {
        /// <summary>
        /// The implicit values 0 to 9, in declaration order, are compared with the int returned by
        /// CECO.GetDefaultPowerScheme, so reordering or inserting members changes which scheme each
        /// comparison matches.
        /// </summary>
        public enum ECOModes
        {
            ECO_GAMMING,
            ECO_MOVIE,
            ECO_PRESENTATION,
            ECO_OFFICE,
            ECO_TURBOBATTERY,
            ECO_DISABLE,
            BALANCED,
            HIGH_PERFORMANCE,
            SAVING,
            MIVOLIX_UTILITY
        }

        #region BasicInterface Member

        /// <summary>
        /// Maps the interface event onto the routed event, so handlers attached through
        /// Tab_BasicInterface receive the ChangeValueEvent raised on every radio-button click.
        /// </summary>
        event RoutedEventHandler Tab_BasicInterface.ChangeValueEvent
        {
            add { AddHandler(ChangeValueEvent, value); }
            remove { RemoveHandler(ChangeValueEvent, value); }
        }
        #endregion BasicInterface Member
        #region Class Statistics Power Plan
        /// <summary>
        /// These maxima and label fields are static so the static setters below can reach them;
        /// they point at the text blocks of whichever instance last ran setPowerPlan.
        /// </summary>
        private static double dailyMax = 30000;
        private static TextBlock dailyTB1;
        private static TextBlock dailyTB2;
        private static TextBlock dailyTB3;
        private static TextBlock dailyTB4;

        private static double weekMax = 160000;
        private static TextBlock weekTB1;
        private static TextBlock weekTB2;
        private static TextBlock weekTB3;
        private static TextBlock weekTB4;

        private static double monthlyMax = 160000;
        private static TextBlock monthlyTB1;
        private static TextBlock monthlyTB2;
        private static TextBlock monthlyTB3;
        private static TextBlock monthlyTB4;

        public static readonly RoutedEvent ChangeValueEvent;

        /// <summary>
        /// Registers the routed event once for the type, with tunnel routing and the interface as
        /// owner type.
        /// </summary>
        static Tab_PowerPlan()
        {
            if (ChangeValueEvent == null)
            {
                Tab_PowerPlan.ChangeValueEvent = EventManager.RegisterRoutedEvent("Tab_PowerPlan", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(Tab_BasicInterface));
            }
        }

        /// <summary>
        /// The value divided by 400 gives one axis step, and the four labels from top to bottom
        /// show 4, 3, 2 and 1 steps; for example 120000 gives a step of 300 and labels 1200, 900,
        /// 600, 300. setPowerPlan must have run first so the text blocks are set.
        /// </summary>
        public static double DailyMax
        {
            set
            {
                dailyMax = value / 400;
                dailyTB1.Text = (dailyMax * 4).ToString();
                dailyTB2.Text = (dailyMax * 3).ToString();
                dailyTB3.Text = (dailyMax * 2).ToString();
                dailyTB4.Text = (dailyMax).ToString();
            }
        }

        /// <summary>
        /// Uses a divisor of 10000, so 200000 gives a step of 20 and labels 80, 60, 40, 20;
        /// ToString follows the current culture, so fractional steps use the local decimal
        /// separator.
        /// </summary>
        public static double WeekMax
        {
            set
            {
                weekMax = value / 10000;
                weekTB1.Text = (weekMax * 4).ToString();
                weekTB2.Text = (weekMax * 3).ToString();
                weekTB3.Text = (weekMax * 2).ToString();
                weekTB4.Text = (weekMax).ToString();
            }
        }

        /// <summary>
        /// Same scaling as WeekMax, with the divisor of 10000 and the four labels at 4, 3, 2 and 1
        /// steps.
        /// </summary>
        public static double MonthlyMax
        {
            set
            {
                monthlyMax = value / 10000;
                monthlyTB1.Text = (monthlyMax * 4).ToString();
                monthlyTB2.Text = (monthlyMax * 3).ToString();
                monthlyTB3.Text = (monthlyMax * 2).ToString();
                monthlyTB4.Text = (monthlyMax).ToString();
            }
        }
        #endregion

        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, so any UI work in its
        /// handler has to go through the Dispatcher.
        /// </summary>
        private System.Timers.Timer AlarmClock = new System.Timers.Timer();
        /// <summary>
        /// Holds the scheme recorded when IsApplyPowerPlan was last set true or PowerSchemeChange
        /// last ran; it stays BALANCED until one of them reads it.
        /// </summary>
        private int m_currentPowerSceme = (int)ECOModes.BALANCED;
        private bool isApplyPowerPlan = false;
        public Tab_PowerPlan()
        {
            this.InitializeComponent();
            this.setPowerPlan();

            // Milliseconds until the next five-minute mark: at 10:07:20 this is ((5 - 2) * 60 -
            // 20) * 1000 = 160000. On an exact mark it gives a full 300 s, and the smallest result
            // is 1 s, so the interval never reaches zero.
            this.AlarmClock.Interval = ((5 - System.DateTime.Now.Minute % 5) * 60 - System.DateTime.Now.Second) * 1000;
            this.AlarmClock.Elapsed += this.AlarmClock_Elapsed;
            this.Loaded += this.Tab_PowerPlan_Loaded;

            // Starts the countdown; the titles are then filled by the overload that does not reset
            // any stored data.
            this.AlarmClock.Enabled = true;
            this.reSetTitle(true);

            // All three buttons share one handler, which tells them apart by the sender's Name.
            uxPowerSaverRB.Click += uxPowerSaverRB_Click;
            uxBalanceRB.Click += uxPowerSaverRB_Click;
            uxHighPerformaceRB.Click += uxPowerSaverRB_Click;
        }

        /// <summary>
        /// Reloads today's data, then recomputes the interval for the new clock; switching Enabled
        /// off and on restarts the countdown from that interval. The titles are rewritten without
        /// triggering the SettingPowerPlan reset methods.
        /// </summary>
        public void userChangeSystemTime()
        {
            SettingPowerPlan.Load(DateTime.Today);
            this.AlarmClock.Interval = ((5 - System.DateTime.Now.Minute % 5) * 60 - System.DateTime.Now.Second) * 1000;
            this.AlarmClock.Enabled = false;
            this.AlarmClock.Enabled = true;
            this.reSetTitle(true);
        }

        /// <summary>
        /// If the scheme query throws, the previously recorded value is kept. Only BALANCED,
        /// HIGH_PERFORMANCE and SAVING have a radio button; any other value, such as an ECO mode,
        /// leaves all three unchecked.
        /// </summary>
        public void PowerSchemeChange()
        {
            try
            {//Initial Value.
                this.m_currentPowerSceme = MSIECO.CECO.GetDefaultPowerScheme();
            }
            catch
            { }
            switch (this.m_currentPowerSceme)
            {
                case (int)ECOModes.BALANCED:
                    this.uxBalanceRB.IsChecked = true;
                    break;
                case (int)ECOModes.HIGH_PERFORMANCE:
                    this.uxHighPerformaceRB.IsChecked = true;
                    break;
                case (int)ECOModes.SAVING:
                    this.uxPowerSaverRB.IsChecked = true;
                    break;
                default:
                    this.uxBalanceRB.IsChecked = false;
                    this.uxHighPerformaceRB.IsChecked = false;
                    this.uxPowerSaverRB.IsChecked = false;
                    break;
            }
        }

        /// <summary>
        /// Runs on every Loaded, so each time the control is shown it opens on the first tab and
        /// re-syncs the radio buttons with the scheme actually in force.
        /// </summary>
        private void Tab_PowerPlan_Loaded(object sender, RoutedEventArgs e)
        {
            this.uxPowerPlanTC.SelectedIndex = 0;
            this.PowerSchemeChange();
        }

        private void uxPowerSaverRB_Click(object sender, RoutedEventArgs e)
        {
            // The routed event goes out before the scheme changes, and on every click, even when
            // the clicked scheme is already active.
            RoutedEventArgs newEventArgs = new RoutedEventArgs();
            newEventArgs.RoutedEvent = ChangeValueEvent;
            RaiseEvent(newEventArgs);

            // Only the three radio buttons are subscribed, so the sender always casts and its name
            // matches one of the cases.
            string strName = (sender as RadioButton).Name;
            switch (strName)
            {
                case "uxPowerSaverRB":
                    {
                        // Re-reading the live scheme skips a redundant set when the clicked scheme
                        // is already in force; m_currentPowerSceme is not updated here.
                        if (MSIECO.CECO.GetDefaultPowerScheme() != (int)ECOModes.SAVING)
                        {
                            MSIECO.CECO.SetECOPowerScheme(MSIECO.CECO.EnumECOPS.SAVING);
                        }
                    }
                    break;

                case "uxBalanceRB":
                    {
                        if (MSIECO.CECO.GetDefaultPowerScheme() != (int)ECOModes.BALANCED)
                        {
                            MSIECO.CECO.SetECOPowerScheme(MSIECO.CECO.EnumECOPS.BALANCED);
                        }
                    }
                    break;
                case "uxHighPerformaceRB":
                    {
                        if (MSIECO.CECO.GetDefaultPowerScheme() != (int)ECOModes.HIGH_PERFORMANCE)
                        {
                            MSIECO.CECO.SetECOPowerScheme(MSIECO.CECO.EnumECOPS.HIGH_PERFORMANCE);
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        private void AlarmClock_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Disabling, setting the new interval and re-enabling re-aligns each tick to the next
            // five-minute mark, so drift does not build up; a tick at 10:10:01 schedules 299 s,
            // which lands on 10:15:00.
            this.AlarmClock.Enabled = false;
            this.AlarmClock.Interval = ((5 - System.DateTime.Now.Minute % 5) * 60 - System.DateTime.Now.Second) * 1000;
            this.AlarmClock.Enabled = true;
            SettingPowerPlan.SavePowerPlan();
            // Because ticks aim at five-minute marks, the tick for 00:00 satisfies this test; the
            // title refresh is marshalled to the UI thread since the text blocks belong to it.
            if (System.DateTime.Now.Hour == 0 && System.DateTime.Now.Minute == 0)
            {//New Day
                this.Dispatcher.Invoke(
                    () =>
                    {
                        this.reSetTitle();
                    });
            }
        }

        /// <summary>
        /// Compares each freshly computed title with the one on screen and calls the matching
        /// SettingPowerPlan reset only when it differs. A new day resets the hours; a Sunday also
        /// starts a new week; the first of a month also resets the month.
        /// </summary>
        private void reSetTitle()
        {
            //Today
            string strToday = DateTime.Now.ToString("dddd,dd MMMM yyyy", CultureInfo.InvariantCulture);
            if (strToday != this.uxDailyDay.Text)
            {
                this.uxDailyDay.Text = strToday;
                SettingPowerPlan.resetHours();
            }

            //This week
            string strWeek = getWeekTitle();
            if (strWeek != this.uxWeekDay.Text)
            {
                this.uxWeekDay.Text = strWeek;
                SettingPowerPlan.resetWeek();
            }

            //This Month
            this.month28.Visibility = Visibility.Hidden;
            this.month29.Visibility = Visibility.Hidden;
            this.month30.Visibility = Visibility.Hidden;
            this.month31.Visibility = Visibility.Hidden;
            // Exactly one of the four month layouts is made visible, chosen by the day count of
            // the current month; a leap-year February shows month29.
            switch (DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month))
            {
                case 28:
                    this.month28.Visibility = Visibility.Visible;
                    break;
                case 29:
                    this.month29.Visibility = Visibility.Visible;
                    break;
                case 30:
                    this.month30.Visibility = Visibility.Visible;
                    break;
                case 31:
                    this.month31.Visibility = Visibility.Visible;
                    break;
            }

            // The month title uses the invariant culture, so its text and the comparison do not
            // depend on the user's locale.
            strToday = DateTime.Now.ToString("MMMM yyyy", CultureInfo.InvariantCulture);
            if (this.uxMonthDay.Text != strToday)
            {
                this.uxMonthDay.Text = strToday;
                SettingPowerPlan.resetMonth();
            }
        }

        /// <summary>
        /// Writes all titles unconditionally and never calls the SettingPowerPlan reset methods, so
        /// data loaded for the current period is kept. It is used at construction and after a
        /// system clock change.
        /// </summary>
        private void reSetTitle(bool isLoad)
        {
            //Today
            this.uxDailyDay.Text = DateTime.Now.ToString("dddd,dd MMMM yyyy", CultureInfo.InvariantCulture);

            //This week
            this.uxWeekDay.Text = getWeekTitle();

            //This Month
            this.month28.Visibility = Visibility.Hidden;
            this.month29.Visibility = Visibility.Hidden;
            this.month30.Visibility = Visibility.Hidden;
            this.month31.Visibility = Visibility.Hidden;
            switch (DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month))
            {
                case 28:
                    this.month28.Visibility = Visibility.Visible;
                    break;
                case 29:
                    this.month29.Visibility = Visibility.Visible;
                    break;
                case 30:
                    this.month30.Visibility = Visibility.Visible;
                    break;
                case 31:
                    this.month31.Visibility = Visibility.Visible;
                    break;
            }
            this.uxMonthDay.Text = DateTime.Now.ToString("MMMM yyyy", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The title of the current Sunday-to-Saturday week, as "yyyy/MM/dd-yyyy/MM/dd".
        /// </summary>
        private static string getWeekTitle()
        {
            // Finds the Sunday on or before today and the Saturday on or after it; ends that fall
            // in another year are clipped to 1 January or 31 December, so a week spanning New Year
            // is shown only up to the year boundary.
            DateTime startweek = getWeekUpOfDate(DateTime.Now, DayOfWeek.Sunday);
            DateTime endweek = getWeekUpOfDate(DateTime.Now, DayOfWeek.Saturday);
            if (endweek.Year != DateTime.Now.Year)
            {
                endweek = new DateTime(DateTime.Now.Year, 12, 31);
            }
            if (startweek.Year != DateTime.Now.Year)
            {
                startweek = new DateTime(DateTime.Now.Year, 1, 1);
            }
            return startweek.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture) + "-" + endweek.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Adds 7 * Number - current + target days. For a Wednesday (3) with Number 0, Sunday (0)
        /// gives -3 days and Saturday (6) gives +3. When the day already matches, both branches
        /// give the same offset. The time of day is carried along, but callers format only the
        /// date.
        /// </summary>
        private static DateTime getWeekUpOfDate(DateTime dt, DayOfWeek weekday, int Number = 0)
        {
            int dayOfWeek = (int)weekday;
            int currentDayOfWeek = (int)dt.DayOfWeek;
            if (currentDayOfWeek != dayOfWeek)
                return dt.AddDays(7 * Number - currentDayOfWeek + dayOfWeek);
            else
                return dt.AddDays(7 * Number);
        }

        /// <summary>
        /// Public entry point that lets outside callers trigger the same save the timer performs.
        /// </summary>
        public void AlarmClock_Hour()
        {
            SettingPowerPlan.SavePowerPlan();
        }

        /// <summary>
        /// Saves first so current figures are stored, then rebinds the panels and reloads today's
        /// data.
        /// </summary>
        public void ResetPowerPlan()
        {
            SettingPowerPlan.SavePowerPlan();
            this.setPowerPlan();
        }

        /// <summary>
        /// Must run before the static DailyMax, WeekMax or MonthlyMax setters are used, because
        /// those write to the text blocks assigned here; the panels are handed over before Load
        /// runs.
        /// </summary>
        private void setPowerPlan()
        {
            SettingPowerPlan.DailyStackPanel = this.uxDailySP;
            SettingPowerPlan.RealTimeStackPane = this.uxRealTimeSP;
            SettingPowerPlan.WeekStackPanel = this.uxWeekSP;
            SettingPowerPlan.MonthStackPanel = this.uxMonthSP;
            dailyTB1 = this.daily1;
            dailyTB2 = this.daily2;
            dailyTB3 = this.daily3;
            dailyTB4 = this.daily4;

            weekTB1 = this.week1;
            weekTB2 = this.week2;
            weekTB3 = this.week3;
            weekTB4 = this.week4;

            monthlyTB1 = this.month1;
            monthlyTB2 = this.month2;
            monthlyTB3 = this.month3;
            monthlyTB4 = this.month4;
            SettingPowerPlan.Load(DateTime.Today);
        }

        public bool IsApplyPowerPlan
        {
            get
            {
                return this.isApplyPowerPlan;
            }

            set
            {
                this.isApplyPowerPlan = value;
                // Re-applies the recorded scheme. ECO modes are only set; the three standard
                // schemes also check their radio button, with its Click handler detached so
                // uxPowerSaverRB_Click does not run during the programmatic update.
                if (!this.isApplyPowerPlan)
                {
                    switch (m_currentPowerSceme)
                    {
                        case (int)ECOModes.ECO_GAMMING:
                            MSIECO.CECO.SetECOPowerScheme(MSIECO.CECO.EnumECOPS.ECO_GAMMING);
                            break;
                        case (int)ECOModes.ECO_MOVIE:
                            MSIECO.CECO.SetECOPowerScheme(MSIECO.CECO.EnumECOPS.ECO_MOVIE);
                            break;
                        case (int)ECOModes.ECO_PRESENTATION:
                            MSIECO.CECO.SetECOPowerScheme(MSIECO.CECO.EnumECOPS.ECO_PRESENTATION);
                            break;
                        case (int)ECOModes.ECO_OFFICE:
                            MSIECO.CECO.SetECOPowerScheme(MSIECO.CECO.EnumECOPS.ECO_OFFICE);
                            break;
                        case (int)ECOModes.ECO_TURBOBATTERY:
                            MSIECO.CECO.SetECOPowerScheme(MSIECO.CECO.EnumECOPS.ECO_TURBOBATTERY);
                            break;
                        case (int)ECOModes.ECO_DISABLE:
                            MSIECO.CECO.SetECOPowerScheme(MSIECO.CECO.EnumECOPS.ECO_DISABLE);
                            break;
                        case (int)ECOModes.BALANCED:
                            this.uxBalanceRB.Click -= uxPowerSaverRB_Click;
                            MSIECO.CECO.SetECOPowerScheme(MSIECO.CECO.EnumECOPS.BALANCED);
                            this.uxBalanceRB.IsChecked = true;
                            this.uxBalanceRB.Click += uxPowerSaverRB_Click;
                            break;
                        case (int)ECOModes.HIGH_PERFORMANCE:
                            this.uxHighPerformaceRB.Click -= uxPowerSaverRB_Click;
                            MSIECO.CECO.SetECOPowerScheme(MSIECO.CECO.EnumECOPS.HIGH_PERFORMANCE);
                            this.uxHighPerformaceRB.IsChecked = true;
                            this.uxHighPerformaceRB.Click += uxPowerSaverRB_Click;
                            break;
                        case (int)ECOModes.SAVING:
                            this.uxPowerSaverRB.Click -= uxPowerSaverRB_Click;
                            MSIECO.CECO.SetECOPowerScheme(MSIECO.CECO.EnumECOPS.SAVING);
                            this.uxPowerSaverRB.IsChecked = true;
                            this.uxPowerSaverRB.Click += uxPowerSaverRB_Click;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // Records the scheme in force so a later false can restore it; unlike
                    // PowerSchemeChange, an exception from this query propagates to the caller.
                    this.m_currentPowerSceme = MSIECO.CECO.GetDefaultPowerScheme();
                }
            }
        }
    }
}
