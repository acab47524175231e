/*
 * Edits five peak-shift schedule profiles and moves them between the on-screen controls and the
 * shared Settings.Default store. The constructor wires each control of each profile to small
 * handlers that raise the ChangeValueEvent routed event, but only while this control is loaded and
 * visible. It also adds LostFocus checks that keep each profile's stop date and time from falling
 * before its start. Selector buttons and mutually exclusive sliders choose which profile grid is
 * shown, and they are matched by child index across three panels. Setting IsApplyPowerPlan to true
 * copies the controls into the settings and saves them; setting it to false reloads the controls
 * from the settings, which the constructor also does once at its end.
 */
using ZenraTix.Properties;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ZenraTix
{
    /// <summary>
    /// Interaction logic for Tab_PeakShift.xaml
    /// </summary>
    public partial class Tab_PeakShift : UserControl, Tab_BasicInterface
    {
        /// <summary>
        /// Builds the control in a fixed order: XAML controls first, then event wiring, then
        /// loading the saved values. The load comes last, after the change handlers are attached.
        /// Each of those handlers tests IsLoaded and IsVisible, and both are false during
        /// construction. So filling the controls here raises no ChangeValueEvent, and the slider
        /// handler does not zero the other sliders while saved values are written.
        /// </summary>
        public Tab_PeakShift()
        {
            // Must run before anything else in the constructor, because every later line reads
            // named controls that the XAML creates.
            InitializeComponent();

            // Loaded fires after the constructor has returned, so Tab_PeakShift_Loaded runs after
            // LoadingUserSavedSetting. Its button and grid states therefore override the enabled
            // states read from the saved Active flags.
            this.Loaded += new RoutedEventHandler(Tab_PeakShift_Loaded);//Sun 24/Jul/2016 Tab2

            #region パーク削減スケジュール1 项件加载
            // The foreach casts every child of uxShiftProfileGrid to Button, so that panel may
            // hold only buttons. Their order must match the grids in uxPeackAllGrid and the
            // sliders in uxShiftProfileGrid1, because btn_Click and the slider handler pair them
            // by child index.
            foreach (Button item in uxShiftProfileGrid.Children)//20160722
            {
                // Each selector button shares one handler, which finds the clicked button through
                // sender and its position in the panel.
                item.Click += new RoutedEventHandler(btn_Click);
            }

            // All five sliders share one handler, which tells them apart by sender. A user change
            // to any slider zeroes the other four and selects the profile at the same index.
            this.uxFirstProfileSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(uxFirstProfileSlider_ValueChanged);//20160909
            this.uxSecondProfileSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(uxFirstProfileSlider_ValueChanged);
            this.uxThirdProfileSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(uxFirstProfileSlider_ValueChanged);
            this.uxFourProfileSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(uxFirstProfileSlider_ValueChanged);
            this.uxFiveProfileSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(uxFirstProfileSlider_ValueChanged);

            // The remaining profile 1 attachments only forward edits. The name, the level text,
            // the weekday checkboxes, the two schedule radio buttons, both date pickers and the
            // hour and minute boxes all end in a ChangeValueEvent.
            this.uxProfileName.TextChanged += new TextChangedEventHandler(uxProfileName_TextChanged);//20160919
            // Listens to the inner text box of the level control, so any text change there counts
            // as an edit, including partial input while typing.
            this.uxSwitchLeval.uxValueTextBox.TextChanged += new TextChangedEventHandler(uxValueTextBox_TextChanged);//20160919 
            // Checkboxes are watched through Click. Click is raised by user clicks but not when
            // IsChecked is assigned in code, so the load methods can set the days without raising
            // ChangeValueEvent from these boxes.
            this.uxSundayCheckBox.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919 
            this.uxMondayCheckBox.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919
            this.uxTuesdayCheckBox.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919
            this.uxWednesdayCheckBox.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919
            this.uxThursdayCheckBox.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919
            this.uxFridayCheckBox.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919
            this.uxSaturdayCheckBox.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919
            // Both radio buttons share the checkbox-style Click forwarding. Changing IsChecked
            // from the load methods therefore stays silent here as well.
            this.uxEverydayRadioBtn.Click += new RoutedEventHandler(uxEverydayRadioBtn_Click);//20160919
            this.uxSettableRadioBtn.Click += new RoutedEventHandler(uxEverydayRadioBtn_Click);//20160919
            // Start and stop pickers of a profile forward SelectedDateChanged through one handler.
            // The ordering check between the two dates is separate and runs on LostFocus instead.
            this.uxStopDate.SelectedDateChanged += new EventHandler<SelectionChangedEventArgs>(uxStopDate_SelectedDateChanged);//20160920
            this.uxStartDate.SelectedDateChanged += new EventHandler<SelectionChangedEventArgs>(uxStopDate_SelectedDateChanged);//20160920
            // Hour and minute boxes are watched separately, so typing a two-digit hour raises
            // TextChanged, and with it ChangeValueEvent, once per keystroke.
            this.uxStartTime.uxHourTB.TextChanged += new TextChangedEventHandler(uxHourTB_TextChanged);//20160920
            this.uxStopTime.uxHourTB.TextChanged += new TextChangedEventHandler(uxHourTB_TextChanged);//20160920
            this.uxStartTime.uxMinTB.TextChanged += new TextChangedEventHandler(uxHourTB_TextChanged);//20160920
            this.uxStopTime.uxMinTB.TextChanged += new TextChangedEventHandler(uxHourTB_TextChanged);//20160920

            #endregion

            #region パーク削減スケジュール2
            //設定名
            this.uxProfileName1.TextChanged += new TextChangedEventHandler(uxProfileName_TextChanged);//20160919
            // Profiles 2 to 5 repeat the profile 1 wiring with controls suffixed 1 to 4. The
            // forwarding handlers ignore sender, so edits in every profile feed the same
            // ChangeValueEvent.
            this.uxSwitchLeval1.uxValueTextBox.TextChanged += new TextChangedEventHandler(uxValueTextBox_TextChanged);//20160919 
            this.uxSundayCheckBox1.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919 
            this.uxMondayCheckBox1.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919
            this.uxTuesdayCheckBox1.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919
            this.uxWednesdayCheckBox1.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919
            this.uxThursdayCheckBox1.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919
            this.uxFridayCheckBox1.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919
            this.uxSaturdayCheckBox1.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919
            this.uxEverydayRadioBtn1.Click += new RoutedEventHandler(uxEverydayRadioBtn_Click);//20160919
            this.uxSettableRadioBtn1.Click += new RoutedEventHandler(uxEverydayRadioBtn_Click);//20160919
            // As for profile 1, these pickers only report changes; their order is checked by
            // uxStopDate1_LostFocus.
            this.uxStopDate1.SelectedDateChanged += new EventHandler<SelectionChangedEventArgs>(uxStopDate_SelectedDateChanged);//20160920
            this.uxStartDate1.SelectedDateChanged += new EventHandler<SelectionChangedEventArgs>(uxStopDate_SelectedDateChanged);//20160920
            this.uxStartTime1.uxHourTB.TextChanged += new TextChangedEventHandler(uxHourTB_TextChanged);//20160920
            this.uxStopTime1.uxHourTB.TextChanged += new TextChangedEventHandler(uxHourTB_TextChanged);//20160920
            this.uxStartTime1.uxMinTB.TextChanged += new TextChangedEventHandler(uxHourTB_TextChanged);//20160920
            this.uxStopTime1.uxMinTB.TextChanged += new TextChangedEventHandler(uxHourTB_TextChanged);//20160920

            #endregion

            #region パーク削減スケジュール3
            //設定名
            this.uxProfileName2.TextChanged += new TextChangedEventHandler(uxProfileName_TextChanged);//20160919
            // Profile 3 wiring; the suffix 2 controls go to the same shared handlers as every
            // other profile.
            this.uxSwitchLeval2.uxValueTextBox.TextChanged += new TextChangedEventHandler(uxValueTextBox_TextChanged);//20160919 
            this.uxSundayCheckBox2.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919 
            this.uxMondayCheckBox2.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919
            this.uxTuesdayCheckBox2.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919
            this.uxWednesdayCheckBox2.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919
            this.uxThursdayCheckBox2.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919
            this.uxFridayCheckBox2.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919
            this.uxSaturdayCheckBox2.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919
            this.uxEverydayRadioBtn2.Click += new RoutedEventHandler(uxEverydayRadioBtn_Click);//20160919
            this.uxSettableRadioBtn2.Click += new RoutedEventHandler(uxEverydayRadioBtn_Click);//20160919
            // The profile 3 pickers forward date changes. Their ordering is checked separately by
            // uxStopDate2_LostFocus.
            this.uxStopDate2.SelectedDateChanged += new EventHandler<SelectionChangedEventArgs>(uxStopDate_SelectedDateChanged);//20160920
            this.uxStartDate2.SelectedDateChanged += new EventHandler<SelectionChangedEventArgs>(uxStopDate_SelectedDateChanged);//20160920
            this.uxStartTime2.uxHourTB.TextChanged += new TextChangedEventHandler(uxHourTB_TextChanged);//20160920
            this.uxStopTime2.uxHourTB.TextChanged += new TextChangedEventHandler(uxHourTB_TextChanged);//20160920
            this.uxStartTime2.uxMinTB.TextChanged += new TextChangedEventHandler(uxHourTB_TextChanged);//20160920
            this.uxStopTime2.uxMinTB.TextChanged += new TextChangedEventHandler(uxHourTB_TextChanged);//20160920

            #endregion
            #region パーク削減スケジュール4
            //設定名
            this.uxProfileName3.TextChanged += new TextChangedEventHandler(uxProfileName_TextChanged);//20160919
            // Profile 4 wiring, with the suffix 3 controls.
            this.uxSwitchLeval3.uxValueTextBox.TextChanged += new TextChangedEventHandler(uxValueTextBox_TextChanged);//20160919 
            this.uxSundayCheckBox3.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919 
            this.uxMondayCheckBox3.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919
            this.uxTuesdayCheckBox3.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919
            this.uxWednesdayCheckBox3.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919
            this.uxThursdayCheckBox3.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919
            this.uxFridayCheckBox3.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919
            this.uxSaturdayCheckBox3.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919
            this.uxEverydayRadioBtn3.Click += new RoutedEventHandler(uxEverydayRadioBtn_Click);//20160919
            this.uxSettableRadioBtn3.Click += new RoutedEventHandler(uxEverydayRadioBtn_Click);//20160919
            this.uxStopDate3.SelectedDateChanged += new EventHandler<SelectionChangedEventArgs>(uxStopDate_SelectedDateChanged);//20160920
            this.uxStartDate3.SelectedDateChanged += new EventHandler<SelectionChangedEventArgs>(uxStopDate_SelectedDateChanged);//20160920
            this.uxStartTime3.uxHourTB.TextChanged += new TextChangedEventHandler(uxHourTB_TextChanged);//20160920
            this.uxStopTime3.uxHourTB.TextChanged += new TextChangedEventHandler(uxHourTB_TextChanged);//20160920
            this.uxStartTime3.uxMinTB.TextChanged += new TextChangedEventHandler(uxHourTB_TextChanged);//20160920
            this.uxStopTime3.uxMinTB.TextChanged += new TextChangedEventHandler(uxHourTB_TextChanged);//20160920

            #endregion
            #region パーク削減スケジュール5
            //設定名
            this.uxProfileName4.TextChanged += new TextChangedEventHandler(uxProfileName_TextChanged);//20160919
            // Profile 5 wiring, with the suffix 4 controls. This is the last profile, which
            // ApplyUserSetting_FiveProfile and LoadUserSavedDefaultSetting_FiveProfile store and
            // read.
            this.uxSwitchLeval4.uxValueTextBox.TextChanged += new TextChangedEventHandler(uxValueTextBox_TextChanged);//20160919 
            this.uxSundayCheckBox4.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919 
            this.uxMondayCheckBox4.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919
            this.uxTuesdayCheckBox4.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919
            this.uxWednesdayCheckBox4.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919
            this.uxThursdayCheckBox4.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919
            this.uxFridayCheckBox4.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919
            this.uxSaturdayCheckBox4.Click += new RoutedEventHandler(uxSundayCheckBox_Click);//20160919
            this.uxEverydayRadioBtn4.Click += new RoutedEventHandler(uxEverydayRadioBtn_Click);//20160919
            this.uxSettableRadioBtn4.Click += new RoutedEventHandler(uxEverydayRadioBtn_Click);//20160919
            this.uxStopDate4.SelectedDateChanged += new EventHandler<SelectionChangedEventArgs>(uxStopDate_SelectedDateChanged);//20160920
            this.uxStartDate4.SelectedDateChanged += new EventHandler<SelectionChangedEventArgs>(uxStopDate_SelectedDateChanged);//20160920
            this.uxStartTime4.uxHourTB.TextChanged += new TextChangedEventHandler(uxHourTB_TextChanged);//20160920
            this.uxStopTime4.uxHourTB.TextChanged += new TextChangedEventHandler(uxHourTB_TextChanged);//20160920
            this.uxStartTime4.uxMinTB.TextChanged += new TextChangedEventHandler(uxHourTB_TextChanged);//20160920
            this.uxStopTime4.uxMinTB.TextChanged += new TextChangedEventHandler(uxHourTB_TextChanged);//20160920

            #endregion
            #region 添加LOSTFOCUS 检查室置定时和起止时间项
            // The start and stop time controls of a profile share one LostFocus handler, and it
            // uses sender to decide which of the two to revert. Each profile needs its own handler
            // because each one reads its own date pickers and time controls.
            this.uxStartTime.LostFocus += new RoutedEventHandler(UxStopTime_LostFocus);//20160912
            this.uxStopTime.LostFocus += new RoutedEventHandler(UxStopTime_LostFocus);
            this.uxStartTime1.LostFocus += new RoutedEventHandler(UxStopTime1_LostFocus);
            this.uxStopTime1.LostFocus += new RoutedEventHandler(UxStopTime1_LostFocus);
            this.uxStartTime2.LostFocus += new RoutedEventHandler(UxStopTime2_LostFocus);
            this.uxStopTime2.LostFocus += new RoutedEventHandler(UxStopTime2_LostFocus);
            this.uxStartTime3.LostFocus += new RoutedEventHandler(UxStopTime3_LostFocus);
            this.uxStopTime3.LostFocus += new RoutedEventHandler(UxStopTime3_LostFocus);
            this.uxStartTime4.LostFocus += new RoutedEventHandler(UxStopTime4_LostFocus);
            this.uxStopTime4.LostFocus += new RoutedEventHandler(UxStopTime4_LostFocus);

            // Date pickers are paired the same way: the start and stop picker of a profile share a
            // handler that reverts whichever picker was left last. These date handlers have no
            // focus-within test, unlike the time handlers.
            this.uxStopDate.LostFocus += new RoutedEventHandler(uxStopDate_LostFocus);//20160912
            this.uxStartDate.LostFocus += new RoutedEventHandler(uxStopDate_LostFocus);
            this.uxStopDate1.LostFocus += new RoutedEventHandler(uxStopDate1_LostFocus);
            this.uxStartDate1.LostFocus += new RoutedEventHandler(uxStopDate1_LostFocus);
            this.uxStopDate2.LostFocus += new RoutedEventHandler(uxStopDate2_LostFocus);
            this.uxStartDate2.LostFocus += new RoutedEventHandler(uxStopDate2_LostFocus);
            this.uxStopDate3.LostFocus += new RoutedEventHandler(uxStopDate3_LostFocus);
            this.uxStartDate3.LostFocus += new RoutedEventHandler(uxStopDate3_LostFocus);
            this.uxStopDate4.LostFocus += new RoutedEventHandler(uxStopDate4_LostFocus);
            this.uxStartDate4.LostFocus += new RoutedEventHandler(uxStopDate4_LostFocus);
            #endregion
            // Fills every control from Settings.Default. The profile loaders have no catch, so a
            // stored timing string without a colon, or with non-numeric parts, throws straight out
            // of this constructor.
            LoadingUserSavedSetting();
        }

        /// <summary>
        /// LOSTFOCUS 室置定時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UxStopTime_LostFocus(object sender, RoutedEventArgs e)
        {
            // Focus that moves between the hour and minute boxes stays inside the time control,
            // so the time is checked only once it leaves the control.
            if ((sender as UIElement).IsKeyboardFocusWithin)
            {
                return;
            }
            // The time order is checked only when both dates parse to the same value. With
            // different dates, any pair of times passes, and the date order is left to the date
            // handlers.
            try
            {
                // Convert.ToDateTime throws on empty or unparsable date text, which the catch
                // reports as the date handlers do.
                DateTime stopdate = Convert.ToDateTime(this.uxStopDate.Text);
                DateTime startdate = Convert.ToDateTime(this.uxStartDate.Text);

                if (stopdate == startdate)
                {
                    // The hour and minute text are joined with a colon, and Convert.ToDateTime
                    // reads that as today's date at the given time, so the comparison below
                    // compares times of day. Example: start 18:30 and stop 09:15 make stop earlier
                    // than start. An hour such as 25 or a non-numeric box makes the parse throw,
                    // which the catch then reports.
                    string strst = this.uxStartTime.uxHourTB.Text + ":" + this.uxStartTime.uxMinTB.Text;
                    string strstp = this.uxStopTime.uxHourTB.Text + ":" + this.uxStopTime.uxMinTB.Text;
                    DateTime st = Convert.ToDateTime(strst);

                    // Only a stop time strictly earlier than the start fails. Equal start and stop
                    // times are accepted.
                    if (DateTime.Compare(Convert.ToDateTime(strstp), st) < 0)
                    {
                        MessageBox.Show("設定時間に誤りがあります。設定時間を再確認してください。");//AddMessage

                        //20160913
                        if (sender == uxStopTime)
                        {
                            this.uxStopTime.uxHourTB.Text = this.uxStartTime.uxHourTB.Text;//20160913
                            this.uxStopTime.uxMinTB.Text = this.uxStartTime.uxMinTB.Text;//20160913
                        }
                        else
                        {
                            this.uxStartTime.uxHourTB.Text = this.uxStopTime.uxHourTB.Text;//20160913
                            this.uxStartTime.uxMinTB.Text = this.uxStopTime.uxMinTB.Text;//20160913
                        }
                        return;
                    }
                }
            }
            catch
            {
                // Any parse failure, whether of a date or of a time, ends here. It shows the date
                // message and changes no field.
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");//AddMessage
            }
        }

        /// <summary>
        /// Profile 2 copy of the time check. It compares uxStartDate1 with uxStopDate1 and reverts
        /// uxStartTime1 or uxStopTime1.
        /// </summary>
        private void UxStopTime1_LostFocus(object sender, RoutedEventArgs e)
        {
            if ((sender as UIElement).IsKeyboardFocusWithin)
            {
                return;
            }
            try
            {
                DateTime stopdate = Convert.ToDateTime(this.uxStopDate1.Text);
                DateTime startdate = Convert.ToDateTime(this.uxStartDate1.Text);

                if (stopdate == startdate)
                {
                    string strst = this.uxStartTime1.uxHourTB.Text + ":" + this.uxStartTime1.uxMinTB.Text;
                    string strstp = this.uxStopTime1.uxHourTB.Text + ":" + this.uxStopTime1.uxMinTB.Text;
                    DateTime st = Convert.ToDateTime(strst);

                    if (DateTime.Compare(Convert.ToDateTime(strstp), st) < 0)
                    {
                        MessageBox.Show("設定時間に誤りがあります。設定時間を再確認してください。");//AddMessage

                        //20160913
                        if (sender == uxStopTime1)
                        {
                            this.uxStopTime1.uxHourTB.Text = this.uxStartTime1.uxHourTB.Text;//20160913
                            this.uxStopTime1.uxMinTB.Text = this.uxStartTime1.uxMinTB.Text;//20160913
                        }
                        else
                        {
                            this.uxStartTime1.uxHourTB.Text = this.uxStopTime1.uxHourTB.Text;//20160913
                            this.uxStartTime1.uxMinTB.Text = this.uxStopTime1.uxMinTB.Text;//20160913
                        }
                        return;
                    }
                }
            }
            catch
            {
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");//AddMessage
            }
        }
        /// <summary>
        /// Profile 3 copy of the time check, working on the controls with suffix 2.
        /// </summary>
        private void UxStopTime2_LostFocus(object sender, RoutedEventArgs e)
        {
            if ((sender as UIElement).IsKeyboardFocusWithin)
            {
                return;
            }
            try
            {
                DateTime stopdate = Convert.ToDateTime(this.uxStopDate2.Text);
                DateTime startdate = Convert.ToDateTime(this.uxStartDate2.Text);

                if (stopdate == startdate)
                {
                    string strst = this.uxStartTime2.uxHourTB.Text + ":" + this.uxStartTime2.uxMinTB.Text;
                    string strstp = this.uxStopTime2.uxHourTB.Text + ":" + this.uxStopTime2.uxMinTB.Text;
                    DateTime st = Convert.ToDateTime(strst);

                    // Example: on equal dates, start 10:00 and stop 10:00 pass, while stop 09:59
                    // fails and reverts the control that was just left.
                    if (DateTime.Compare(Convert.ToDateTime(strstp), st) < 0)
                    {
                        MessageBox.Show("設定時間に誤りがあります。設定時間を再確認してください。");//AddMessage

                        //20160913
                        if (sender == uxStopTime2)
                        {
                            this.uxStopTime2.uxHourTB.Text = this.uxStartTime2.uxHourTB.Text;//20160913
                            this.uxStopTime2.uxMinTB.Text = this.uxStartTime2.uxMinTB.Text;//20160913
                        }
                        else
                        {
                            this.uxStartTime2.uxHourTB.Text = this.uxStopTime2.uxHourTB.Text;//20160913
                            this.uxStartTime2.uxMinTB.Text = this.uxStopTime2.uxMinTB.Text;//20160913
                        }
                        return;
                    }
                }
            }
            catch
            {
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");//AddMessage
            }
        }
        /// <summary>
        /// Profile 4 copy of the time check, working on the controls with suffix 3.
        /// </summary>
        private void UxStopTime3_LostFocus(object sender, RoutedEventArgs e)
        {
            if ((sender as UIElement).IsKeyboardFocusWithin)
            {
                return;
            }
            try
            {
                DateTime stopdate = Convert.ToDateTime(this.uxStopDate3.Text);
                DateTime startdate = Convert.ToDateTime(this.uxStartDate3.Text);

                if (stopdate == startdate)
                {
                    string strst = this.uxStartTime3.uxHourTB.Text + ":" + this.uxStartTime3.uxMinTB.Text;
                    string strstp = this.uxStopTime3.uxHourTB.Text + ":" + this.uxStopTime3.uxMinTB.Text;
                    DateTime st = Convert.ToDateTime(strst);

                    if (DateTime.Compare(Convert.ToDateTime(strstp), st) < 0)
                    {
                        MessageBox.Show("設定時間に誤りがあります。設定時間を再確認してください。");//AddMessage

                        //20160913
                        if (sender == uxStopTime3)
                        {
                            this.uxStopTime3.uxHourTB.Text = this.uxStartTime3.uxHourTB.Text;//20160913
                            this.uxStopTime3.uxMinTB.Text = this.uxStartTime3.uxMinTB.Text;//20160913
                        }
                        else
                        {
                            this.uxStartTime3.uxHourTB.Text = this.uxStopTime3.uxHourTB.Text;//20160913
                            this.uxStartTime3.uxMinTB.Text = this.uxStopTime3.uxMinTB.Text;//20160913
                        }
                        return;
                    }
                }
            }
            catch
            {
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");//AddMessage
            }
        }
        /// <summary>
        /// Profile 5 copy of the time check, working on the controls with suffix 4.
        /// </summary>
        private void UxStopTime4_LostFocus(object sender, RoutedEventArgs e)
        {
            if ((sender as UIElement).IsKeyboardFocusWithin)
            {
                return;
            }
            try
            {
                DateTime stopdate = Convert.ToDateTime(this.uxStopDate4.Text);
                DateTime startdate = Convert.ToDateTime(this.uxStartDate4.Text);

                if (stopdate == startdate)
                {
                    string strst = this.uxStartTime4.uxHourTB.Text + ":" + this.uxStartTime4.uxMinTB.Text;
                    string strstp = this.uxStopTime4.uxHourTB.Text + ":" + this.uxStopTime4.uxMinTB.Text;
                    DateTime st = Convert.ToDateTime(strst);

                    if (DateTime.Compare(Convert.ToDateTime(strstp), st) < 0)
                    {
                        MessageBox.Show("設定時間に誤りがあります。設定時間を再確認してください。");//AddMessage

                        //20160913
                        if (sender == uxStopTime4)
                        {
                            this.uxStopTime4.uxHourTB.Text = this.uxStartTime4.uxHourTB.Text;//20160913
                            this.uxStopTime4.uxMinTB.Text = this.uxStartTime4.uxMinTB.Text;//20160913
                        }
                        else
                        {
                            // Leaving the start control with a start later than the stop copies
                            // the stop's hour and minute into it, so the start moves back to the
                            // stop time.
                            this.uxStartTime4.uxHourTB.Text = this.uxStopTime4.uxHourTB.Text;//20160913
                            this.uxStartTime4.uxMinTB.Text = this.uxStopTime4.uxMinTB.Text;//20160913
                        }
                        return;
                    }
                }
            }
            catch
            {
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");//AddMessage
            }
        }
        /// <summary>
        /// LOSTFOCUS 品目設定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uxStopDate4_LostFocus(object sender, RoutedEventArgs e)
        {
            // Profile 5 date check, with the same rule and message as the profile 1 handler.
            try
            {
                DateTime stopdate = Convert.ToDateTime(this.uxStopDate4.Text);
                DateTime startdate = Convert.ToDateTime(this.uxStartDate4.Text);

                // Only a stop date strictly before the start date fails. The same day on both
                // pickers passes, and the time handler then compares hours.
                if (stopdate < startdate)
                {
                    MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");//AddMessage

                    //20160913
                    if (sender == uxStopDate4)
                    {
                        // The picker that was left takes the other picker's date, written as
                        // DateTime.ToString text for the picker to parse back. The new text
                        // changes the selected date, which raises SelectedDateChanged and so
                        // ChangeValueEvent. Example: with the stop one day before the start,
                        // leaving the stop picker moves it up to the start day.
                        this.uxStopDate4.Text = startdate.ToString();//20160913
                    }
                    else
                    {
                        this.uxStartDate4.Text = stopdate.ToString();//20160913
                    }
                }
            }
            catch
            {
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");//AddMessage
            }
        }
        /// <summary>
        /// LOSTFOCUS 品目設定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uxStopDate3_LostFocus(object sender, RoutedEventArgs e)
        {
            // Profile 4 date check. Convert.ToDateTime parses with the current culture, and an
            // empty picker text throws and falls into the catch, which changes nothing.
            try
            {
                DateTime stopdate = Convert.ToDateTime(this.uxStopDate3.Text);
                DateTime startdate = Convert.ToDateTime(this.uxStartDate3.Text);

                if (stopdate < startdate)
                {
                    MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");//AddMessage

                    //20160913
                    if (sender == uxStopDate3)
                    {
                        this.uxStopDate3.Text = startdate.ToString();//20160913
                    }
                    else
                    {
                        // Leaving the start picker with a start after the stop pulls the start
                        // back to the stop date.
                        this.uxStartDate3.Text = stopdate.ToString();//20160913
                    }
                }
            }
            catch
            {
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");//AddMessage
            }
        }
        /// <summary>
        /// LOSTFOCUS 品目設定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uxStopDate2_LostFocus(object sender, RoutedEventArgs e)
        {
            // Profile 3 date check, with the same rule and the same reset of whichever picker lost
            // focus.
            try
            {
                DateTime stopdate = Convert.ToDateTime(this.uxStopDate2.Text);
                DateTime startdate = Convert.ToDateTime(this.uxStartDate2.Text);

                if (stopdate < startdate)
                {
                    MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");//AddMessage

                    //20160913
                    if (sender == uxStopDate2)
                    {
                        this.uxStopDate2.Text = startdate.ToString();//20160913
                    }
                    else
                    {
                        this.uxStartDate2.Text = stopdate.ToString();//20160913
                    }
                }
            }
            catch
            {
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");//AddMessage
            }
        }
        /// <summary>
        /// LOSTFOCUS 品目設定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uxStopDate1_LostFocus(object sender, RoutedEventArgs e)
        {
            // Profile 2 date check, for uxStartDate1 and uxStopDate1.
            try
            {
                DateTime stopdate = Convert.ToDateTime(this.uxStopDate1.Text);
                DateTime startdate = Convert.ToDateTime(this.uxStartDate1.Text);

                if (stopdate < startdate)
                {
                    MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");//AddMessage

                    //20160913
                    if (sender == uxStopDate1)
                    {
                        this.uxStopDate1.Text = startdate.ToString();//20160913
                    }
                    else
                    {
                        this.uxStartDate1.Text = stopdate.ToString();//20160913
                    }
                }
            }
            catch
            {
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");//AddMessage
            }
        }

        private void uxStopDate_LostFocus(object sender, RoutedEventArgs e)
        {
            // Profile 1 date check. The stop date may equal the start date but may not come before
            // it.
            try
            {
                DateTime stopdate = Convert.ToDateTime(this.uxStopDate.Text);
                DateTime startdate = Convert.ToDateTime(this.uxStartDate.Text);

                if (stopdate < startdate)
                {
                    MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");//AddMessage
                    // sender decides the side: leaving the stop picker resets the stop date, and
                    // leaving any other attached picker resets the start date.
                    if (sender == uxStopDate)
                    {
                        this.uxStopDate.Text = startdate.ToString();
                    }
                    else
                    {
                        this.uxStartDate.Text = stopdate.ToString();
                    }
                }
            }
            catch
            {
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");//AddMessage
            }
        }
        /// <summary>
        /// All the forwarding handlers share this shape. They drop the control's own event and
        /// raise a new ChangeValueEvent from this control, but only while it is loaded and visible.
        /// Values written during construction, or while the tab is hidden, are therefore never
        /// reported.
        /// </summary>
        private void uxHourTB_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.IsLoaded && this.IsVisible)
            {
                // A new RoutedEventArgs with no explicit source is raised from this control, so
                // listeners see this control as the source rather than the inner box that changed.
                RoutedEventArgs eventargs = new RoutedEventArgs();
                eventargs.RoutedEvent = ChangeValueEvent;
                RaiseEvent(eventargs);
            }
        }
        /// <summary>
        /// Handles date changes from all ten pickers. The new date is not checked here; its order
        /// against the other picker is checked on LostFocus.
        /// </summary>
        private void uxStopDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.IsLoaded && this.IsVisible)
            {
                RoutedEventArgs eventargs = new RoutedEventArgs();
                eventargs.RoutedEvent = ChangeValueEvent;
                RaiseEvent(eventargs);
            }
        }
        /// <summary>
        /// 事件注册
        /// </summary>
        event RoutedEventHandler Tab_BasicInterface.ChangeValueEvent
        {
            // Handlers added through Tab_BasicInterface are stored on this control with
            // AddHandler. They therefore receive the event that the forwarding handlers raise on
            // this same control.
            add { this.AddHandler(ChangeValueEvent, value); }
            remove { this.RemoveHandler(ChangeValueEvent, value); }
        }

        /// <summary>
        /// 事件执行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uxEverydayRadioBtn_Click(object sender, RoutedEventArgs e)
        {
            // Shared by both radio buttons of every profile. It fires on user clicks, including a
            // click on a radio button that is already checked.
            if (this.IsLoaded && this.IsVisible)
            {
                RoutedEventArgs eventargs = new RoutedEventArgs();
                eventargs.RoutedEvent = ChangeValueEvent;
                RaiseEvent(eventargs);
            }
        }
        /// <summary>
        /// Shared by all 35 weekday checkboxes. Which day changed is not passed on; listeners learn
        /// only that something changed.
        /// </summary>
        private void uxSundayCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsLoaded && this.IsVisible)
            {
                RoutedEventArgs eventargs = new RoutedEventArgs();
                eventargs.RoutedEvent = ChangeValueEvent;
                RaiseEvent(eventargs);
            }
        }
        /// <summary>
        /// Fires for each text change of a level control's inner box, including intermediate text
        /// while the user types.
        /// </summary>
        private void uxValueTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.IsLoaded && this.IsVisible)
            {
                RoutedEventArgs eventargs = new RoutedEventArgs();
                eventargs.RoutedEvent = ChangeValueEvent;
                RaiseEvent(eventargs);
            }
        }

        /// <summary>
        /// Shared by all five name boxes. Names are copied to the settings only when
        /// IsApplyPowerPlan is set to true.
        /// </summary>
        private void uxProfileName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.IsLoaded && this.IsVisible)
            {
                RoutedEventArgs eventargs = new RoutedEventArgs();
                eventargs.RoutedEvent = ChangeValueEvent;
                RaiseEvent(eventargs);
            }
        }
        /// <summary>
        /// Makes the five sliders act as one choice. The moved slider keeps its value, every other
        /// slider is set to 0, and the profile at the moved slider's index is selected.
        /// </summary>
        private void uxFirstProfileSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)//20160909
        {
            if (this.IsLoaded && this.IsVisible)//20160920
            {
                // sender is cast with as, so a sender that is not a Slider leaves thisSlider null.
                // In that case no child matches, and every slider is zeroed.
                Slider thisSlider = sender as Slider;
                int i = 0;
                // Walks the sliders in panel order. i counts positions, so the moved slider's
                // index picks the button at the same index in uxShiftProfileGrid. Every child of
                // uxShiftProfileGrid1 must be a Slider for the cast in this foreach.
                foreach (Slider item in uxShiftProfileGrid1.Children)
                {
                    if (item != thisSlider)
                    {
                        // The handler is detached before another slider is zeroed, so that
                        // assignment does not call this method again and clear the slider being
                        // moved. It is attached again right after. Example: moving the third
                        // slider to 2 sets sliders 1, 2, 4 and 5 to 0 and selects the third
                        // profile.
                        item.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(uxFirstProfileSlider_ValueChanged);
                        item.Value = 0;
                        item.ValueChanged += new RoutedPropertyChangedEventHandler<double>(uxFirstProfileSlider_ValueChanged);
                    }
                    else
                    {
                        //触发Button点击
                        Button thisButton = uxShiftProfileGrid.Children[i] as Button;
                        // btn_Click ignores its event arguments, so null is acceptable here. The
                        // call shows the matching profile grid and disables its button, as a real
                        // click would.
                        btn_Click(thisButton, null);
                    }
                    i++;
                }

                //触发changeValueEvent
                RoutedEventArgs eventargs = new RoutedEventArgs();
                // Raised once per slider change, after all the resets, rather than once for each
                // slider that was zeroed.
                eventargs.RoutedEvent = ChangeValueEvent;
                RaiseEvent(eventargs);
            }
        }
        /// <summary>
        /// 显示被点击按钮对应的配置Grid，并禁用该按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Click(object sender, RoutedEventArgs e)
        {
            // Shows the profile grid whose position matches the clicked button, and marks the
            // selection by disabling that button. No ChangeValueEvent is raised here.
            Button thisBtn = sender as Button;
            // Enabling every button first and then disabling only the clicked one leaves one
            // disabled button, and that button marks the profile on screen.
            foreach (Button item in uxShiftProfileGrid.Children)
            {
                item.IsEnabled = true;
            }
            thisBtn.IsEnabled = false;
            // The button's index in uxShiftProfileGrid selects the child of uxPeackAllGrid. A
            // button with no grid at its index makes this lookup throw, so both panels must list
            // the profiles in the same order.
            Grid thisGrid = uxPeackAllGrid.Children[uxShiftProfileGrid.Children.IndexOf(thisBtn)] as Grid;
            thisGrid.Visibility = System.Windows.Visibility.Visible;
            foreach (Grid item in uxPeackAllGrid.Children)
            {
                if (item != thisGrid)
                {
                    // Hidden rather than Collapsed keeps the other grids in the layout, so the
                    // panel keeps its size whichever profile is shown.
                    item.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Runs each time Loaded fires. It resets the selection to the first profile, whatever the
        /// saved Active flags were.
        /// </summary>
        private void Tab_PeakShift_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (Button item in uxShiftProfileGrid.Children)
            {
                item.IsEnabled = true;
            }
            // uxFirstProfileBtn is disabled by name, while the loop below shows the first child of
            // uxPeackAllGrid. That button must be the first child of uxShiftProfileGrid for the
            // two to agree.
            uxFirstProfileBtn.IsEnabled = false;
            // flag lets only the first grid in child order become visible; every later grid stays
            // Hidden.
            bool flag = false;
            foreach (Grid item in uxPeackAllGrid.Children)
            {
                item.Visibility = System.Windows.Visibility.Hidden;
                if (!flag)
                {
                    item.Visibility = System.Windows.Visibility.Visible;
                    flag = true;
                }
            }
        }

        #region 其他件
        /// <summary>
        /// 定义事件
        /// </summary>
        public static readonly RoutedEvent ChangeValueEvent;

        /// <summary>
        /// Registers the routed event. The static constructor runs only once and the field is
        /// static readonly, so the null test always passes here. Tunnel routing sends the event
        /// from the root of the element tree down to this control. The owner type passed is the
        /// interface type rather than this class.
        /// </summary>
        static Tab_PeakShift()
        {
            if (ChangeValueEvent == null)
            {
                ChangeValueEvent = EventManager.RegisterRoutedEvent("Tab_PeakShift", RoutingStrategy.Tunnel,
                    typeof(RoutedEventHandler), typeof(Tab_BasicInterface));
            }
        }

        /// <summary>
        /// The setter acts on every assignment, even one that does not change the value. True
        /// copies the controls into Settings.Default and saves them. False throws away unsaved
        /// edits by reloading the controls from Settings.Default. The getter only returns the last
        /// assigned value.
        /// </summary>
        public bool IsApplyPowerPlan
        {
            get { return isApplyPowerPlan; }
            set
            {
                isApplyPowerPlan = value;
                if (isApplyPowerPlan)
                {
                    ApplyUserChangingSetting();
                }
                else if (!isApplyPowerPlan)
                {
                    LoadingUserSavedSetting();
                }
            }
        }
        /// <summary>
        /// Backing value of IsApplyPowerPlan. It starts false and nothing in this class reads it
        /// except the property.
        /// </summary>
        private bool isApplyPowerPlan;

        /// <summary>
        /// 执行变更
        /// </summary>
        private void ApplyUserChangingSetting()
        {
            //应用设置 Slider 值
            Settings.Default.Tab_PS_Profile0_Slider = Convert.ToInt32(uxFirstProfileSlider.Value);
            // Convert.ToInt32 rounds the slider's double to the nearest integer, with exact halves
            // going to the even neighbour. For example, 2.5 is stored as 2 and 3.5 as 4.
            Settings.Default.Tab_PS_Profile1_Slider = Convert.ToInt32(uxSecondProfileSlider.Value);
            Settings.Default.Tab_PS_Profile2_Slider = Convert.ToInt32(uxThirdProfileSlider.Value);
            Settings.Default.Tab_PS_Profile3_Slider = Convert.ToInt32(uxFourProfileSlider.Value);
            Settings.Default.Tab_PS_Profile4_Slider = Convert.ToInt32(uxFiveProfileSlider.Value);

            //有效无效按钮设置
            Settings.Default.Tab_PS_Profile0_Active = uxFirstProfileBtn.IsEnabled;
            // Active records each selector button's IsEnabled. btn_Click disables the button of
            // the profile on screen, so that profile's flag is stored false and the others true.
            // LoadingUserSavedSetting writes these flags straight back into IsEnabled.
            Settings.Default.Tab_PS_Profile1_Active = uxSecondProfileBtn.IsEnabled;
            Settings.Default.Tab_PS_Profile2_Active = uxThirdProfileBtn.IsEnabled;
            Settings.Default.Tab_PS_Profile3_Active = uxFourProfileBtn.IsEnabled;
            Settings.Default.Tab_PS_Profile4_Active = uxFiveProfileBtn.IsEnabled;

            //应用设置item
            Settings.Default.Tab_PS_Profile0_Name = uxProfileName.Text;
            // The names are written again by each per-profile apply method. These first writes let
            // the Save below store them even if a profile later fails.
            Settings.Default.Tab_PS_Profile1_Name = this.uxProfileName1.Text;
            Settings.Default.Tab_PS_Profile2_Name = this.uxProfileName2.Text;
            Settings.Default.Tab_PS_Profile3_Name = this.uxProfileName3.Text;
            Settings.Default.Tab_PS_Profile4_Name = this.uxProfileName4.Text;
            // This Save runs before any per-profile step, so slider values, button states and
            // names are saved even when a profile's date parse fails inside its own try.
            Settings.Default.Save();
            // Each profile is applied inside its own try. A bad date in one profile shows one
            // message, and the remaining profiles are still applied, so five failing profiles show
            // five messages.
            ApplyUserSetting_FirstProfile();
            ApplyUserSetting_SecondProfile();
            ApplyUserSetting_ThirdProfile();
            ApplyUserSetting_FourthProfile();
            ApplyUserSetting_FiveProfile();
        }
        /// <summary>
        /// ApplyUserSetting_FirstProfile
        /// </summary>
        private void ApplyUserSetting_FirstProfile()
        {
            // Settings are assigned in order until the first throw. Values assigned before a
            // failure stay in the shared Settings.Default object. The next profile's Save writes
            // them to disk, even though this profile's own Save is skipped.
            try
            {
                Settings.Default.Tab_PS_Profile0_Name = uxProfileName.Text;
                // Times are stored as the raw hour and minute text joined by a colon, with no
                // padding or range check. For example, boxes holding 9 and 5 store 9:5. The load
                // method splits on the colon and parses both halves as integers, so those boxes
                // must hold digits.
                string st = this.uxStartTime.uxHourTB.Text + ":" + this.uxStartTime.uxMinTB.Text;
                string stp = this.uxStopTime.uxHourTB.Text + ":" + this.uxStopTime.uxMinTB.Text;
                Settings.Default.Tab_PS_Profile0_TS_StartTiming = st;
                Settings.Default.Tab_PS_Profile0_TS_StopTiming = stp;
                // The level comes from LevalValue, while edits are detected on the inner text box.
                Settings.Default.Tab_PS_Profile0_SwitchACmode = this.uxSwitchLeval.LevalValue;
                //Settable 
                Settings.Default.Tab_PS_Profile0_RS_StartDate = Convert.ToDateTime(uxStartDate.Text);
                // An empty or unreadable picker text makes Convert.ToDateTime throw. The catch
                // then reports the date message, and both dates keep their previous settings.
                Settings.Default.Tab_PS_Profile0_RS_EndDate = Convert.ToDateTime(uxStopDate.Text);
                // The cast of IsChecked to bool throws when a radio button is in the indeterminate
                // null state, and that case also lands in the catch.
                Settings.Default.Tab_PS_Profile0_RS_Everyday = (bool)uxEverydayRadioBtn.IsChecked;
                Settings.Default.Tab_PS_Profile0_RS_WeekSchedule_Checked = (bool)uxSettableRadioBtn.IsChecked;
                Settings.Default.Save();
                // The weekday mask is rebuilt only when the settable option is chosen. Otherwise
                // the previously stored mask is kept unchanged.
                if (uxSettableRadioBtn.IsChecked == true)
                {
                    // temp holds one binary digit per day. Indexes 0 to 6 are Monday to Sunday and
                    // index 7 is the everyday radio button. A new int array starts zeroed, so an
                    // unset slot reads 0.
                    int[] temp = new int[8];
                    if (uxMondayCheckBox.IsChecked == true)
                    {
                        temp[0] = 1;
                    }
                    else
                    {
                        temp[0] = 0;
                    }
                    if (uxTuesdayCheckBox.IsChecked == true)
                    {
                        temp[1] = 1;
                    }
                    else
                    {
                        temp[1] = 0;
                    }
                    if (uxWednesdayCheckBox.IsChecked == true)
                    {
                        temp[2] = 1;
                    }
                    else
                    {
                        temp[2] = 0;
                    }
                    if (uxThursdayCheckBox.IsChecked == true)
                    {
                        temp[3] = 1;
                    }
                    else
                    {
                        temp[3] = 0;
                    }
                    if (uxFridayCheckBox.IsChecked == true)
                    {
                        temp[4] = 1;
                    }
                    else
                    {
                        temp[4] = 0;
                    }
                    if (uxSaturdayCheckBox.IsChecked == true)
                    {
                        temp[5] = 1;
                    }
                    else
                    {
                        temp[5] = 0;
                    }
                    if (uxSundayCheckBox.IsChecked == true)
                    {
                        temp[6] = 1;
                    }
                    else
                    {
                        temp[6] = 0;
                    }
                    // Bit 7 comes from the everyday radio button rather than a checkbox and is set
                    // only when that button reports checked. The load method never reads this bit.
                    if (uxEverydayRadioBtn.IsChecked == true)
                    {
                        temp[7] = 1;
                    }
                    // The digits are joined from index 7 down to 0 and parsed as base 2, so Monday
                    // becomes bit 0 (0x01) and Sunday bit 6 (0x40), the masks the load method
                    // tests. Example: Monday, Wednesday and Friday checked with everyday off give
                    // 00010101, which is 21, or 0x15.
                    int result = Convert.ToInt32(Convert.ToString(temp[7]) + Convert.ToString(temp[6]) + Convert.ToString(temp[5]) + Convert.ToString(temp[4]) + Convert.ToString(temp[3]) + Convert.ToString(temp[2]) + Convert.ToString(temp[1]) + Convert.ToString(temp[0]), 2);
                    Settings.Default.Tab_PS_Profile0_RS_WeekSchedule = result;
                    Settings.Default.Save();
                }
            }
            catch
            {
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");//AddMessage
            }
        }
        /// <summary>
        /// ApplyUserSetting_SecondProfile
        /// </summary>
        private void ApplyUserSetting_SecondProfile()
        {
            // Applies profile 2 from the controls with suffix 1, following the same steps as the
            // profile 1 method.
            try
            {
                Settings.Default.Tab_PS_Profile1_Name = uxProfileName1.Text;
                string st = this.uxStartTime1.uxHourTB.Text + ":" + this.uxStartTime1.uxMinTB.Text;
                string stp = this.uxStopTime1.uxHourTB.Text + ":" + this.uxStopTime1.uxMinTB.Text;
                Settings.Default.Tab_PS_Profile1_TS_StartTiming = st;
                Settings.Default.Tab_PS_Profile1_TS_StopTiming = stp;
                Settings.Default.Tab_PS_Profile1_SwitchACmode = this.uxSwitchLeval1.LevalValue;
                //Settable 
                Settings.Default.Tab_PS_Profile1_RS_StartDate = Convert.ToDateTime(uxStartDate1.Text);
                Settings.Default.Tab_PS_Profile1_RS_EndDate = Convert.ToDateTime(uxStopDate1.Text);
                Settings.Default.Tab_PS_Profile1_RS_Everyday = (bool)uxEverydayRadioBtn1.IsChecked;
                Settings.Default.Tab_PS_Profile1_RS_WeekSchedule_Checked = (bool)uxSettableRadioBtn1.IsChecked;
                Settings.Default.Save();
                // As in profile 1, the stored mask is replaced only while uxSettableRadioBtn1 is
                // checked.
                if (uxSettableRadioBtn1.IsChecked == true)
                {
                    int[] temp = new int[8];
                    if (uxMondayCheckBox1.IsChecked == true)
                    {
                        temp[0] = 1;
                    }
                    else
                    {
                        temp[0] = 0;
                    }
                    if (uxTuesdayCheckBox1.IsChecked == true)
                    {
                        temp[1] = 1;
                    }
                    else
                    {
                        temp[1] = 0;
                    }
                    if (uxWednesdayCheckBox1.IsChecked == true)
                    {
                        temp[2] = 1;
                    }
                    else
                    {
                        temp[2] = 0;
                    }
                    if (uxThursdayCheckBox1.IsChecked == true)
                    {
                        temp[3] = 1;
                    }
                    else
                    {
                        temp[3] = 0;
                    }
                    if (uxFridayCheckBox1.IsChecked == true)
                    {
                        temp[4] = 1;
                    }
                    else
                    {
                        temp[4] = 0;
                    }
                    if (uxSaturdayCheckBox1.IsChecked == true)
                    {
                        temp[5] = 1;
                    }
                    else
                    {
                        temp[5] = 0;
                    }
                    if (uxSundayCheckBox1.IsChecked == true)
                    {
                        temp[6] = 1;
                    }
                    else
                    {
                        temp[6] = 0;
                    }
                    if (uxEverydayRadioBtn1.IsChecked == true)
                    {
                        temp[7] = 1;
                    }
                    // Same bit layout as profile 1: Monday is the lowest bit and the everyday flag
                    // the highest of the eight.
                    int result = Convert.ToInt32(Convert.ToString(temp[7]) + Convert.ToString(temp[6]) + Convert.ToString(temp[5]) + Convert.ToString(temp[4]) + Convert.ToString(temp[3]) + Convert.ToString(temp[2]) + Convert.ToString(temp[1]) + Convert.ToString(temp[0]), 2);
                    Settings.Default.Tab_PS_Profile1_RS_WeekSchedule = result;
                    Settings.Default.Save();
                }
                // This profile saves once more after the mask block. When the settable branch ran,
                // this writes values that were already saved.
                Settings.Default.Save();
            }
            catch
            {
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");//AddMessage
            }
        }
        /// <summary>
        /// ApplyUserSetting_ThirdProfile
        /// </summary>
        private void ApplyUserSetting_ThirdProfile()
        {
            // Applies profile 3 from the controls with suffix 2. A failure partway leaves the
            // earlier assignments in memory until the next Save.
            try
            {
                Settings.Default.Tab_PS_Profile2_Name = this.uxProfileName2.Text;
                string st = this.uxStartTime2.uxHourTB.Text + ":" + this.uxStartTime2.uxMinTB.Text;
                string stp = this.uxStopTime2.uxHourTB.Text + ":" + this.uxStopTime2.uxMinTB.Text;
                Settings.Default.Tab_PS_Profile2_TS_StartTiming = st;
                Settings.Default.Tab_PS_Profile2_TS_StopTiming = stp;
                Settings.Default.Tab_PS_Profile2_SwitchACmode = this.uxSwitchLeval2.LevalValue;
                //Settable 
                Settings.Default.Tab_PS_Profile2_RS_StartDate = Convert.ToDateTime(uxStartDate2.Text);
                Settings.Default.Tab_PS_Profile2_RS_EndDate = Convert.ToDateTime(uxStopDate2.Text);
                Settings.Default.Tab_PS_Profile2_RS_Everyday = (bool)uxEverydayRadioBtn2.IsChecked;
                Settings.Default.Tab_PS_Profile2_RS_WeekSchedule_Checked = (bool)uxSettableRadioBtn2.IsChecked;
                Settings.Default.Save();
                // Only the settable option rebuilds the mask for profile 3; choosing everyday
                // leaves the old mask stored.
                if (uxSettableRadioBtn2.IsChecked == true)
                {
                    int[] temp = new int[8];
                    if (uxMondayCheckBox2.IsChecked == true)
                    {
                        temp[0] = 1;
                    }
                    else
                    {
                        temp[0] = 0;
                    }
                    if (uxTuesdayCheckBox2.IsChecked == true)
                    {
                        temp[1] = 1;
                    }
                    else
                    {
                        temp[1] = 0;
                    }
                    if (uxWednesdayCheckBox2.IsChecked == true)
                    {
                        temp[2] = 1;
                    }
                    else
                    {
                        temp[2] = 0;
                    }
                    if (uxThursdayCheckBox2.IsChecked == true)
                    {
                        temp[3] = 1;
                    }
                    else
                    {
                        temp[3] = 0;
                    }
                    if (uxFridayCheckBox2.IsChecked == true)
                    {
                        temp[4] = 1;
                    }
                    else
                    {
                        temp[4] = 0;
                    }
                    if (uxSaturdayCheckBox2.IsChecked == true)
                    {
                        temp[5] = 1;
                    }
                    else
                    {
                        temp[5] = 0;
                    }
                    if (uxSundayCheckBox2.IsChecked == true)
                    {
                        temp[6] = 1;
                    }
                    else
                    {
                        temp[6] = 0;
                    }
                    if (uxEverydayRadioBtn2.IsChecked == true)
                    {
                        temp[7] = 1;
                    }
                    // Example: Saturday and Sunday checked with everyday off give 01100000, stored
                    // as 96 (0x60).
                    int result = Convert.ToInt32(Convert.ToString(temp[7]) + Convert.ToString(temp[6]) + Convert.ToString(temp[5]) + Convert.ToString(temp[4]) + Convert.ToString(temp[3]) + Convert.ToString(temp[2]) + Convert.ToString(temp[1]) + Convert.ToString(temp[0]), 2);
                    Settings.Default.Tab_PS_Profile2_RS_WeekSchedule = result;
                    Settings.Default.Save();
                }
            }
            catch
            {
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");//AddMessage
            }
        }
        /// <summary>
        /// ApplyUserSetting_FourthProfile
        /// </summary>
        private void ApplyUserSetting_FourthProfile()
        {
            // Applies profile 4 from the controls with suffix 3, with the same order of
            // assignment, first Save, and optional mask.
            try
            {
                Settings.Default.Tab_PS_Profile3_Name = this.uxProfileName3.Text;
                string st = this.uxStartTime3.uxHourTB.Text + ":" + this.uxStartTime3.uxMinTB.Text;
                string stp = this.uxStopTime3.uxHourTB.Text + ":" + this.uxStopTime3.uxMinTB.Text;
                Settings.Default.Tab_PS_Profile3_TS_StartTiming = st;
                Settings.Default.Tab_PS_Profile3_TS_StopTiming = stp;
                Settings.Default.Tab_PS_Profile3_SwitchACmode = this.uxSwitchLeval3.LevalValue;
                //Settable 
                Settings.Default.Tab_PS_Profile3_RS_StartDate = Convert.ToDateTime(uxStartDate3.Text);
                Settings.Default.Tab_PS_Profile3_RS_EndDate = Convert.ToDateTime(uxStopDate3.Text);
                Settings.Default.Tab_PS_Profile3_RS_Everyday = (bool)uxEverydayRadioBtn3.IsChecked;
                Settings.Default.Tab_PS_Profile3_RS_WeekSchedule_Checked = (bool)uxSettableRadioBtn3.IsChecked;
                Settings.Default.Save();
                if (uxSettableRadioBtn3.IsChecked == true)
                {
                    int[] temp = new int[8];
                    if (uxMondayCheckBox3.IsChecked == true)
                    {
                        temp[0] = 1;
                    }
                    else
                    {
                        temp[0] = 0;
                    }
                    if (uxTuesdayCheckBox3.IsChecked == true)
                    {
                        temp[1] = 1;
                    }
                    else
                    {
                        temp[1] = 0;
                    }
                    if (uxWednesdayCheckBox3.IsChecked == true)
                    {
                        temp[2] = 1;
                    }
                    else
                    {
                        temp[2] = 0;
                    }
                    if (uxThursdayCheckBox3.IsChecked == true)
                    {
                        temp[3] = 1;
                    }
                    else
                    {
                        temp[3] = 0;
                    }
                    if (uxFridayCheckBox3.IsChecked == true)
                    {
                        temp[4] = 1;
                    }
                    else
                    {
                        temp[4] = 0;
                    }
                    if (uxSaturdayCheckBox3.IsChecked == true)
                    {
                        temp[5] = 1;
                    }
                    else
                    {
                        temp[5] = 0;
                    }
                    if (uxSundayCheckBox3.IsChecked == true)
                    {
                        temp[6] = 1;
                    }
                    else
                    {
                        temp[6] = 0;
                    }
                    if (uxEverydayRadioBtn3.IsChecked == true)
                    {
                        temp[7] = 1;
                    }
                    // Builds the profile 4 mask with the same digit order: index 7 first, down to
                    // index 0.
                    int result = Convert.ToInt32(Convert.ToString(temp[7]) + Convert.ToString(temp[6]) + Convert.ToString(temp[5]) + Convert.ToString(temp[4]) + Convert.ToString(temp[3]) + Convert.ToString(temp[2]) + Convert.ToString(temp[1]) + Convert.ToString(temp[0]), 2);
                    Settings.Default.Tab_PS_Profile3_RS_WeekSchedule = result;
                    Settings.Default.Save();
                }
            }
            catch
            {
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");//AddMessage
            }
        }
        /// <summary>
        /// ApplyUserSetting_FiveProfile
        /// </summary>
        private void ApplyUserSetting_FiveProfile()
        {
            // Applies profile 5 from the controls with suffix 4. It is the last step of
            // ApplyUserChangingSetting, so a failure here still follows four profiles that were
            // already saved.
            try
            {
                Settings.Default.Tab_PS_Profile4_Name = this.uxProfileName4.Text;
                string st = this.uxStartTime4.uxHourTB.Text + ":" + this.uxStartTime4.uxMinTB.Text;
                string stp = this.uxStopTime4.uxHourTB.Text + ":" + this.uxStopTime4.uxMinTB.Text;
                Settings.Default.Tab_PS_Profile4_TS_StartTiming = st;
                Settings.Default.Tab_PS_Profile4_TS_StopTiming = stp;
                Settings.Default.Tab_PS_Profile4_SwitchACmode = this.uxSwitchLeval4.LevalValue;
                //Settable 
                Settings.Default.Tab_PS_Profile4_RS_StartDate = Convert.ToDateTime(uxStartDate4.Text);
                Settings.Default.Tab_PS_Profile4_RS_EndDate = Convert.ToDateTime(uxStopDate4.Text);
                Settings.Default.Tab_PS_Profile4_RS_Everyday = (bool)uxEverydayRadioBtn4.IsChecked;
                Settings.Default.Tab_PS_Profile4_RS_WeekSchedule_Checked = (bool)uxSettableRadioBtn4.IsChecked;
                Settings.Default.Save();
                if (uxSettableRadioBtn4.IsChecked == true)
                {
                    int[] temp = new int[8];
                    if (uxMondayCheckBox4.IsChecked == true)
                    {
                        temp[0] = 1;
                    }
                    else
                    {
                        temp[0] = 0;
                    }
                    if (uxTuesdayCheckBox4.IsChecked == true)
                    {
                        temp[1] = 1;
                    }
                    else
                    {
                        temp[1] = 0;
                    }
                    if (uxWednesdayCheckBox4.IsChecked == true)
                    {
                        temp[2] = 1;
                    }
                    else
                    {
                        temp[2] = 0;
                    }
                    if (uxThursdayCheckBox4.IsChecked == true)
                    {
                        temp[3] = 1;
                    }
                    else
                    {
                        temp[3] = 0;
                    }
                    if (uxFridayCheckBox4.IsChecked == true)
                    {
                        temp[4] = 1;
                    }
                    else
                    {
                        temp[4] = 0;
                    }
                    if (uxSaturdayCheckBox4.IsChecked == true)
                    {
                        temp[5] = 1;
                    }
                    else
                    {
                        temp[5] = 0;
                    }
                    if (uxSundayCheckBox4.IsChecked == true)
                    {
                        temp[6] = 1;
                    }
                    else
                    {
                        temp[6] = 0;
                    }
                    if (uxEverydayRadioBtn4.IsChecked == true)
                    {
                        temp[7] = 1;
                    }
                    // Profile 5 mask, with the same layout. With every day checked and everyday
                    // off, the digits 01111111 give 127.
                    int result = Convert.ToInt32(Convert.ToString(temp[7]) + Convert.ToString(temp[6]) + Convert.ToString(temp[5]) + Convert.ToString(temp[4]) + Convert.ToString(temp[3]) + Convert.ToString(temp[2]) + Convert.ToString(temp[1]) + Convert.ToString(temp[0]), 2);
                    Settings.Default.Tab_PS_Profile4_RS_WeekSchedule = result;
                    Settings.Default.Save();
                }
            }
            catch
            {
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");//AddMessage
            }
        }

        /// <summary>
        /// 保存再加载设置
        /// </summary>
        private void LoadingUserSavedSetting()//保存再加载设置
        {
            // While this control is loaded and visible, each assignment that changes a value runs
            // the slider handler. The handler zeroes the other sliders and selects that profile,
            // so later assignments here can clear earlier ones. During construction the handler
            // does nothing and all five values are kept.
            this.uxFirstProfileSlider.Value = Settings.Default.Tab_PS_Profile0_Slider;
            this.uxSecondProfileSlider.Value = Settings.Default.Tab_PS_Profile1_Slider;
            this.uxThirdProfileSlider.Value = Settings.Default.Tab_PS_Profile2_Slider;
            this.uxFourProfileSlider.Value = Settings.Default.Tab_PS_Profile3_Slider;
            this.uxFiveProfileSlider.Value = Settings.Default.Tab_PS_Profile4_Slider;

            // IsEnabled is restored from the Active flags. When this runs from the constructor,
            // the Loaded handler later replaces these states by selecting the first profile.
            this.uxFirstProfileBtn.IsEnabled = Settings.Default.Tab_PS_Profile0_Active;
            this.uxSecondProfileBtn.IsEnabled = Settings.Default.Tab_PS_Profile1_Active;
            this.uxThirdProfileBtn.IsEnabled = Settings.Default.Tab_PS_Profile2_Active;
            this.uxFourProfileBtn.IsEnabled = Settings.Default.Tab_PS_Profile3_Active;
            this.uxFiveProfileBtn.IsEnabled = Settings.Default.Tab_PS_Profile4_Active;

            //保存再加载设置item
            this.uxProfileName.Text = Settings.Default.Tab_PS_Profile0_Name;
            // While the control is loaded and visible, each name assignment that changes the text
            // raises TextChanged and so a ChangeValueEvent.
            this.uxProfileName1.Text = Settings.Default.Tab_PS_Profile1_Name;
            this.uxProfileName2.Text = Settings.Default.Tab_PS_Profile2_Name;
            this.uxProfileName3.Text = Settings.Default.Tab_PS_Profile3_Name;
            this.uxProfileName4.Text = Settings.Default.Tab_PS_Profile4_Name;
            // The profile loaders run without a catch, so a malformed timing string in one profile
            // stops every later profile from loading.
            LoadUserSavedDefaultSetting_FirstProfile();
            LoadUserSavedDefaultSetting_SecondProfile();
            LoadUserSavedDefaultSetting_ThirdProfile();
            LoadUserSavedDefaultSetting_FourthProfile();
            LoadUserSavedDefaultSetting_FiveProfile();
        }
        /// <summary>
        /// 保存再加载设置 profile0
        /// </summary>
        private void LoadUserSavedDefaultSetting_FirstProfile()
        {
            // The stored timing must be text with a colon between two integers. A string without a
            // colon splits into one element, so value[1] throws IndexOutOfRangeException.
            // Non-numeric parts make int.Parse throw.
            string starttime1 = Settings.Default.Tab_PS_Profile0_TS_StartTiming;
            string stoptime1 = Settings.Default.Tab_PS_Profile0_TS_StopTiming;
            string[] value = starttime1.Split(new char[] { Convert.ToChar(":") });
            string[] value1 = stoptime1.Split(new char[] { Convert.ToChar(":") });
            // Hours and minutes are set through CurrentHour and CurrentMin rather than through the
            // inner text boxes, so how they are shown is left to the time control.
            this.uxStartTime.CurrentHour = int.Parse(value[0]);
            this.uxStartTime.CurrentMin = int.Parse(value[1]);
            this.uxStopTime.CurrentHour = int.Parse(value1[0]);
            this.uxStopTime.CurrentMin = int.Parse(value1[1]);
            this.uxSwitchLeval.LevalValue = Settings.Default.Tab_PS_Profile0_SwitchACmode;
            // The dates go into the pickers as DateTime.ToString text, which uses the current
            // culture, for the pickers to parse back.
            this.uxStartDate.Text = Settings.Default.Tab_PS_Profile0_RS_StartDate.ToString();
            this.uxStopDate.Text = Settings.Default.Tab_PS_Profile0_RS_EndDate.ToString();
            // When a picker's text equals either literal form compared here, it is replaced with
            // the current date and time. Each picker is tested on its own.
            if (this.uxStartDate.Text == "1977/12/12" || this.uxStartDate.Text == "12/12/1977")
            {
                this.uxStartDate.Text = DateTime.Now.ToString();
            }
            if (this.uxStopDate.Text == "1977/12/12" || this.uxStopDate.Text == "12/12/1977")
            {
                this.uxStopDate.Text = DateTime.Now.ToString();
            }
            // The two radio buttons are set from two independent flags. The branches below try
            // settable first, then everyday, then neither.
            this.uxEverydayRadioBtn.IsChecked = Settings.Default.Tab_PS_Profile0_RS_Everyday;
            this.uxSettableRadioBtn.IsChecked = Settings.Default.Tab_PS_Profile0_RS_WeekSchedule_Checked;
            if (this.uxSettableRadioBtn.IsChecked == true)
            {
                // Bits 0x01 through 0x40 map to Monday through Sunday, the layout the apply method
                // writes, and bit 0x80 is not read. Example: a stored 21 checks Monday, Wednesday
                // and Friday and clears the other days.
                int temp = Settings.Default.Tab_PS_Profile0_RS_WeekSchedule;
                if ((temp & 0x01) == 0x01)
                {
                    this.uxMondayCheckBox.IsChecked = true;
                }
                else
                {
                    this.uxMondayCheckBox.IsChecked = false;
                }
                if ((temp & 0x02) == 0x02)
                {
                    this.uxTuesdayCheckBox.IsChecked = true;
                }
                else
                {
                    this.uxTuesdayCheckBox.IsChecked = false;
                }
                if ((temp & 0x04) == 0x04)
                {
                    this.uxWednesdayCheckBox.IsChecked = true;
                }
                else
                {
                    this.uxWednesdayCheckBox.IsChecked = false;
                }
                if ((temp & 0x08) == 0x08)
                {
                    this.uxThursdayCheckBox.IsChecked = true;
                }
                else
                {
                    this.uxThursdayCheckBox.IsChecked = false;
                }
                if ((temp & 0x10) == 0x10)
                {
                    this.uxFridayCheckBox.IsChecked = true;
                }
                else
                {
                    this.uxFridayCheckBox.IsChecked = false;
                }
                if ((temp & 0x20) == 0x20)
                {
                    this.uxSaturdayCheckBox.IsChecked = true;
                }
                else
                {
                    this.uxSaturdayCheckBox.IsChecked = false;
                }
                if ((temp & 0x40) == 0x40)
                {
                    this.uxSundayCheckBox.IsChecked = true;
                }
                else
                {
                    this.uxSundayCheckBox.IsChecked = false;
                }
            }
            else if (this.uxEverydayRadioBtn.IsChecked == true)
            {
                // Everyday shows all seven days checked, without reading the stored mask.
                this.uxMondayCheckBox.IsChecked = true;
                this.uxTuesdayCheckBox.IsChecked = true;
                this.uxWednesdayCheckBox.IsChecked = true;
                this.uxThursdayCheckBox.IsChecked = true;
                this.uxFridayCheckBox.IsChecked = true;
                this.uxSaturdayCheckBox.IsChecked = true;
                this.uxSundayCheckBox.IsChecked = true;
            }
            else if (this.uxEverydayRadioBtn.IsChecked == false && this.uxSettableRadioBtn.IsChecked == false)
            {
                // With neither option chosen, all seven days are cleared, so no checks remain from
                // values shown before this load.
                this.uxMondayCheckBox.IsChecked = false;
                this.uxTuesdayCheckBox.IsChecked = false;
                this.uxWednesdayCheckBox.IsChecked = false;
                this.uxThursdayCheckBox.IsChecked = false;
                this.uxFridayCheckBox.IsChecked = false;
                this.uxSaturdayCheckBox.IsChecked = false;
                this.uxSundayCheckBox.IsChecked = false;
            }
        }

        /// <summary>
        /// 保存再加载设置 profile1
        /// </summary>
        private void LoadUserSavedDefaultSetting_SecondProfile()
        {
            // Profile 2 loader. It has the same colon-separated timing rule, and a bad string
            // throws to the caller.
            string starttime1 = Settings.Default.Tab_PS_Profile1_TS_StartTiming;
            string stoptime1 = Settings.Default.Tab_PS_Profile1_TS_StopTiming;
            string[] value = starttime1.Split(new char[] { Convert.ToChar(":") });
            string[] value1 = stoptime1.Split(new char[] { Convert.ToChar(":") });
            this.uxStartTime1.CurrentHour = int.Parse(value[0]);
            this.uxStartTime1.CurrentMin = int.Parse(value[1]);
            this.uxStopTime1.CurrentHour = int.Parse(value1[0]);
            this.uxStopTime1.CurrentMin = int.Parse(value1[1]);
            this.uxSwitchLeval1.LevalValue = Settings.Default.Tab_PS_Profile1_SwitchACmode;
            this.uxStartDate1.Text = Settings.Default.Tab_PS_Profile1_RS_StartDate.ToString();
            this.uxStopDate1.Text = Settings.Default.Tab_PS_Profile1_RS_EndDate.ToString();
            if (this.uxStartDate1.Text == "1977/12/12" || this.uxStartDate1.Text == "12/12/1977")
            {
                this.uxStartDate1.Text = DateTime.Now.ToString();
            }
            if (this.uxStopDate1.Text == "1977/12/12" || this.uxStopDate1.Text == "12/12/1977")
            {
                this.uxStopDate1.Text = DateTime.Now.ToString();
            }
            this.uxEverydayRadioBtn1.IsChecked = Settings.Default.Tab_PS_Profile1_RS_Everyday;
            this.uxSettableRadioBtn1.IsChecked = Settings.Default.Tab_PS_Profile1_RS_WeekSchedule_Checked;
            if (this.uxSettableRadioBtn1.IsChecked == true)
            {
                // Decodes the profile 2 mask with the same bit-per-day layout as profile 1.
                int temp = Settings.Default.Tab_PS_Profile1_RS_WeekSchedule;
                if ((temp & 0x01) == 0x01)
                {
                    this.uxMondayCheckBox1.IsChecked = true;
                }
                else
                {
                    this.uxMondayCheckBox1.IsChecked = false;
                }
                if ((temp & 0x02) == 0x02)
                {
                    this.uxTuesdayCheckBox1.IsChecked = true;
                }
                else
                {
                    this.uxTuesdayCheckBox1.IsChecked = false;
                }
                if ((temp & 0x04) == 0x04)
                {
                    this.uxWednesdayCheckBox1.IsChecked = true;
                }
                else
                {
                    this.uxWednesdayCheckBox1.IsChecked = false;
                }
                if ((temp & 0x08) == 0x08)
                {
                    this.uxThursdayCheckBox1.IsChecked = true;
                }
                else
                {
                    this.uxThursdayCheckBox1.IsChecked = false;
                }
                if ((temp & 0x10) == 0x10)
                {
                    this.uxFridayCheckBox1.IsChecked = true;
                }
                else
                {
                    this.uxFridayCheckBox1.IsChecked = false;
                }
                if ((temp & 0x20) == 0x20)
                {
                    this.uxSaturdayCheckBox1.IsChecked = true;
                }
                else
                {
                    this.uxSaturdayCheckBox1.IsChecked = false;
                }
                if ((temp & 0x40) == 0x40)
                {
                    this.uxSundayCheckBox1.IsChecked = true;
                }
                else
                {
                    this.uxSundayCheckBox1.IsChecked = false;
                }
            }
            else if (this.uxEverydayRadioBtn1.IsChecked == true)
            {
                // Everyday on profile 2 checks all seven boxes, whatever mask is stored.
                this.uxMondayCheckBox1.IsChecked = true;
                this.uxTuesdayCheckBox1.IsChecked = true;
                this.uxWednesdayCheckBox1.IsChecked = true;
                this.uxThursdayCheckBox1.IsChecked = true;
                this.uxFridayCheckBox1.IsChecked = true;
                this.uxSaturdayCheckBox1.IsChecked = true;
                this.uxSundayCheckBox1.IsChecked = true;
            }
            else if (this.uxEverydayRadioBtn1.IsChecked == false && this.uxSettableRadioBtn1.IsChecked == false)
            {
                this.uxMondayCheckBox1.IsChecked = false;
                this.uxTuesdayCheckBox1.IsChecked = false;
                this.uxWednesdayCheckBox1.IsChecked = false;
                this.uxThursdayCheckBox1.IsChecked = false;
                this.uxFridayCheckBox1.IsChecked = false;
                this.uxSaturdayCheckBox1.IsChecked = false;
                this.uxSundayCheckBox1.IsChecked = false;
            }
        }

        /// <summary>
        /// 保存再加载设置 profile2
        /// </summary>
        private void LoadUserSavedDefaultSetting_ThirdProfile()
        {
            // Profile 3 loader, for the controls with suffix 2.
            string starttime1 = Settings.Default.Tab_PS_Profile2_TS_StartTiming;
            string stoptime1 = Settings.Default.Tab_PS_Profile2_TS_StopTiming;
            string[] value = starttime1.Split(new char[] { Convert.ToChar(":") });
            string[] value1 = stoptime1.Split(new char[] { Convert.ToChar(":") });
            this.uxStartTime2.CurrentHour = int.Parse(value[0]);
            this.uxStartTime2.CurrentMin = int.Parse(value[1]);
            this.uxStopTime2.CurrentHour = int.Parse(value1[0]);
            this.uxStopTime2.CurrentMin = int.Parse(value1[1]);
            this.uxSwitchLeval2.LevalValue = Settings.Default.Tab_PS_Profile2_SwitchACmode;
            this.uxStartDate2.Text = Settings.Default.Tab_PS_Profile2_RS_StartDate.ToString();
            this.uxStopDate2.Text = Settings.Default.Tab_PS_Profile2_RS_EndDate.ToString();
            if (this.uxStartDate2.Text == "1977/12/12" || this.uxStartDate2.Text == "12/12/1977")
            {
                this.uxStartDate2.Text = DateTime.Now.ToString();
            }
            if (this.uxStopDate2.Text == "1977/12/12" || this.uxStopDate2.Text == "12/12/1977")
            {
                this.uxStopDate2.Text = DateTime.Now.ToString();
            }
            this.uxEverydayRadioBtn2.IsChecked = Settings.Default.Tab_PS_Profile2_RS_Everyday;
            this.uxSettableRadioBtn2.IsChecked = Settings.Default.Tab_PS_Profile2_RS_WeekSchedule_Checked;
            if (this.uxSettableRadioBtn2.IsChecked == true)
            {
                // Example: a stored 96 checks Saturday and Sunday only for profile 3.
                int temp = Settings.Default.Tab_PS_Profile2_RS_WeekSchedule;
                if ((temp & 0x01) == 0x01)
                {
                    this.uxMondayCheckBox2.IsChecked = true;
                }
                else
                {
                    this.uxMondayCheckBox2.IsChecked = false;
                }
                if ((temp & 0x02) == 0x02)
                {
                    this.uxTuesdayCheckBox2.IsChecked = true;
                }
                else
                {
                    this.uxTuesdayCheckBox2.IsChecked = false;
                }
                if ((temp & 0x04) == 0x04)
                {
                    this.uxWednesdayCheckBox2.IsChecked = true;
                }
                else
                {
                    this.uxWednesdayCheckBox2.IsChecked = false;
                }
                if ((temp & 0x08) == 0x08)
                {
                    this.uxThursdayCheckBox2.IsChecked = true;
                }
                else
                {
                    this.uxThursdayCheckBox2.IsChecked = false;
                }
                if ((temp & 0x10) == 0x10)
                {
                    this.uxFridayCheckBox2.IsChecked = true;
                }
                else
                {
                    this.uxFridayCheckBox2.IsChecked = false;
                }
                if ((temp & 0x20) == 0x20)
                {
                    this.uxSaturdayCheckBox2.IsChecked = true;
                }
                else
                {
                    this.uxSaturdayCheckBox2.IsChecked = false;
                }
                if ((temp & 0x40) == 0x40)
                {
                    this.uxSundayCheckBox2.IsChecked = true;
                }
                else
                {
                    this.uxSundayCheckBox2.IsChecked = false;
                }
            }
            else if (this.uxEverydayRadioBtn2.IsChecked == true)
            {
                this.uxMondayCheckBox2.IsChecked = true;
                this.uxTuesdayCheckBox2.IsChecked = true;
                this.uxWednesdayCheckBox2.IsChecked = true;
                this.uxThursdayCheckBox2.IsChecked = true;
                this.uxFridayCheckBox2.IsChecked = true;
                this.uxSaturdayCheckBox2.IsChecked = true;
                this.uxSundayCheckBox2.IsChecked = true;
            }
            else if (this.uxEverydayRadioBtn2.IsChecked == false && this.uxSettableRadioBtn2.IsChecked == false)
            {
                this.uxMondayCheckBox2.IsChecked = false;
                this.uxTuesdayCheckBox2.IsChecked = false;
                this.uxWednesdayCheckBox2.IsChecked = false;
                this.uxThursdayCheckBox2.IsChecked = false;
                this.uxFridayCheckBox2.IsChecked = false;
                this.uxSaturdayCheckBox2.IsChecked = false;
                this.uxSundayCheckBox2.IsChecked = false;
            }
        }

        /// <summary>
        /// 保存再加载设置 profile3
        /// </summary>
        private void LoadUserSavedDefaultSetting_FourthProfile()
        {
            // Profile 4 loader, for the controls with suffix 3.
            string starttime1 = Settings.Default.Tab_PS_Profile3_TS_StartTiming;
            string stoptime1 = Settings.Default.Tab_PS_Profile3_TS_StopTiming;
            string[] value = starttime1.Split(new char[] { Convert.ToChar(":") });
            string[] value1 = stoptime1.Split(new char[] { Convert.ToChar(":") });
            this.uxStartTime3.CurrentHour = int.Parse(value[0]);
            this.uxStartTime3.CurrentMin = int.Parse(value[1]);
            this.uxStopTime3.CurrentHour = int.Parse(value1[0]);
            this.uxStopTime3.CurrentMin = int.Parse(value1[1]);
            this.uxSwitchLeval3.LevalValue = Settings.Default.Tab_PS_Profile3_SwitchACmode;
            this.uxStartDate3.Text = Settings.Default.Tab_PS_Profile3_RS_StartDate.ToString();
            this.uxStopDate3.Text = Settings.Default.Tab_PS_Profile3_RS_EndDate.ToString();
            if (this.uxStartDate3.Text == "1977/12/12" || this.uxStartDate3.Text == "12/12/1977")
            {
                this.uxStartDate3.Text = DateTime.Now.ToString();
            }
            if (this.uxStopDate3.Text == "1977/12/12" || this.uxStopDate3.Text == "12/12/1977")
            {
                this.uxStopDate3.Text = DateTime.Now.ToString();
            }
            this.uxEverydayRadioBtn3.IsChecked = Settings.Default.Tab_PS_Profile3_RS_Everyday;
            this.uxSettableRadioBtn3.IsChecked = Settings.Default.Tab_PS_Profile3_RS_WeekSchedule_Checked;
            if (this.uxSettableRadioBtn3.IsChecked == true)
            {
                // Profile 4 mask decode; a stored 127 checks all seven days.
                int temp = Settings.Default.Tab_PS_Profile3_RS_WeekSchedule;
                if ((temp & 0x01) == 0x01)
                {
                    this.uxMondayCheckBox3.IsChecked = true;
                }
                else
                {
                    this.uxMondayCheckBox3.IsChecked = false;
                }
                if ((temp & 0x02) == 0x02)
                {
                    this.uxTuesdayCheckBox3.IsChecked = true;
                }
                else
                {
                    this.uxTuesdayCheckBox3.IsChecked = false;
                }
                if ((temp & 0x04) == 0x04)
                {
                    this.uxWednesdayCheckBox3.IsChecked = true;
                }
                else
                {
                    this.uxWednesdayCheckBox3.IsChecked = false;
                }
                if ((temp & 0x08) == 0x08)
                {
                    this.uxThursdayCheckBox3.IsChecked = true;
                }
                else
                {
                    this.uxThursdayCheckBox3.IsChecked = false;
                }
                if ((temp & 0x10) == 0x10)
                {
                    this.uxFridayCheckBox3.IsChecked = true;
                }
                else
                {
                    this.uxFridayCheckBox3.IsChecked = false;
                }
                if ((temp & 0x20) == 0x20)
                {
                    this.uxSaturdayCheckBox3.IsChecked = true;
                }
                else
                {
                    this.uxSaturdayCheckBox3.IsChecked = false;
                }
                if ((temp & 0x40) == 0x40)
                {
                    this.uxSundayCheckBox3.IsChecked = true;
                }
                else
                {
                    this.uxSundayCheckBox3.IsChecked = false;
                }
            }
            else if (this.uxEverydayRadioBtn3.IsChecked == true)
            {
                this.uxMondayCheckBox3.IsChecked = true;
                this.uxTuesdayCheckBox3.IsChecked = true;
                this.uxWednesdayCheckBox3.IsChecked = true;
                this.uxThursdayCheckBox3.IsChecked = true;
                this.uxFridayCheckBox3.IsChecked = true;
                this.uxSaturdayCheckBox3.IsChecked = true;
                this.uxSundayCheckBox3.IsChecked = true;
            }
            else if (this.uxEverydayRadioBtn3.IsChecked == false && this.uxSettableRadioBtn3.IsChecked == false)
            {
                this.uxMondayCheckBox3.IsChecked = false;
                this.uxTuesdayCheckBox3.IsChecked = false;
                this.uxWednesdayCheckBox3.IsChecked = false;
                this.uxThursdayCheckBox3.IsChecked = false;
                this.uxFridayCheckBox3.IsChecked = false;
                this.uxSaturdayCheckBox3.IsChecked = false;
                this.uxSundayCheckBox3.IsChecked = false;
            }
        }

        /// <summary>
        /// 保存再加载设置 profile4
        /// </summary>
        private void LoadUserSavedDefaultSetting_FiveProfile()
        {
            // Profile 5 loader, for the controls with suffix 4. It is the last loader, so it runs
            // only if the four before it did not throw.
            string starttime1 = Settings.Default.Tab_PS_Profile4_TS_StartTiming;
            string stoptime1 = Settings.Default.Tab_PS_Profile4_TS_StopTiming;
            string[] value = starttime1.Split(new char[] { Convert.ToChar(":") });
            string[] value1 = stoptime1.Split(new char[] { Convert.ToChar(":") });
            this.uxStartTime4.CurrentHour = int.Parse(value[0]);
            this.uxStartTime4.CurrentMin = int.Parse(value[1]);
            this.uxStopTime4.CurrentHour = int.Parse(value1[0]);
            this.uxStopTime4.CurrentMin = int.Parse(value1[1]);
            this.uxSwitchLeval4.LevalValue = Settings.Default.Tab_PS_Profile4_SwitchACmode;
            this.uxStartDate4.Text = Settings.Default.Tab_PS_Profile4_RS_StartDate.ToString();
            this.uxStopDate4.Text = Settings.Default.Tab_PS_Profile4_RS_EndDate.ToString();
            if (this.uxStartDate4.Text == "1977/12/12" || this.uxStartDate4.Text == "12/12/1977")
            {
                this.uxStartDate4.Text = DateTime.Now.ToString();
            }
            if (this.uxStopDate4.Text == "1977/12/12" || this.uxStopDate4.Text == "12/12/1977")
            {
                this.uxStopDate4.Text = DateTime.Now.ToString();
            }
            this.uxEverydayRadioBtn4.IsChecked = Settings.Default.Tab_PS_Profile4_RS_Everyday;
            this.uxSettableRadioBtn4.IsChecked = Settings.Default.Tab_PS_Profile4_RS_WeekSchedule_Checked;
            if (this.uxSettableRadioBtn4.IsChecked == true)
            {
                // Profile 5 mask decode. Only the low seven bits are tested, so a stored value of
                // 128 leaves every day unchecked.
                int temp = Settings.Default.Tab_PS_Profile4_RS_WeekSchedule;
                if ((temp & 0x01) == 0x01)
                {
                    this.uxMondayCheckBox4.IsChecked = true;
                }
                else
                {
                    this.uxMondayCheckBox4.IsChecked = false;
                }
                if ((temp & 0x02) == 0x02)
                {
                    this.uxTuesdayCheckBox4.IsChecked = true;
                }
                else
                {
                    this.uxTuesdayCheckBox4.IsChecked = false;
                }
                if ((temp & 0x04) == 0x04)
                {
                    this.uxWednesdayCheckBox4.IsChecked = true;
                }
                else
                {
                    this.uxWednesdayCheckBox4.IsChecked = false;
                }
                if ((temp & 0x08) == 0x08)
                {
                    this.uxThursdayCheckBox4.IsChecked = true;
                }
                else
                {
                    this.uxThursdayCheckBox4.IsChecked = false;
                }
                if ((temp & 0x10) == 0x10)
                {
                    this.uxFridayCheckBox4.IsChecked = true;
                }
                else
                {
                    this.uxFridayCheckBox4.IsChecked = false;
                }
                if ((temp & 0x20) == 0x20)
                {
                    this.uxSaturdayCheckBox4.IsChecked = true;
                }
                else
                {
                    this.uxSaturdayCheckBox4.IsChecked = false;
                }
                if ((temp & 0x40) == 0x40)
                {
                    this.uxSundayCheckBox4.IsChecked = true;
                }
                else
                {
                    this.uxSundayCheckBox4.IsChecked = false;
                }
            }
            else if (this.uxEverydayRadioBtn4.IsChecked == true)
            {
                this.uxMondayCheckBox4.IsChecked = true;
                this.uxTuesdayCheckBox4.IsChecked = true;
                this.uxWednesdayCheckBox4.IsChecked = true;
                this.uxThursdayCheckBox4.IsChecked = true;
                this.uxFridayCheckBox4.IsChecked = true;
                this.uxSaturdayCheckBox4.IsChecked = true;
                this.uxSundayCheckBox4.IsChecked = true;
            }
            else if (this.uxEverydayRadioBtn4.IsChecked == false && this.uxSettableRadioBtn4.IsChecked == false)
            {
                // Clearing profile 5 when neither radio button is set matches what the other four
                // loaders do.
                this.uxMondayCheckBox4.IsChecked = false;
                this.uxTuesdayCheckBox4.IsChecked = false;
                this.uxWednesdayCheckBox4.IsChecked = false;
                this.uxThursdayCheckBox4.IsChecked = false;
                this.uxFridayCheckBox4.IsChecked = false;
                this.uxSaturdayCheckBox4.IsChecked = false;
                this.uxSundayCheckBox4.IsChecked = false;
            }
        }
        #endregion
    }
}
