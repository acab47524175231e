/*
 * Grades battery health and runs a five-step refresh: discharge, charge, discharge, charge,
 * finish. DetectBatteryHealthByRuleAndLog reads SMBus values, grades them through
 * CheckBatteryThresholdMatrix into judgementResult and writes a log file. The judgement timer then
 * shows that result on the UI thread as a green, yellow or red image. StartBatteryRefreshProcess
 * saves the power scheme and starts a one-second timer that moves iBatteryRefresh on at RSOC
 * thresholds, while a second timer stops a charge step if AC power is lost. Controller bytes go
 * through WMI ACPI calls or MemoryAccess, chosen by bSupportWMI20, and a power-mode handler
 * follows battery removal and insertion.
 */
using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Cursors = System.Windows.Input.Cursors;
using Clipboard = System.Windows.Clipboard;
using CultureInfo = System.Globalization.CultureInfo;
using Forms = System.Windows.Forms;
using Image = System.Windows.Controls.Image;
using MemoryIO;
using MSIWMIACPI2;
using MSIECO;

namespace ZenraTix
{
    /// <summary>
    /// Tab_BatteryDiagnostic.xaml の相互作用ロジック
    /// </summary>
    /// 
    public partial class Tab_BatteryDiagnostic : UserControl
    {
        /// <summary>
        /// Wires the buttons, decides whether a battery is present, opens the controller access
        /// objects and builds two timers that start stopped. Only if a battery was found does it
        /// run one detection and fire the judgement timer at once.
        /// </summary>
        public Tab_BatteryDiagnostic()
        {
            InitializeComponent();
            // Each button has its own handler. The Stop button on the refresh panel only opens a
            // confirmation, and that dialog's confirm and cancel buttons either stop the refresh
            // or hide the dialog.
            ux_bd_btn_close_utility.Click += new RoutedEventHandler(ux_bd_btn_close_utility_Click);
            ux_bd_btn_start_refresh.Click += new RoutedEventHandler(ux_bd_btn_start_refresh_Click);
            ux_bd_refresh_btn_stop.Click += new RoutedEventHandler(ux_bd_refresh_btn_stop_Click);
            ux_bd_refresh_btn_finish.Click += new RoutedEventHandler(Ux_bd_refresh_btn_finish_Click);
            ux_bd_btn_AC_Battery_remove.Click += new RoutedEventHandler(ux_bd_btn_AC_Battery_remove_Click);
            ux_bd_btn_stop_refresh.Click += new RoutedEventHandler(ux_bd_btn_stop_refresh_Click);
            ux_bd_btn_stop_refresh_cancel.Click += new RoutedEventHandler(ux_bd_btn_stop_refresh_cancel_Click);

            // This must run before the timers are set up and before the b_Battery_exist test
            // further down. It is the call that decides whether a battery is present.
            CheckBatteryStatus();

            // Every later SMBus read, EC read and EC write goes through m_MemIO_t. Its
            // bMIOSupportWMI20 flag is copied once into bSupportWMI20, which picks the WMI path
            // for all later controller access.
            m_MemIO_t = new MemoryAccess();
            _wmiAcpiLib = new WmiAcpiLib2();
            if (m_MemIO_t.bMIOSupportWMI20)
            {
                bSupportWMI20 = true;
            }

            // When CheckBackDoor returns false, the tab tries to close its hosting window. Any
            // exception from the window lookup or from Close is swallowed, so construction goes on
            // to the timers either way.
            if (!m_MemIO_t.CheckBackDoor())
            {
                try
                {
                    Window parentWindow = Window.GetWindow(this);
                    parentWindow.Close();
                }
                catch { }
            }
            // The judgement timer is created stopped. Its callback disables itself first, so each
            // Change(0, 10000) call makes it run just once. It then marshals to the UI thread with
            // Dispatcher.Invoke, because the callback runs on a thread-pool thread, and maps
            // judgementResult to one of three images or to the no-battery or unusable layout.
            WorkTimer_Battery_Judgement = new System.Threading.Timer(state =>
            {
                this.WorkTimer_Battery_Judgement.Change(-1, -1);
                this.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        // The cases must match the strings DetectBatteryHealthByRuleAndLog
                        // assigns, character for character. "Error" and the unusable string with
                        // its trailing space both fall to default.
                        switch (judgementResult)
                        {
                            case "良好":
                                ux_bd_image_battery_green.Visibility = Visibility.Visible;
                                ux_bd_image_battery_yellow.Visibility = Visibility.Hidden;
                                ux_bd_image_battery_red.Visibility = Visibility.Hidden;
                                break;

                            case "劣化がはじまっています":
                                ux_bd_image_battery_green.Visibility = Visibility.Hidden;
                                ux_bd_image_battery_yellow.Visibility = Visibility.Visible;
                                ux_bd_image_battery_red.Visibility = Visibility.Hidden;
                                break;

                            case "交換時期です":
                                ux_bd_image_battery_green.Visibility = Visibility.Hidden;
                                ux_bd_image_battery_yellow.Visibility = Visibility.Hidden;
                                ux_bd_image_battery_red.Visibility = Visibility.Visible;
                                break;

                            default:
                                {
                                    // Default covers "Error", the unusable result set by a PF or
                                    // operation status bit or by failed reads, and an empty
                                    // judgementResult. bPFOccurs picks between the two status
                                    // texts. Either way refresh is disabled and b_Battery_exist is
                                    // cleared, so the matrix later reports "Error" rather than the
                                    // unusable result for failed reads.
                                    ux_bd_txt_show_battery_refresh_status.Text = "実行不可";
                                    if (bPFOccurs)
                                    {
                                        ux_bd_txt_battery_status.Text = "使用不可 ";
                                    }
                                    else
                                    {
                                        ux_bd_txt_battery_status.Text = "バッテリー無し";
                                    }
                                    ux_bd_ready_to_refresh.Visibility = Visibility.Hidden;
                                    ux_bd_cannot_excute.Visibility = Visibility.Visible;

                                    ux_bd_image_battery_green.Visibility = Visibility.Hidden;
                                    ux_bd_image_battery_red.Visibility = Visibility.Hidden;
                                    ux_bd_image_battery_yellow.Visibility = Visibility.Hidden;
                                    ux_bd_btn_start_refresh.IsEnabled = false;
                                    b_Battery_exist = false;
                                    break;
                                }

                        }

                    }
                    catch { }


                });

            }, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);

            // check power status
            WorkTimer_CheckConditions = new System.Threading.Timer(state =>
            {
                // The check timer is armed only when a discharge step ends and a charge step
                // begins, with a 10 s delay and a 6.5 s period. On the UI thread it aborts the
                // refresh if AC power is offline while the refresh panel is visible. It stops
                // itself first, so no later tick repeats the abort.
                this.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        if (Forms.SystemInformation.PowerStatus.PowerLineStatus == Forms.PowerLineStatus.Offline && ux_bd_battery_refresh.Visibility == Visibility.Visible)
                        {
                            WorkTimer_CheckConditions.Change(-1, -1);
                            ux_bd_remove_warning.Visibility = Visibility.Visible;
                            StopBatteryRefreshProcess();
                        }
                    }
                    catch
                    {
                        // Any exception stops the timer, so charge-step monitoring ends until the
                        // next completed discharge step arms it again.
                        WorkTimer_CheckConditions.Change(-1, -1);
                    }
                });

            }, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);

            // CheckBatteryStatus set b_Battery_exist above. Detection reads SMBus and writes a log
            // synchronously inside the constructor, and then the judgement timer shows the result
            // with no delay.
            if (b_Battery_exist)
            {
                DetectBatteryHealthByRuleAndLog();
                WorkTimer_Battery_Judgement.Change(TimeSpan.FromMilliseconds(0), TimeSpan.FromMilliseconds(10000));
            }
            else
            {
                // Marking the battery as removed lets SystemEvents_PowerModeChanged_Tab treat a
                // later report of a battery as an insertion and run detection at that point.
                bBatteryRemove = true;
            }

            // SystemEvents.PowerModeChanged is a static event, so the handler is reached on every
            // power change for as long as this subscription stays in place.
            Microsoft.Win32.SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged_Tab;
        }

        //add for check ACLine plug after battery remove @2019/12/13
        private void SystemEvents_PowerModeChanged_Tab(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            // This handles power status changes. Charge status NoSystemBattery or Unknown is
            // treated as a removed battery. bBatteryRemove makes each transition act only once, in
            // either direction.
            Forms.PowerStatus powerStatus = System.Windows.Forms.SystemInformation.PowerStatus;
            // Only StatusChange events are handled. Suspend and Resume pass through with no
            // effect.
            if (e.Mode == Microsoft.Win32.PowerModes.StatusChange)
            {
                Forms.BatteryChargeStatus batteryChargeStatus = powerStatus.BatteryChargeStatus;
                if (batteryChargeStatus == Forms.BatteryChargeStatus.NoSystemBattery || batteryChargeStatus == Forms.BatteryChargeStatus.Unknown)
                {
                    // Because of the flag, further NoSystemBattery or Unknown reports after the
                    // first are ignored until a battery is seen again.
                    if (bBatteryRemove == false)
                    {
                        bBatteryRemove = true;

                        // A visible refresh panel means a refresh is running. Setting iStatus to 1
                        // makes StopBatteryRefreshProcess end by applying the no-battery layout
                        // after it restores the ready layout, which would otherwise show the start
                        // controls again.
                        if (ux_bd_battery_refresh.Visibility == Visibility.Visible)
                        {
                            WorkTimer_CheckConditions.Change(-1, -1);
                            iStatus = 1;
                            StopBatteryRefreshProcess();
                            ux_bd_remove_warning.Visibility = Visibility.Visible;

                        }
                        else
                        {
                            // With no refresh running, the no-battery layout is applied directly.
                            // It mirrors the one in CheckBatteryStatus but leaves b_Battery_exist
                            // unchanged.
                            ux_bd_txt_show_battery_refresh_status.Text = "実行不可";
                            ux_bd_txt_battery_status.Text = "バッテリー無し";
                            ux_bd_ready_to_refresh.Visibility = Visibility.Hidden;
                            ux_bd_cannot_excute.Visibility = Visibility.Visible;

                            ux_bd_image_battery_green.Visibility = Visibility.Hidden;
                            ux_bd_image_battery_red.Visibility = Visibility.Hidden;
                            ux_bd_image_battery_yellow.Visibility = Visibility.Hidden;
                            ux_bd_btn_start_refresh.IsEnabled = false;
                        }
                    }

                }
                else
                {
                    // A battery is present again after a removal, so the texts are cleared, Start
                    // is enabled, and detection plus one judgement run restore the images.
                    if (bBatteryRemove == true)
                    {
                        bBatteryRemove = false;
                        ux_bd_txt_show_battery_refresh_status.Text = "";
                        ux_bd_txt_battery_status.Text = "";
                        ux_bd_ready_to_refresh.Visibility = Visibility.Visible;
                        ux_bd_cannot_excute.Visibility = Visibility.Hidden;
                        ux_bd_btn_start_refresh.IsEnabled = true;
                        // Detection runs before the timer fires, so the timer reads the fresh
                        // judgementResult. The timer's zero due time then shows it at once.
                        DetectBatteryHealthByRuleAndLog();
                        WorkTimer_Battery_Judgement.Change(TimeSpan.FromMilliseconds(0), TimeSpan.FromMilliseconds(10000));
                    }
                }
            }
        }
        #region Click Event Function

        /// <summary>
        /// iBatteryRefresh is the refresh step, 1 to 5, read by the refresh timer's switch. It is
        /// set back to 1 when step 5 completes and when a refresh is stopped, so each refresh
        /// starts at the first discharge.
        /// </summary>
        private int iBatteryRefresh = 1;
        /// <summary>
        /// b_Battery_exist starts true. CheckBatteryStatus sets it and the judgement timer's
        /// default case clears it. CheckBatteryThresholdMatrix reads it to choose between the
        /// unusable result and "Error" when reads fail.
        /// </summary>
        private bool b_Battery_exist = true;


        public string[] RefreshStatus = {  "未実施",
                                           "完了",
                                           "終了",
                                           "実施中"   };

        public string[] JudgementResult = { "良好",
                                            "劣化がはじまっています",
                                            "交換時期です",
                                            "Error" };

        /// <summary>
        /// WorkTimer_CheckConditions runs only during charge steps 2 and 4. It is armed when a
        /// discharge step ends and stopped when the charge reaches 100, on a stop, and on battery
        /// removal during a refresh.
        /// </summary>
        private System.Threading.Timer WorkTimer_CheckConditions;
        /// <summary>
        /// WorkTimer_Battery_Judgement turns judgementResult into the UI images. Because it
        /// disables itself on each run, it acts as a one-shot that callers arm again with Change.
        /// </summary>
        private System.Threading.Timer WorkTimer_Battery_Judgement;
        /// <summary>
        /// WorkTimer_Battery_Refresh is created on the first refresh and reused after that. Step 5
        /// and StopBatteryRefreshProcess disable it with Change(-1, -1) rather than disposing it.
        /// </summary>
        private System.Threading.Timer WorkTimer_Battery_Refresh;


        static private Guid GUID_MivolixUtility = new Guid("eaceb015-7666-4a2f-8027-50948be4982e");

        string execute_path = AppDomain.CurrentDomain.BaseDirectory;
        string logfile_path = "";

        string BJ_ManufactureYear = "";
        /// <summary>
        /// BJ_CapacityAndCycleCount holds the matrix result: "OK", "Yellow" or "Red", or after
        /// failed reads the unusable string or "Error". The main logic maps only the first three to
        /// graded judgement strings.
        /// </summary>
        string BJ_CapacityAndCycleCount = "";
        /// <summary>
        /// Detection writes judgementResult on the UI thread and the judgement timer reads it. It
        /// starts empty, which the timer's default case shows as no battery or unusable.
        /// </summary>
        string judgementResult = "";
        /// <summary>
        /// refreshStatus is set to "実施中" on start and to "完了" on completion. It is reloaded from
        /// settings whenever a log is written, so after a log it holds the saved status.
        /// </summary>
        string refreshStatus = "未実施";

        /// <summary>
        /// startAnimation marks that the current step has done its one-time setup on its first
        /// tick. Each step sets it true on entry and false on exit, so the next step's setup runs
        /// on the following tick.
        /// </summary>
        bool startAnimation;

        /// <summary>
        /// Each step keeps its own storyboard, so stopping a step acts on the same storyboard that
        /// began it. RunAnimation picks them by step number.
        /// </summary>
        Storyboard storyboard_refresh_image_discharge_step1 = new Storyboard();
        Storyboard storyboard_refresh_image_charge_step2 = new Storyboard();
        Storyboard storyboard_refresh_image_discharge_step3 = new Storyboard();
        Storyboard storyboard_refresh_image_charge_step4 = new Storyboard();
        Storyboard storyboard_refresh_image_complete_step5 = new Storyboard();

        /// <summary>
        /// hour, min and sec are the elapsed refresh time. Each refresh tick advances it by one
        /// second, and StopBatteryRefreshProcess and a restart reset it.
        /// </summary>
        int hour = 0;
        int min = 0;
        int sec = 0;
        /// <summary>
        /// RSOC is the last value of SMBus command "0d", read on each refresh tick. It sets the
        /// green bar width, ends the discharge steps at 5 or below and ends the charge steps at
        /// exactly 100.
        /// </summary>
        int RSOC = 0;

        private MemoryAccess m_MemIO_t;
        /// <summary>
        /// overwrite_log is passed as StreamWriter's append argument. false makes each log write
        /// replace the file's contents rather than add to them.
        /// </summary>
        private bool overwrite_log = false;
        /// <summary>
        /// passtime is the elapsed time shown on the refresh panel, formatted with a space after
        /// each colon, for example "00: 01: 05".
        /// </summary>
        string passtime = "";

        WmiAcpiLib2 _wmiAcpiLib;
        /// <summary>
        /// bSupportWMI20 chooses, at every controller access, between WmiAcpiLib2 Get_Data and
        /// Set_Data calls with up to nine tries, and MemoryAccess Read and Write or SetEC and GetEC
        /// with hex strings.
        /// </summary>
        bool bSupportWMI20 = false;
        bool bBatteryRemove = false;        // check if battery is remove during refresh @2019/12/13
        /// <summary>
        /// iStatus is 1 only between a battery removal during a refresh and the end of the
        /// StopBatteryRefreshProcess call that follows. That method then applies the no-battery
        /// layout and sets it back to 0. Start also resets it.
        /// </summary>
        int iStatus = 0;
        /// <summary>
        /// bPFOccurs is reset at the start of each detection. A PF or operation status bit sets it,
        /// and so do failed reads while a battery is thought present. Together with bErrors it
        /// blocks Start, and it picks the judgement timer's status text.
        /// </summary>
        public bool bPFOccurs = false;
        /// <summary>
        /// bErrors is true when the last detection without PF ended in "Error". When PF was found
        /// it keeps its previous value.
        /// </summary>
        public bool bErrors = false;

        /// <summary>
        /// m_currentPowerSceme holds the scheme that was active before the refresh, so that it can
        /// be restored afterwards. It starts at BALANCED.
        /// </summary>
        int m_currentPowerSceme = (int)ECOModes.BALANCED;

        /// <summary>
        /// The positions are compared with the integers returned by CECO.GetDefaultPowerScheme and
        /// are cast to CECO.EnumECOPS. For that reason the order must stay as it is, with
        /// MIVOLIX_UTILITY at 9.
        /// </summary>
        enum ECOModes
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
            MIVOLIX_UTILITY,
        };

        /// <summary>
        /// Returns to the ready layout after a completed refresh, keeping the step 5 headline, and
        /// puts Stop back and Finish away for the next refresh.
        /// </summary>
        private void Ux_bd_refresh_btn_finish_Click(object sender, RoutedEventArgs e)
        {
            ShowReadyLayout();
            ux_bd_refresh_btn_stop.Visibility = Visibility.Visible;
            ux_bd_refresh_btn_finish.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Cancel only closes the confirmation, and the refresh keeps running.
        /// </summary>
        private void ux_bd_btn_stop_refresh_cancel_Click(object sender, RoutedEventArgs e)
        {
            ux_bd_stop_refresh_warning.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// The confirmation's OK button is the only button route to StopBatteryRefreshProcess. It
        /// aborts the refresh at whatever step it has reached.
        /// </summary>
        public void ux_bd_btn_stop_refresh_Click(object sender, RoutedEventArgs e)
        {
            ux_bd_stop_refresh_warning.Visibility = Visibility.Hidden;
            StopBatteryRefreshProcess();
        }

        private void ux_bd_btn_AC_Battery_remove_Click(object sender, RoutedEventArgs e)
        {
            // Dismisses the warning shown when AC power or the battery was lost during a refresh.
            // The refresh had already been stopped when the warning appeared.
            ux_bd_remove_warning.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Reads the manufacture date field, cycle count, two capacity values, status, and the PF
        /// and operation status words over SMBus. It sets bPFOccurs, bErrors and judgementResult,
        /// shows the result text, and writes a log file under Log in the application folder. It
        /// runs in the constructor, on battery insertion and at step 5 of a refresh, and none of
        /// these callers uses its return value.
        /// </summary>
        private string DetectBatteryHealthByRuleAndLog()
        {
            DateTime currentTime;
            string strCurrentTime = "";

            int i_CycleCount;
            int i_RC;
            int i_FCC;
            int i_Status = 0;

            currentTime = DateTime.Now;
            // strCurrentTime is taken once at the start and becomes the first log line. en-US
            // keeps the digits and separators fixed whatever the user's culture.
            strCurrentTime = currentTime.ToString("yyyy.MM.dd HH:mm:ss", new CultureInfo("en-US"));

            // The raw value becomes a binary string with the most significant bit first, and each
            // character becomes 0 or 1. PadLeft does not shorten longer strings, so -1 gives 32
            // ones. Only the first 16 positions after the reverse are used, and those are the low
            // 16 bits.
            int[] bits = Convert.ToString(m_MemIO_t.RunSMBusCommandAndGetData("1b"), 2)
                .PadLeft(16, '0')
                .Select(c => int.Parse(c.ToString()))
                .ToArray();

            // After the reverse, bits[k] is bit k of the value, least significant first.
            Array.Reverse(bits);

            int[] MA_day = new int[5] { 0, 0, 0, 0, 0 };
            int[] MA_month = new int[4] { 0, 0, 0, 0 };
            int[] MA_Year = new int[7] { 0, 0, 0, 0, 0, 0, 0 };

            string MAday_bits = "";
            string MAmonth_bits = "";
            string MAYear_bits = "";

            // Bits 0–4 are the day, 5–8 the month and 9–15 the year field. The strings are built
            // least significant bit first and reversed before parsing, so each field equals its
            // bits read as a plain number. For a raw value of 23151 that gives day 15, month 3 and
            // year field 45.
            for (int k = 0; k <= 4; k++)
            {
                MA_day[k] = bits[k];
                MAday_bits = MAday_bits + MA_day[k];
            }
            for (int k = 0; k <= 3; k++)
            {
                MA_month[k] = bits[k + 5];
                MAmonth_bits = MAmonth_bits + MA_month[k];
            }
            for (int k = 0; k <= 6; k++)
            {
                MA_Year[k] = bits[k + 9];
                MAYear_bits = MAYear_bits + MA_Year[k];
            }

            char[] charArrayday_bits = MAday_bits.ToCharArray();
            Array.Reverse(charArrayday_bits);

            char[] charArraymonth_bits = MAmonth_bits.ToCharArray();
            Array.Reverse(charArraymonth_bits);

            char[] charArrayYear_bits = MAYear_bits.ToCharArray();
            Array.Reverse(charArrayYear_bits);

            // Convert.ToUInt32 with base 2 parses the reversed strings. uiday_binary is then the
            // value's low five bits, uimonth_binary the next four and uiYear_binary the top seven.
            uint uiday_binary = Convert.ToUInt32(new string(charArrayday_bits), 2);
            uint uimonth_binary = Convert.ToUInt32(new string(charArraymonth_bits), 2);
            uint uiYear_binary = Convert.ToUInt32(new string(charArrayYear_bits), 2);

            // Recombining the fields gives back the low 16 bits of the raw value, and that number
            // is what the log records: 15 + 3 × 32 + 45 × 512 = 23151. A raw -1 logs 65535.
            uint uiYear_month_day = uiday_binary + (uimonth_binary * 32) + (uiYear_binary * 512);

            // A -1 in the cycle count, either capacity or the status marks a failed read for
            // CheckBatteryThresholdMatrix.
            i_CycleCount = m_MemIO_t.RunSMBusCommandAndGetData("17");

            i_FCC = m_MemIO_t.RunSMBusCommandAndGetData("10");

            i_RC = m_MemIO_t.RunSMBusCommandAndGetData("18");

            i_Status = m_MemIO_t.RunSMBusCommandAndGetData("16");

            // Each call returns an array. The PF test needs four entries, the operation test reads
            // entry 0, and the log prints four entries of each.
            int[] i_PFStatusArray = m_MemIO_t.RunSMBusCommandAndGetPFAndOperationStatus("53");
            int[] i_OperationStatusArray = m_MemIO_t.RunSMBusCommandAndGetPFAndOperationStatus("54");

            double judge_year = 0.0;
            try
            {
                DateTime cdate = DateTime.Now;
                uint currentYear = Convert.ToUInt32(cdate.ToString("yyyy", new CultureInfo("en-US")));

                cdate = DateTime.Now;
                // Today's date is formatted and parsed back to drop the time of day, and the
                // manufacture date, with the year field added to 1980, is subtracted from it.
                // Dividing the days by 365.2425 gives the age in years: 2557 days is about 7.0,
                // which grades iAgingB 2. A field combination that is not a valid date, such as
                // month 0 or 13, throws here.
                TimeSpan cdiff = (DateTime.ParseExact(cdate.ToString("yyyyMMdd", new CultureInfo("en-US")), "yyyyMMdd", new CultureInfo("en-US")) - (new DateTime((((int)uiYear_binary) + 1980), (int)uimonth_binary, (int)uiday_binary)));
                judge_year = cdiff.TotalDays / 365.2425;
            }
            catch
            {
                // An age of 0 counts as under six years, so a bad date adds nothing to the
                // verdict.
                judge_year = 0.0;
            }

            //title logic
            bPFOccurs = false;
            try
            {
                int opStatus = i_OperationStatusArray[0] & 0x10;
                if (i_PFStatusArray.Length >= 4)
                {
                    // Any non-zero value among the first four PF entries marks the battery
                    // unusable. Arrays shorter than four skip this test.
                    if (i_PFStatusArray[1] != 0 || i_PFStatusArray[0] != 0 || i_PFStatusArray[3] != 0 || i_PFStatusArray[2] != 0)
                    {
                        judgementResult = "使用不可 ";
                        bPFOccurs = true;
                    }
                }                    
                // Setting bPFOccurs here skips the graded mapping below, so the unusable text
                // stands even when the matrix grades OK.
                if (opStatus != 0)
                {
                    judgementResult = "使用不可 ";
                    bPFOccurs = true;
                }

            }
            catch
            {

            }
            try
            {
                // The division is done in integers before the result is widened to double, so the
                // ratio is truncated. For example, FCC 4200 and RC 5000 give 84, not 84.0. If i_RC
                // is 0, the division throws and the catch leaves BJ_CapacityAndCycleCount with
                // whatever value it held before. A failed read (-1) of either gives -1, which the
                // matrix takes as a failed read.
                double bJ_FC = (i_FCC == -1 || i_RC == -1) ? -1 : i_FCC * 100 / i_RC;
                BJ_CapacityAndCycleCount = CheckBatteryThresholdMatrix(i_CycleCount, bJ_FC, i_Status, judge_year);
            }
            catch
            {

            }

            // Only when no PF was found is the matrix verdict mapped to one of the three graded
            // strings or to "Error". bErrors follows that mapping.
            if (!bPFOccurs)
            {
                //main logic
                if (BJ_CapacityAndCycleCount == "OK")
                {
                    judgementResult = "良好";
                }
                else if (BJ_CapacityAndCycleCount == "Yellow")
                {
                    judgementResult = "劣化がはじまっています";
                }
                else if (BJ_CapacityAndCycleCount == "Red")
                {
                    judgementResult = "交換時期です";
                }
                else
                {
                    judgementResult = "Error";
                }
                if (judgementResult == "Error")
                {
                    bErrors = true;
                }
                else
                {
                    bErrors = false;
                }
            }
            // The status text is updated here on the UI thread. The images change only when the
            // judgement timer runs.
            ux_bd_txt_battery_status.Text = judgementResult;

            // Execute Directory
            string detectlogFolder = AppDomain.CurrentDomain.BaseDirectory;
            // The log folder is Log under the application's base directory. If creating it fails,
            // detectlogFolder stays the base directory and the log is written there.
            string folderdetectlogName = detectlogFolder + "Log\\";
            try
            {
                if (!Directory.Exists(folderdetectlogName))
                {
                    Directory.CreateDirectory(folderdetectlogName); //create folder
                }
                detectlogFolder = folderdetectlogName;
            }
            catch { }

            // Only file names are compared. Every .log file whose name contains today's yyyyMMdd
            // string is counted, whatever its prefix.
            string[] files = Directory.GetFiles(detectlogFolder, "*.log").Select(Path.GetFileName).ToArray();

            string strCurrentDate = "";
            string detectlogName = "";

            currentTime = DateTime.Now;
            strCurrentDate = currentTime.ToString("yyyyMMdd", new CultureInfo("en-US"));
            int logcount = 0;
            foreach (var strfile in files)
            {
                if (strfile.Contains(strCurrentDate))
                {
                    logcount++;
                }
            }
            // With n logs already present for today, the new name ends in n as two digits, so
            // names run Log<date>00.log, Log<date>01.log and so on. Three existing logs give index
            // 03.
            if (logcount == 0)
            {
                detectlogName = "Log" + strCurrentDate + "00" + ".log";
            }
            else
            {
                detectlogName = "Log" + strCurrentDate + logcount.ToString("00") + ".log";
                // From 99 logs on, the OverWriteBatteryLogNum setting supplies the index, and
                // existing files are reused in turn. The setting is saved after each use and wraps
                // to 0 once it reaches 99, so indices 00 to 98 cycle. A setting of 98 writes index
                // 98, and the next call resets the setting and writes 00.
                if (logcount >= 99)
                {
                    if (Properties.Settings.Default.OverWriteBatteryLogNum >= 99)
                    {
                        Properties.Settings.Default.OverWriteBatteryLogNum = 0;
                        Properties.Settings.Default.Save();
                    }
                    detectlogName = "Log" + strCurrentDate + (Properties.Settings.Default.OverWriteBatteryLogNum).ToString("00") + ".log";
                    Properties.Settings.Default.OverWriteBatteryLogNum = Properties.Settings.Default.OverWriteBatteryLogNum + 1;
                    Properties.Settings.Default.Save();
                }
            }

            logfile_path = detectlogFolder + detectlogName;

            //create log file
            try
            {
                // Opening with OpenOrCreate and closing at once makes sure the file exists. The
                // writer then opens it with append set to overwrite_log.
                new FileStream(logfile_path, FileMode.OpenOrCreate).Close();
                StreamWriter writeLog = new StreamWriter(logfile_path, overwrite_log);
                DateTime dt_refreshDate = Properties.Settings.Default.Tab_BD_Last_Refresh_Date;
                int i_BStopCharge = Properties.Settings.Default.Tab_CS_MC_StopLevel;
                // refreshStatus is replaced by the saved last status, so the log shows what
                // settings hold rather than the in-memory value.
                refreshStatus = Properties.Settings.Default.Tab_BD_Last_Refresh_Status;

                writeLog.WriteLine(strCurrentTime);
                writeLog.WriteLine("    Refresh Status = " + refreshStatus);
                // The sentinel date logs an empty refresh date, the same value
                // StopBatteryRefreshProcess treats as never refreshed.
                if (dt_refreshDate.ToString("yyyyMMdd", new CultureInfo("en-US")) == "19771212")
                {
                    writeLog.WriteLine("    Last Refresh date = " + "");
                }
                else
                {
                    writeLog.WriteLine("    Last Refresh date = " + dt_refreshDate.ToString("yyyyMMdd", new CultureInfo("en-US")));
                }
                // Manufacturer Date is the recombined 16-bit field value, not a formatted date.
                writeLog.WriteLine("    Manufacturer Date = " + uiYear_month_day.ToString());
                writeLog.WriteLine("    Cycle Count = " + i_CycleCount.ToString());
                writeLog.WriteLine("    Full Charge Capacity = " + i_FCC.ToString());
                writeLog.WriteLine("    Battery Status = " + i_Status.ToString());
                writeLog.WriteLine("    PF Status (A+B MSB)= " + i_PFStatusArray[0].ToString());
                writeLog.WriteLine("    PF Status (A+B LSB)= " + i_PFStatusArray[1].ToString());
                writeLog.WriteLine("    PF Status (C+D MSB)= " + i_PFStatusArray[2].ToString());
                writeLog.WriteLine("    PF Status (C+D LSB)= " + i_PFStatusArray[3].ToString());
                writeLog.WriteLine("    Operation Status (A MSB)= " + i_OperationStatusArray[0].ToString());
                writeLog.WriteLine("    Operation Status (A LSB)= " + i_OperationStatusArray[1].ToString());
                writeLog.WriteLine("    Operation Status (B MSB)= " + i_OperationStatusArray[2].ToString());
                writeLog.WriteLine("    Operation Status (B LSB)= " + i_OperationStatusArray[3].ToString());
                writeLog.WriteLine("    Stop Charging Threshold = " + i_BStopCharge.ToString());
                writeLog.WriteLine("    Judgement Result = " + judgementResult);
                writeLog.Close();

            }
            catch { }

            // Returns the same string that is left in judgementResult.
            return judgementResult;
        }

        /// <summary>
        /// Combines two grades into "OK", "Yellow" or "Red". iCycleFCB grades the cycle count
        /// against the capacity percentage bJ_FC, and iAgingB grades the age in years. Each grade
        /// is 0, 1 or 2. A -1 input means a failed read. If a battery is thought present, that
        /// gives the unusable result and sets bPFOccurs and judgementResult as side effects;
        /// otherwise it gives "Error".
        /// </summary>
        private string CheckBatteryThresholdMatrix(int cycleCount, double bJ_FC, int batteryStatus_int, double judge_year)
        {
            string strBatteryStatusMatrix = "";
            int iCycleFCB = 0;
            int iAgingB = 0;
            if (cycleCount == -1 || bJ_FC == -1 || batteryStatus_int == -1)
            {
                if (b_Battery_exist == true)
                {
                    bPFOccurs = true;
                    judgementResult = "使用不可 ";
                    return judgementResult;
                }
                else
                {
                    return "Error";
                }

            }

            // Rows are by cycle count and columns by percentage. At 700 or more the grade is 2.
            // From 600 to 699 it is 2 at 70 or less, else 1. From 560 to 599 it is 2 at 65 or
            // less, else 1. From 500 to 559 it is 2 at 65 or less, 1 up to 85 and 0 above. Under
            // 500 it is 2 at 65 or less, 1 up to 80 and 0 above. So 520 cycles at 84 percent grade
            // 1.
            if (cycleCount >= 700) { iCycleFCB = 2; }
            else if (cycleCount >= 600)
            {
                if (bJ_FC <= 65) { iCycleFCB = 2; }
                else if (bJ_FC <= 70) { iCycleFCB = 2; }
                else if (bJ_FC <= 80) { iCycleFCB = 1; }
                else if (bJ_FC <= 85) { iCycleFCB = 1; }
                else if (bJ_FC > 85) { iCycleFCB = 1; }
            }
            else if (cycleCount >= 560)
            {
                if (bJ_FC <= 65) { iCycleFCB = 2; }
                else if (bJ_FC <= 70) { iCycleFCB = 1; }
                else if (bJ_FC <= 80) { iCycleFCB = 1; }
                else if (bJ_FC <= 85) { iCycleFCB = 1; }
                else if (bJ_FC > 85) { iCycleFCB = 1; }
            }
            else if (cycleCount >= 500)
            {
                if (bJ_FC <= 65) { iCycleFCB = 2; }
                else if (bJ_FC <= 70) { iCycleFCB = 1; }
                else if (bJ_FC <= 80) { iCycleFCB = 1; }
                else if (bJ_FC <= 85) { iCycleFCB = 1; }
                else if (bJ_FC > 85) { iCycleFCB = 0; }
            }
            else if (cycleCount < 500)
            {
                if (bJ_FC <= 65) { iCycleFCB = 2; }
                else if (bJ_FC <= 70) { iCycleFCB = 1; }
                else if (bJ_FC <= 80) { iCycleFCB = 1; }
                else if (bJ_FC <= 85) { iCycleFCB = 0; }
                else if (bJ_FC > 85) { iCycleFCB = 0; }
            }


            // Aging diagnosis
            if (judge_year >= 7)
            {
                // An age of 7 years or more grades 2, 6 up to 7 grades 1, and under 6, including
                // the 0 used after a bad date or a future date, grades 0.
                iAgingB = 2;
            }
            else if (judge_year >= 6)
            {
                iAgingB = 1;
            }
            else if (judge_year < 6)
            {
                iAgingB = 0;
            }

            // The grades are combined with bitwise OR, not a maximum. 0|0 is OK. 1|0, 0|1 and 1|1
            // are Yellow. Any 2 gives 2 or 3, which is Red. For example, 520 cycles at 84 percent
            // (1) with an age of 6.5 years (1) gives Yellow, and 450 cycles at 90 percent (0) with
            // 7.2 years (2) gives Red.
            int value = iCycleFCB | iAgingB;
            if (value == 0)
            {
                strBatteryStatusMatrix = "OK";
            }
            else if (value == 1)
            {
                strBatteryStatusMatrix = "Yellow";
            }
            else if (value >= 2)
            {
                strBatteryStatusMatrix = "Red";
            }

            return strBatteryStatusMatrix;
        }

        private void ux_bd_refresh_btn_stop_Click(object sender, RoutedEventArgs e)
        {
            // The panel's Stop button only asks for confirmation. ux_bd_btn_stop_refresh_Click
            // does the stopping.
            ux_bd_stop_refresh_warning.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Start is refused while bPFOccurs or bErrors is set from the last detection. Otherwise
        /// iStatus is cleared and the diagnostic view is swapped for the refresh panel, and the
        /// refresh begins. The check timer and the power-mode handler use this panel's visibility
        /// to tell that a refresh is running.
        /// </summary>
        private void ux_bd_btn_start_refresh_Click(object sender, RoutedEventArgs e)
        {
            if (bPFOccurs || bErrors)
            {
                MessageBox.Show("使用不可");
            }
            else
            {
                iStatus = 0;
                ux_bd_txt_simple_diagnostic.Visibility = Visibility.Hidden;
                ux_bd_txt_battery_status.Visibility = Visibility.Hidden;

                ux_bd_image_battery_green.Visibility = Visibility.Visible;
                ux_bd_image_battery_yellow.Visibility = Visibility.Hidden;
                ux_bd_image_battery_red.Visibility = Visibility.Hidden;
                ux_bd_ready_to_refresh.Visibility = Visibility.Hidden;
                ux_bd_btn_close_utility.Visibility = Visibility.Hidden;
                ux_bd_btn_start_refresh.Visibility = Visibility.Hidden;
                ux_bd_txt_battery_percentage.Visibility = Visibility.Visible;
                ux_bd_image_showChargingStatus_discharge.Visibility = Visibility.Visible;
                ux_bd_image_showChargingStatus_charge.Visibility = Visibility.Hidden;
                ux_bd_battery_refresh.Visibility = Visibility.Visible;

                StartBatteryRefreshProcess();
            }


        }

        /// <summary>
        /// Saves the active power scheme in m_currentPowerSceme, switches to MIVOLIX_UTILITY, marks
        /// the status "実施中" and runs the refresh timer from zero. The timer callback is the whole
        /// refresh: each one-second tick updates the clock and bar, then runs the current step of
        /// the switch on iBatteryRefresh. An exception from the power-scheme calls is swallowed and
        /// the refresh starts anyway.
        /// </summary>
        public void StartBatteryRefreshProcess()
        {
            try
            {
                m_currentPowerSceme = CECO.GetDefaultPowerScheme();
                // If MIVOLIX_UTILITY is already active, the scheme is left as it is, but its value
                // is still saved for restoring.
                if (m_currentPowerSceme != (int)ECOModes.MIVOLIX_UTILITY)
                {
                    CECO.SetECOPowerScheme((CECO.EnumECOPS)ECOModes.MIVOLIX_UTILITY);
                }
            }
            catch { }

            // These locals are captured by the timer callback, which is created only on the first
            // call. Later refreshes reuse these same variables, with the values earlier ticks left
            // in them.
            string tmpString = null;
            int tmpint = 0;
            byte[] tmpByte = new byte[1];

            refreshStatus = "実施中";
            ux_bd_txt_show_battery_refresh_status.Text = refreshStatus;

            // The callback is created once with a zero due time and a one-second period. Later
            // calls reset the clock and status, then restart the existing timer with Change.
            if (WorkTimer_Battery_Refresh == null)
            {
                WorkTimer_Battery_Refresh = new System.Threading.Timer(state =>
                {
                    // The whole tick runs on the UI thread through Dispatcher.Invoke, including
                    // its Thread.Sleep calls, so a tick that writes controller bytes holds the UI
                    // for the length of those sleeps. An exception ends the tick early, and the
                    // seconds count is not advanced.
                    this.Dispatcher.Invoke(() =>
                    {
                        try
                        {
                            // The clock rolls over before it is shown, and sec is increased at the
                            // end of the tick. After 00: 00: 59 is shown, sec becomes 60, and the
                            // next tick shows 00: 01: 00.
                            if (sec == 60)
                            {
                                sec = 0;
                                min = min + 1;
                            }
                            if (min == 60)
                            {
                                min = 0;
                                hour = hour + 1;
                            }
                            passtime = hour.ToString("00") + ": " + min.ToString("00") + ": " + sec.ToString("00");
                            ux_bd_refresh_txt_passing_time.Text = "経過時間: " + passtime;

                            // RSOC drives both the bar and the step thresholds. The bar is 131
                            // pixels wide at 100, and an RSOC of 50 gives 131 × 50 / 100 = 65 in
                            // integer math.
                            RSOC = m_MemIO_t.RunSMBusCommandAndGetData("0d");
                            ux_bd_image_battery_green.Width = (131 * RSOC) / 100;

                            // The percentage text comes from Windows' BatteryLifePercent, a
                            // fraction from 0 to 1, not from RSOC, so the two can differ. A
                            // fraction of 0.5 shows "50%".
                            float s1 = Forms.SystemInformation.PowerStatus.BatteryLifePercent * 100;
                            ux_bd_txt_battery_percentage.Text = s1.ToString() + "%";

                            switch (iBatteryRefresh)
                            {
                                // Step 1, first tick only: read controller byte F9 and set its bit
                                // 1. Then write F9, 99 to F0, 100 to F1 and 4 to FC, 50 ms apart,
                                // before the discharge bit is set. Through WMI the byte read is
                                // out_data[1]. Through MemoryAccess the values are hex strings, so
                                // 99 and 100 go as "63" and "64".
                                case 1:     // discharge 1 start
                                    if (startAnimation == false)
                                    {
                                        if (bSupportWMI20)
                                        {
                                            try
                                            {
                                                byte buffGetData = 0xF9;
                                                byte[] buffSetData = new byte[] { 0x00 };
                                                // Get_Data is tried up to nine times, j from 1 to 9,
                                                // and the first success wins. If every try fails or
                                                // throws, tmpString keeps its previous value.
                                                for (int j = 1; j < 10; j++)
                                                {
                                                    byte[] out_data;
                                                    bool bSucceed = _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Get_Data, buffGetData, buffSetData, out out_data);
                                                    if (bSucceed)
                                                    {
                                                        int command = Convert.ToInt32(out_data[1]);
                                                        tmpString = command.ToString("X");
                                                        break;
                                                    }

                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                e.ToString();
                                            }
                                        }
                                        else
                                        {
                                            tmpString = m_MemIO_t.Read("F9");
                                        }

                                        // An empty read leaves tmpint as it was, so bit 1 is then
                                        // set on that earlier value, or on 0 in the first refresh.
                                        if (!(string.IsNullOrEmpty(tmpString) || string.IsNullOrWhiteSpace(tmpString)))
                                        {
                                            tmpByte[0] = byte.Parse(tmpString, System.Globalization.NumberStyles.HexNumber);
                                            tmpint = tmpByte[0];
                                        }

                                        int lstartCharge = 99;
                                        string startCharge = lstartCharge.ToString("X");
                                        int lstopCharge = 100;
                                        string stopCharge = lstopCharge.ToString("X");

                                        // Only bit 1 is forced on, and the other bits are written
                                        // back as read. A read of 0x01 writes 0x03, which goes as
                                        // "3" through MemoryAccess.
                                        tmpint |= 0x02;

                                        if (bSupportWMI20)
                                        {
                                            System.Threading.Thread.Sleep(50);
                                            byte wmiVariable11 = 0xF9;
                                            byte[] buffSetData11 = new byte[] { 0x00 };
                                            buffSetData11[0] = Convert.ToByte(tmpint);
                                            try
                                            {
                                                // Each Set_Data is tried up to nine times and stops
                                                // at the first success. A write that fails all nine
                                                // tries is passed over, and the next write still
                                                // runs.
                                                for (int i = 1; i < 10; i++)
                                                {
                                                    bool bSucceed = _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, wmiVariable11, buffSetData11, out var out_data11);
                                                    if (bSucceed)
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                e.ToString();
                                            }

                                            System.Threading.Thread.Sleep(50);
                                            byte wmiVariable12 = 0xF0;
                                            byte[] buffSetData12 = new byte[] { 0x00 };
                                            buffSetData12[0] = Convert.ToByte(lstartCharge);
                                            try
                                            {
                                                for (int i = 1; i < 10; i++)
                                                {
                                                    bool bSucceed = _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, wmiVariable12, buffSetData12, out var out_data12);
                                                    if (bSucceed)
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                e.ToString();
                                            }
                                            System.Threading.Thread.Sleep(50);
                                            byte wmiVariable13 = 0xF1;
                                            byte[] buffSetData13 = new byte[] { 0x00 };
                                            buffSetData13[0] = Convert.ToByte(lstopCharge);
                                            try
                                            {
                                                for (int i = 1; i < 10; i++)
                                                {
                                                    bool bSucceed = _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, wmiVariable13, buffSetData13, out var out_data13);
                                                    if (bSucceed)
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                e.ToString();
                                            }

                                            System.Threading.Thread.Sleep(50);
                                            byte wmiVariable14 = 0xFC;
                                            byte[] buffSetData14 = new byte[] { 0x00 };
                                            buffSetData14[0] = Convert.ToByte(0x04);
                                            try
                                            {
                                                for (int i = 1; i < 10; i++)
                                                {
                                                    bool bSucceed = _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, wmiVariable14, buffSetData14, out var out_data14);
                                                    if (bSucceed)
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                e.ToString();
                                            }

                                            System.Threading.Thread.Sleep(51);
                                        }
                                        else
                                        {
                                            System.Threading.Thread.Sleep(50);
                                            m_MemIO_t.Write("F9", tmpint.ToString("X"));

                                            System.Threading.Thread.Sleep(50);
                                            m_MemIO_t.Write("F0", startCharge);//start 0x63

                                            System.Threading.Thread.Sleep(50);
                                            m_MemIO_t.Write("F1", stopCharge);//stop 0x64


                                            System.Threading.Thread.Sleep(50);
                                            m_MemIO_t.Write("FC", "4");//refresh on
                                            System.Threading.Thread.Sleep(51);
                                        }

                                        // Step 1's image appears with the discharge icon, its
                                        // storyboard starts repeating, and the discharge bit is
                                        // set. startAnimation stops this block from running again
                                        // until the step ends.
                                        ux_bd_refresh_image_discharge_step1.Visibility = Visibility.Visible;
                                        ux_bd_image_showChargingStatus_discharge.Visibility = Visibility.Visible;
                                        ux_bd_image_showChargingStatus_charge.Visibility = Visibility.Hidden;
                                        RunAnimation(1, true);
                                        startAnimation = true;
                                        DischargeBattery(true);
                                    }
                                    // While AC is online, the discharge bit is written again on
                                    // every tick with a 100 ms pause, so it is renewed each second
                                    // rather than set once.
                                    if (Forms.SystemInformation.PowerStatus.PowerLineStatus == Forms.PowerLineStatus.Online)
                                    {
                                        DischargeBattery(true);
                                        System.Threading.Thread.Sleep(100);
                                    }
                                    // The step ends at 5% or below, so a reading that skips 5% or a
                                    // refresh started below it still ends the discharge.
                                    if (RSOC <= 5)
                                    {
                                        // Leaving step 1 stops its animation and clears the
                                        // discharge bit so charging can begin. It also shows the
                                        // first connector line and arms the check timer, 10 s
                                        // delay then every 6.5 s, which aborts step 2 if AC goes
                                        // offline.
                                        startAnimation = false;
                                        RunAnimation(1, false);
                                        DischargeBattery(false);
                                        ux_bd_refresh_line1.Visibility = Visibility.Visible;
                                        iBatteryRefresh = 2;
                                        WorkTimer_CheckConditions.Change(TimeSpan.FromMilliseconds(10000), TimeSpan.FromMilliseconds(6500));
                                    }
                                    break;

                                // Step 2 charges. Its first tick shows the charge icon, starts its
                                // animation and clears the discharge bit.
                                case 2://charge
                                    if (startAnimation == false)
                                    {
                                        ux_bd_refresh_image_charge_step2.Visibility = Visibility.Visible;
                                        ux_bd_image_showChargingStatus_discharge.Visibility = Visibility.Hidden;
                                        ux_bd_image_showChargingStatus_charge.Visibility = Visibility.Visible;
                                        RunAnimation(2, true);
                                        startAnimation = true;
                                        DischargeBattery(false);
                                    }
                                    // The discharge bit is cleared again on each tick off AC.
                                    if (Forms.SystemInformation.PowerStatus.PowerLineStatus == Forms.PowerLineStatus.Offline)
                                    {
                                        DischargeBattery(false);
                                        System.Threading.Thread.Sleep(100);
                                    }
                                    // A charge step ends only at an RSOC of exactly 100, so 99
                                    // keeps charging. On leaving, the check timer stops so that
                                    // unplugging during step 3 does not abort it, and the
                                    // discharge bit is set for step 3.
                                    if (RSOC == 100)
                                    {
                                        WorkTimer_CheckConditions.Change(-1, -1);
                                        startAnimation = false;
                                        RunAnimation(2, false);
                                        ux_bd_refresh_line2.Visibility = Visibility.Visible;
                                        DischargeBattery(true);
                                        iBatteryRefresh = 3;
                                    }
                                    break;

                                // Step 3 repeats step 1's discharge without writing F9, F0, F1 or
                                // FC again. It ends at 5 or below and arms the check timer for
                                // step 4.
                                case 3://discharge 3
                                    if (startAnimation == false)
                                    {
                                        ux_bd_refresh_image_discharge_step3.Visibility = Visibility.Visible;
                                        ux_bd_image_showChargingStatus_discharge.Visibility = Visibility.Visible;
                                        ux_bd_image_showChargingStatus_charge.Visibility = Visibility.Hidden;
                                        RunAnimation(3, true);
                                        startAnimation = true;
                                        DischargeBattery(true);
                                        System.Threading.Thread.Sleep(50);
                                    }
                                    if (Forms.SystemInformation.PowerStatus.PowerLineStatus == Forms.PowerLineStatus.Online)
                                    {
                                        DischargeBattery(true);
                                        System.Threading.Thread.Sleep(100);
                                    }
                                    if (RSOC <= 5)
                                    {
                                        startAnimation = false;
                                        RunAnimation(3, false);
                                        DischargeBattery(false);
                                        ux_bd_refresh_line3.Visibility = Visibility.Visible;
                                        WorkTimer_CheckConditions.Change(TimeSpan.FromMilliseconds(10000), TimeSpan.FromMilliseconds(6500));
                                        iBatteryRefresh = 4;
                                    }
                                    break;

                                // Step 4 repeats step 2's charge and ends at exactly 100, stopping
                                // the check timer. Unlike step 2, it does not set the discharge
                                // bit on exit, and step 5 clears it.
                                case 4://charge
                                    if (startAnimation == false)
                                    {
                                        ux_bd_refresh_image_charge_step4.Visibility = Visibility.Visible;
                                        ux_bd_image_showChargingStatus_discharge.Visibility = Visibility.Hidden;
                                        ux_bd_image_showChargingStatus_charge.Visibility = Visibility.Visible;
                                        RunAnimation(4, true);
                                        startAnimation = true;
                                        DischargeBattery(false);
                                        System.Threading.Thread.Sleep(100);
                                    }
                                    if (Forms.SystemInformation.PowerStatus.PowerLineStatus == Forms.PowerLineStatus.Offline)
                                    {
                                        DischargeBattery(false);
                                        System.Threading.Thread.Sleep(100);
                                    }

                                    if (RSOC == 100)
                                    {
                                        WorkTimer_CheckConditions.Change(-1, -1);
                                        startAnimation = false;
                                        RunAnimation(4, false);
                                        ux_bd_refresh_line4.Visibility = Visibility.Visible;
                                        iBatteryRefresh = 5;
                                    }
                                    break;

                                // Step 5 runs once. Its first-tick block stops the refresh timer,
                                // and the rest of the case completes within that same tick.
                                case 5://finish refresh
                                    if (startAnimation == false)
                                    {
                                        ux_bd_refresh_image_complete_step5.Visibility = Visibility.Visible;
                                        RunAnimation(5, true);
                                        DischargeBattery(false);
                                        startAnimation = true;
                                        WorkTimer_Battery_Refresh.Change(-1, -1);
                                    }

                                    // The completed status and time are saved to settings before
                                    // detection runs, so the new log records "完了" and this
                                    // refresh's date.
                                    refreshStatus = "完了";
                                    ux_bd_txt_show_battery_refresh_status.Text = refreshStatus;
                                    // DateTime.Now is saved together with its time, which the
                                    // status text later shows as yyyyMMdd HH:mm:ss.
                                    DateTime dt_refreshDate = DateTime.Now;
                                    Properties.Settings.Default.Tab_BD_Last_Refresh_Status = refreshStatus;
                                    Properties.Settings.Default.Tab_BD_Last_Refresh_Date = dt_refreshDate;
                                    Properties.Settings.Default.Save();
                                    DetectBatteryHealthByRuleAndLog();

                                    // Stop is swapped for Finish, whose handler restores the ready
                                    // layout. The headline texts set here stay until a stop sets
                                    // them back.
                                    ux_bd_refresh_btn_stop.Visibility = Visibility.Hidden;
                                    ux_bd_refresh_btn_finish.Visibility = Visibility.Visible;

                                    ux_bd_txt_simple_dignostic_headline.Text = @"パッテリーリフレッシュ";
                                    ux_bd_txt_simple_dignostic_result.Text = "判定結果";
                                    // The step-5 storyboard is stopped in the same tick that
                                    // started it. The step and flag are reset for the next refresh
                                    // before the judgement timer shows the new verdict.
                                    RunAnimation(5, false);
                                    iBatteryRefresh = 1;
                                    startAnimation = false;
                                    WorkTimer_Battery_Judgement.Change(TimeSpan.FromMilliseconds(0), TimeSpan.FromMilliseconds(10000));

                                    // The charge settings are now written back. The manual levels
                                    // are read from settings first, and F9 is read fresh, as at
                                    // the start of step 1.
                                    int startLevel = Properties.Settings.Default.Tab_CS_MC_StartLevel;
                                    int stopLevel = Properties.Settings.Default.Tab_CS_MC_StopLevel;

                                    string tmpString1 = null;
                                    int tmpint1 = 0;
                                    byte[] tmpByte1 = new byte[1];

                                    if (bSupportWMI20)
                                    {
                                        try
                                        {
                                            byte buffGetData = 0xF9;
                                            byte[] buffSetData = new byte[] { 0x00 };
                                            for (int j = 1; j < 10; j++)
                                            {
                                                byte[] out_data;
                                                bool bSucceed = _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Get_Data, buffGetData, buffSetData, out out_data);
                                                if (bSucceed)
                                                {
                                                    int command = Convert.ToInt32(out_data[1]);
                                                    tmpString1 = command.ToString("X");
                                                    break;
                                                }

                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            e.ToString();
                                        }
                                    }
                                    else
                                    {
                                        tmpString1 = m_MemIO_t.Read("F9");
                                    }

                                    // A failed read leaves tmpint1 at 0.
                                    if (!(string.IsNullOrEmpty(tmpString1) || string.IsNullOrWhiteSpace(tmpString1)))
                                    {
                                        tmpByte1[0] = byte.Parse(tmpString1, System.Globalization.NumberStyles.HexNumber);
                                        tmpint1 = tmpByte1[0];
                                    }

                                    // With automatic charging, bit 1 of F9 is cleared, since AND
                                    // 253 keeps the byte's other seven bits, and F0 and F1 are set
                                    // to 0. A read of 0x03 writes 0x01.
                                    if (Properties.Settings.Default.Tab_CS_AutoCharge == true)
                                    {
                                        tmpint1 = tmpint1 & 253;
                                        startLevel = 0;
                                        stopLevel = 0;
                                        string startCharge = startLevel.ToString("X");
                                        string stopCharge = stopLevel.ToString("X");

                                        if (bSupportWMI20)
                                        {
                                            System.Threading.Thread.Sleep(50);
                                            byte wmiVariable11 = 0xF9;
                                            byte[] buffSetData11 = new byte[] { 0x00 };
                                            buffSetData11[0] = Convert.ToByte(tmpint1);
                                            try
                                            {
                                                for (int i = 1; i < 10; i++)
                                                {
                                                    bool bSucceed = _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, wmiVariable11, buffSetData11, out var out_data11);
                                                    if (bSucceed)
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                e.ToString();
                                            }

                                            System.Threading.Thread.Sleep(50);
                                            byte wmiVariable12 = 0xF0;
                                            byte[] buffSetData12 = new byte[] { 0x00 };
                                            buffSetData12[0] = Convert.ToByte(startLevel);
                                            try
                                            {
                                                for (int i = 1; i < 10; i++)
                                                {
                                                    bool bSucceed = _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, wmiVariable12, buffSetData12, out var out_data12);
                                                    if (bSucceed)
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                e.ToString();
                                            }

                                            System.Threading.Thread.Sleep(50);
                                            byte wmiVariable13 = 0xF1;
                                            byte[] buffSetData13 = new byte[] { 0x00 };
                                            buffSetData13[0] = Convert.ToByte(stopLevel);
                                            try
                                            {
                                                for (int i = 1; i < 10; i++)
                                                {
                                                    bool bSucceed = _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, wmiVariable13, buffSetData13, out var out_data13);
                                                    if (bSucceed)
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                e.ToString();
                                            }
                                            System.Threading.Thread.Sleep(50);
                                        }
                                        else
                                        {
                                            System.Threading.Thread.Sleep(50);
                                            m_MemIO_t.Write("F9", tmpint1.ToString("X"));
                                            System.Threading.Thread.Sleep(50);
                                            m_MemIO_t.Write("F0", startCharge);

                                            System.Threading.Thread.Sleep(50);
                                            m_MemIO_t.Write("F1", stopCharge);
                                            System.Threading.Thread.Sleep(50);
                                        }
                                    }

                                    // With manual charging, bit 1 of F9 is set and F0 and F1 get
                                    // the levels from settings. On the MemoryAccess path these are
                                    // hex strings, so levels 60 and 80 are written as "3C" and
                                    // "50".
                                    if (Properties.Settings.Default.Tab_CS_ManualCharge == true)
                                    {
                                        string l_startlevel = startLevel.ToString("X");
                                        string l_stoplevel = stopLevel.ToString("X");
                                        tmpint1 = tmpint1 | 2;
                                        if (bSupportWMI20)
                                        {
                                            System.Threading.Thread.Sleep(50);
                                            byte wmiVariable11 = 0xF9;
                                            byte[] buffSetData11 = new byte[] { 0x00 };
                                            buffSetData11[0] = Convert.ToByte(tmpint1);
                                            try
                                            {
                                                for (int i = 1; i < 10; i++)
                                                {
                                                    bool bSucceed = _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, wmiVariable11, buffSetData11, out var out_data11);
                                                    if (bSucceed)
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                e.ToString();
                                            }

                                            System.Threading.Thread.Sleep(50);
                                            byte wmiVariable12 = 0xF0;
                                            byte[] buffSetData12 = new byte[] { 0x00 };
                                            buffSetData12[0] = Convert.ToByte(startLevel);
                                            try
                                            {
                                                for (int i = 1; i < 10; i++)
                                                {
                                                    bool bSucceed = _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, wmiVariable12, buffSetData12, out var out_data12);
                                                    if (bSucceed)
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                e.ToString();
                                            }

                                            System.Threading.Thread.Sleep(50);
                                            byte wmiVariable13 = 0xF1;
                                            byte[] buffSetData13 = new byte[] { 0x00 };
                                            buffSetData13[0] = Convert.ToByte(stopLevel);
                                            try
                                            {
                                                for (int i = 1; i < 10; i++)
                                                {
                                                    bool bSucceed = _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, wmiVariable13, buffSetData13, out var out_data13);
                                                    if (bSucceed)
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                e.ToString();
                                            }
                                            System.Threading.Thread.Sleep(50);
                                        }
                                        else
                                        {
                                            System.Threading.Thread.Sleep(50);
                                            m_MemIO_t.Write("F9", tmpint1.ToString("X"));
                                            System.Threading.Thread.Sleep(50);
                                            m_MemIO_t.Write("F0", l_startlevel);
                                            System.Threading.Thread.Sleep(50);
                                            m_MemIO_t.Write("F1", l_stoplevel);
                                            System.Threading.Thread.Sleep(50);
                                        }
                                    }
                                    // FC is written 0x0A at completion, whereas a stop writes 0.
                                    // The lowercase "x" format sends "a" on the MemoryAccess path.
                                    int lrefreshoff = 0x0A;
                                    string refreshoff = lrefreshoff.ToString("x");
                                    if (bSupportWMI20)
                                    {
                                        byte wmiVariable14 = 0xFC;
                                        byte[] buffSetData14 = new byte[] { 0x00 };
                                        buffSetData14[0] = Convert.ToByte(0x0A);
                                        try
                                        {
                                            for (int i = 1; i < 10; i++)
                                            {
                                                bool bSucceed = _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, wmiVariable14, buffSetData14, out var out_data14);
                                                if (bSucceed)
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            e.ToString();
                                        }
                                    }
                                    else
                                    {
                                        m_MemIO_t.Write("FC", refreshoff);
                                    }
                                    System.Threading.Thread.Sleep(50);

                                    // The scheme saved at start is restored by value.
                                    // MIVOLIX_UTILITY restores BALANCED, as does any value outside
                                    // the enum, so a refresh started while the utility scheme was
                                    // already active ends on BALANCED.
                                    switch (m_currentPowerSceme)
                                    {
                                        case (int)ECOModes.ECO_GAMMING:
                                            CECO.SetECOPowerScheme(CECO.EnumECOPS.ECO_GAMMING);
                                            break;

                                        case (int)ECOModes.ECO_MOVIE:
                                            CECO.SetECOPowerScheme(CECO.EnumECOPS.ECO_MOVIE);
                                            break;

                                        case (int)ECOModes.ECO_PRESENTATION:
                                            CECO.SetECOPowerScheme(CECO.EnumECOPS.ECO_PRESENTATION);
                                            break;

                                        case (int)ECOModes.ECO_OFFICE:
                                            CECO.SetECOPowerScheme(CECO.EnumECOPS.ECO_OFFICE);
                                            break;

                                        case (int)ECOModes.ECO_TURBOBATTERY:
                                            CECO.SetECOPowerScheme(CECO.EnumECOPS.ECO_TURBOBATTERY);
                                            break;

                                        case (int)ECOModes.ECO_DISABLE:
                                            CECO.SetECOPowerScheme(CECO.EnumECOPS.ECO_DISABLE);
                                            break;

                                        case (int)ECOModes.BALANCED:
                                        case (int)ECOModes.MIVOLIX_UTILITY:
                                            CECO.SetECOPowerScheme(CECO.EnumECOPS.BALANCED);
                                            break;
                                        case (int)ECOModes.HIGH_PERFORMANCE:
                                            CECO.SetECOPowerScheme(CECO.EnumECOPS.HIGH_PERFORMANCE);
                                            break;
                                        case (int)ECOModes.SAVING:
                                            CECO.SetECOPowerScheme(CECO.EnumECOPS.SAVING);
                                            break;

                                        default:
                                            CECO.SetECOPowerScheme(CECO.EnumECOPS.BALANCED);
                                            break;

                                    }
                                    break;
                            }
                            sec = sec + 1;
                        }
                        catch { }
                    });

                }, null, TimeSpan.FromMilliseconds(0), TimeSpan.FromMilliseconds(1000));
            }
            else
            {
                // A restart reuses the timer. The clock and status are reset here and Change
                // restarts ticking at once, with iBatteryRefresh and startAnimation already reset
                // by step 5 or by the stop.
                hour = 0;
                min = 0;
                sec = 0;
                passtime = "";

                refreshStatus = "実施中";
                ux_bd_txt_show_battery_refresh_status.Text = refreshStatus;

                WorkTimer_Battery_Refresh.Change(TimeSpan.FromMilliseconds(0), TimeSpan.FromMilliseconds(1000));
            }
        }

        /// <summary>
        /// The layout shown when no refresh runs: the refresh panel hidden with its steps cleared,
        /// the diagnostic and the Close and Start buttons shown, and the green bar at its full
        /// width.
        /// </summary>
        private void ShowReadyLayout()
        {
            ux_bd_txt_simple_diagnostic.Visibility = Visibility.Visible;
            ux_bd_txt_battery_status.Visibility = Visibility.Visible;
            ux_bd_ready_to_refresh.Visibility = Visibility.Visible;
            ux_bd_btn_close_utility.Visibility = Visibility.Visible;
            ux_bd_btn_start_refresh.Visibility = Visibility.Visible;
            ux_bd_txt_battery_percentage.Visibility = Visibility.Hidden;
            // Width 131 is the full bar, matching the 131 × RSOC / 100 scale used during a
            // refresh.
            ux_bd_image_battery_green.Width = 131;
            ux_bd_image_showChargingStatus_discharge.Visibility = Visibility.Hidden;
            ux_bd_image_showChargingStatus_charge.Visibility = Visibility.Hidden;
            ux_bd_battery_refresh.Visibility = Visibility.Hidden;
            ux_bd_refresh_image_discharge_step1.Visibility = Visibility.Hidden;
            ux_bd_refresh_image_charge_step2.Visibility = Visibility.Hidden;
            ux_bd_refresh_image_discharge_step3.Visibility = Visibility.Hidden;
            ux_bd_refresh_image_charge_step4.Visibility = Visibility.Hidden;
            ux_bd_refresh_image_complete_step5.Visibility = Visibility.Hidden;
            ux_bd_refresh_line1.Visibility = Visibility.Hidden;
            ux_bd_refresh_line2.Visibility = Visibility.Hidden;
            ux_bd_refresh_line3.Visibility = Visibility.Hidden;
            ux_bd_refresh_line4.Visibility = Visibility.Hidden;
        }

        // add for stop battery resfresh 2019/5/15
        private void StopBatteryRefreshProcess()
        {
            // Aborts a refresh. Both timers stop, the discharge bit is cleared, and the step and
            // clock are reset. The saved power scheme and the charge-setting bytes are restored as
            // at step 5, and FC is written 0. Callers are the stop confirmation, the check timer
            // and the power-mode handler.
            WorkTimer_Battery_Refresh.Change(-1, -1);
            WorkTimer_CheckConditions.Change(-1, -1);

            // The discharge bit is cleared before the UI and byte restores, so it is cleared even
            // if a later call throws.
            DischargeBattery(false);

            iBatteryRefresh = 1;
            hour = 0;
            min = 0;
            sec = 0;
            passtime = "";
            DateTime dt_refreshDate = Properties.Settings.Default.Tab_BD_Last_Refresh_Date;
            // 19771212 marks "never refreshed".
            if (dt_refreshDate.ToString("yyyyMMdd", new CultureInfo("en-US")) != "19771212")
            {
                // A stop is not saved to settings, so the date shown is that of the last completed
                // refresh.
                ux_bd_txt_show_battery_refresh_status.Text = "前回リフレッシュ日: " + Properties.Settings.Default.Tab_BD_Last_Refresh_Date.ToString("yyyyMMdd HH:mm:ss", new CultureInfo("en-US"));
            }
            else
            {
                ux_bd_txt_show_battery_refresh_status.Text = "未実施";
            }
            startAnimation = false;
            RunAnimation(iBatteryRefresh, false);
            // Uses the same mapping as step 5, so MIVOLIX_UTILITY and unknown values restore
            // BALANCED.
            switch (m_currentPowerSceme)
            {
                case (int)ECOModes.ECO_GAMMING:
                    CECO.SetECOPowerScheme(CECO.EnumECOPS.ECO_GAMMING);
                    break;

                case (int)ECOModes.ECO_MOVIE:
                    CECO.SetECOPowerScheme(CECO.EnumECOPS.ECO_MOVIE);
                    break;

                case (int)ECOModes.ECO_PRESENTATION:
                    CECO.SetECOPowerScheme(CECO.EnumECOPS.ECO_PRESENTATION);
                    break;

                case (int)ECOModes.ECO_OFFICE:
                    CECO.SetECOPowerScheme(CECO.EnumECOPS.ECO_OFFICE);
                    break;

                case (int)ECOModes.ECO_TURBOBATTERY:
                    CECO.SetECOPowerScheme(CECO.EnumECOPS.ECO_TURBOBATTERY);
                    break;

                case (int)ECOModes.ECO_DISABLE:
                    CECO.SetECOPowerScheme(CECO.EnumECOPS.ECO_DISABLE);
                    break;

                case (int)ECOModes.BALANCED:
                case (int)ECOModes.MIVOLIX_UTILITY:
                    CECO.SetECOPowerScheme(CECO.EnumECOPS.BALANCED);
                    break;

                case (int)ECOModes.HIGH_PERFORMANCE:
                    CECO.SetECOPowerScheme(CECO.EnumECOPS.HIGH_PERFORMANCE);
                    break;

                case (int)ECOModes.SAVING:
                    CECO.SetECOPowerScheme(CECO.EnumECOPS.SAVING);
                    break;

                default:
                    CECO.SetECOPowerScheme(CECO.EnumECOPS.BALANCED);
                    break;
            }

            // The headline texts return to the simple-diagnostic wording that step 5 replaced.
            // ShowReadyLayout hides the refresh panel, so the check timer and the power handler no
            // longer treat a refresh as running.
            ux_bd_txt_simple_dignostic_headline.Text = "バッテリーICによる";
            ux_bd_txt_simple_dignostic_result.Text = "簡易判定結果";
            ShowReadyLayout();

            // The charge-setting restore below matches step 5's: the same F9 read, the same
            // automatic and manual branches and the same hex forms.
            int startLevel = Properties.Settings.Default.Tab_CS_MC_StartLevel;
            int stopLevel = Properties.Settings.Default.Tab_CS_MC_StopLevel;
            string tmpString = null;
            int tmpint = 0;
            byte[] tmpByte = new byte[1];

            if (bSupportWMI20)
            {
                try
                {
                    byte buffGetData = 0xF9;
                    byte[] buffSetData = new byte[] { 0x00 };
                    for (int j = 1; j < 10; j++)
                    {
                        byte[] out_data;
                        bool bSucceed = _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Get_Data, buffGetData, buffSetData, out out_data);
                        if (bSucceed)
                        {
                            int command = Convert.ToInt32(out_data[1]);
                            tmpString = command.ToString("X");
                            break;
                        }

                    }
                }
                catch (Exception e)
                {
                    e.ToString();
                }
            }
            else
            {
                tmpString = m_MemIO_t.Read("F9");
            }

            if (!(string.IsNullOrEmpty(tmpString) || string.IsNullOrWhiteSpace(tmpString)))
            {
                tmpByte[0] = byte.Parse(tmpString, System.Globalization.NumberStyles.HexNumber);
                tmpint = tmpByte[0];
            }

            // Neither branch runs when both settings are false, so F9, F0 and F1 keep the values
            // step 1 wrote.
            if (Properties.Settings.Default.Tab_CS_AutoCharge == true)
            {
                // 253 is 0xFD, so bit 1 is cleared and the other bits are kept: 0x07 becomes 0x05.
                tmpint = tmpint & 253;
                startLevel = 0;
                stopLevel = 0;
                string startCharge = startLevel.ToString("X");
                string stopCharge = stopLevel.ToString("X");

                if (bSupportWMI20)
                {
                    System.Threading.Thread.Sleep(50);
                    byte wmiVariable11 = 0xF9;
                    // One buffer is reused for all three writes, and its single byte is replaced
                    // before each.
                    byte[] buffSetData = new byte[] { 0x00 };
                    buffSetData[0] = Convert.ToByte(tmpint);
                    try
                    {
                        for (int i = 1; i < 10; i++)
                        {
                            bool bSucceed = _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, wmiVariable11, buffSetData, out var out_data11);
                            if (bSucceed)
                            {
                                break;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        e.ToString();
                    }

                    System.Threading.Thread.Sleep(50);
                    byte wmiVariable12 = 0xF0;

                    buffSetData[0] = Convert.ToByte(startLevel);
                    try
                    {
                        for (int i = 1; i < 10; i++)
                        {
                            bool bSucceed = _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, wmiVariable12, buffSetData, out var out_data12);
                            if (bSucceed)
                            {
                                break;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        e.ToString();
                    }

                    System.Threading.Thread.Sleep(50);
                    byte wmiVariable13 = 0xF1;

                    buffSetData[0] = Convert.ToByte(stopLevel);
                    try
                    {
                        for (int i = 1; i < 10; i++)
                        {
                            bool bSucceed = _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, wmiVariable13, buffSetData, out var out_data13);
                            if (bSucceed)
                            {
                                break;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        e.ToString();
                    }

                    System.Threading.Thread.Sleep(50);
                }
                else
                {
                    System.Threading.Thread.Sleep(50);
                    m_MemIO_t.Write("F9", tmpint.ToString("X"));

                    System.Threading.Thread.Sleep(50);
                    m_MemIO_t.Write("F0", startCharge);

                    System.Threading.Thread.Sleep(50);
                    m_MemIO_t.Write("F1", stopCharge);
                    System.Threading.Thread.Sleep(50);
                }
            }

            if (Properties.Settings.Default.Tab_CS_ManualCharge == true)
            {
                string startCharge = startLevel.ToString("X");
                string stopCharge = stopLevel.ToString("X");
                tmpint = tmpint | 2;
                if (bSupportWMI20)
                {
                    System.Threading.Thread.Sleep(50);
                    byte wmiVariable11 = 0xF9;
                    byte[] buffSetData = new byte[] { 0x00 };
                    buffSetData[0] = Convert.ToByte(tmpint);
                    try
                    {
                        for (int i = 1; i < 10; i++)
                        {
                            bool bSucceed = _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, wmiVariable11, buffSetData, out var out_data11);
                            if (bSucceed)
                            {
                                break;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        e.ToString();
                    }

                    System.Threading.Thread.Sleep(50);
                    byte wmiVariable12 = 0xF0;
                    buffSetData[0] = Convert.ToByte(startLevel);
                    try
                    {
                        for (int i = 1; i < 10; i++)
                        {
                            bool bSucceed = _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, wmiVariable12, buffSetData, out var out_data12);
                            if (bSucceed)
                            {
                                break;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        e.ToString();
                    }

                    System.Threading.Thread.Sleep(50);
                    byte wmiVariable13 = 0xF1;
                    buffSetData[0] = Convert.ToByte(stopLevel);
                    try
                    {
                        for (int i = 1; i < 10; i++)
                        {
                            bool bSucceed = _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, wmiVariable13, buffSetData, out var out_data13);
                            if (bSucceed)
                            {
                                break;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        e.ToString();
                    }
                    System.Threading.Thread.Sleep(50);
                }
                else
                {
                    System.Threading.Thread.Sleep(50);
                    m_MemIO_t.Write("F9", tmpint.ToString("X"));

                    System.Threading.Thread.Sleep(50);
                    m_MemIO_t.Write("F0", startCharge);
                    System.Threading.Thread.Sleep(50);
                    m_MemIO_t.Write("F1", stopCharge);
                    System.Threading.Thread.Sleep(50);
                }

            }
            // FC gets 0 on a stop, against 0x0A at completion.
            int refreshoff = 0x00;
            string r3refreshoff = refreshoff.ToString("x");
            if (bSupportWMI20)
            {
                byte wmiVariable1 = 0xFC;
                byte[] buffSetData1 = new byte[] { 0x00 };
                buffSetData1[0] = Convert.ToByte(0);

                try
                {
                    for (int i = 1; i < 10; i++)
                    {
                        bool bSucceed = _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, wmiVariable1, buffSetData1, out var out_data1);
                        if (bSucceed)
                        {
                            break;
                        }
                    }
                }
                catch (Exception e)
                {
                    e.ToString();
                }
            }
            else
            {
                m_MemIO_t.Write("FC", r3refreshoff);
            }
            System.Threading.Thread.Sleep(50);

            if (iStatus == 1)     // prevent from updating UI after "ux_bd_battery_remove.Visibility = Visibility.Visible;"
            {
                bBatteryRemove = true;      // add for prevent power mode change twice @2019/12/11

                iStatus = 0;        // reset state
                // The no-battery layout is applied after ShowReadyLayout, so it replaces the ready
                // controls that call just showed.
                ux_bd_txt_show_battery_refresh_status.Text = "実行不可";
                ux_bd_txt_battery_status.Text = "バッテリー無し";
                ux_bd_ready_to_refresh.Visibility = Visibility.Hidden;
                ux_bd_cannot_excute.Visibility = Visibility.Visible;

                ux_bd_image_battery_green.Visibility = Visibility.Hidden;
                ux_bd_image_battery_red.Visibility = Visibility.Hidden;
                ux_bd_image_battery_yellow.Visibility = Visibility.Hidden;
                ux_bd_btn_start_refresh.IsEnabled = false;
            }
        }



        /// <summary>
        /// This maps step numbers 1–5 to their storyboard and image. start chooses between start
        /// and stop. Any other step number does nothing.
        /// </summary>
        private void RunAnimation(int step, bool start)
        {
            switch (step)
            {
                case 1:
                    if (start == true)
                    {
                        RunBatteryRefreshAnimation(storyboard_refresh_image_discharge_step1, ux_bd_refresh_image_discharge_step1, "ux_bd_refresh_image_discharge_step1", true);
                    }
                    else
                    {
                        RunBatteryRefreshAnimation(storyboard_refresh_image_discharge_step1, ux_bd_refresh_image_discharge_step1, "ux_bd_refresh_image_discharge_step1", false);
                    }
                    break;

                case 2:
                    if (start == true)
                    {
                        RunBatteryRefreshAnimation(storyboard_refresh_image_charge_step2, ux_bd_refresh_image_charge_step2, "ux_bd_refresh_image_charge_step2", true);
                    }
                    else
                    {
                        RunBatteryRefreshAnimation(storyboard_refresh_image_charge_step2, ux_bd_refresh_image_charge_step2, "ux_bd_refresh_image_charge_step2", false);
                    }
                    break;

                case 3:
                    if (start == true)
                    {
                        RunBatteryRefreshAnimation(storyboard_refresh_image_discharge_step3, ux_bd_refresh_image_discharge_step3, "ux_bd_refresh_image_discharge_step3", true);
                    }
                    else
                    {
                        RunBatteryRefreshAnimation(storyboard_refresh_image_discharge_step3, ux_bd_refresh_image_discharge_step3, "ux_bd_refresh_image_discharge_step3", false);
                    }
                    break;

                case 4:
                    if (start == true)
                    {
                        RunBatteryRefreshAnimation(storyboard_refresh_image_charge_step4, ux_bd_refresh_image_charge_step4, "ux_bd_refresh_image_charge_step4", true);
                    }
                    else
                    {
                        RunBatteryRefreshAnimation(storyboard_refresh_image_charge_step4, ux_bd_refresh_image_charge_step4, "ux_bd_refresh_image_charge_step4", false);
                    }
                    break;

                case 5:
                    if (start == true)
                    {
                        RunBatteryRefreshAnimation(storyboard_refresh_image_complete_step5, ux_bd_refresh_image_complete_step5, "ux_bd_refresh_image_complete_step5", true);
                    }
                    else
                    {
                        RunBatteryRefreshAnimation(storyboard_refresh_image_complete_step5, ux_bd_refresh_image_complete_step5, "ux_bd_refresh_image_complete_step5", false);
                    }
                    break;

            }
        }

        /// <summary>
        /// This sets (discharge = true) or clears bit 0 of controller byte BF over WMI, or CF
        /// through the EC RAM window, and leaves the other bits as read. If the read fails, the
        /// starting value is 0xFF, which is then masked.
        /// </summary>
        public void DischargeBattery(bool discharge)
        {
            uint value = 0xFF;
            if (bSupportWMI20)
            {
                try
                {
                    byte buffGetData = 0xBF;
                    byte[] buffSetData = new byte[] { 0x00 };
                    byte[] out_data = null;
                    for (int j = 1; j < 10; j++)
                    {
                        bool bSucceed = _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Get_Data, buffGetData, buffSetData, out out_data);
                        if (bSucceed)
                        {
                            value = Convert.ToUInt32(out_data[1]);
                            break;
                        }
                    }
                }
                catch (Exception e)
                {
                    e.ToString();
                    value = 0xFF;
                }
            }
            else
            {
                // EC_HIGH and EC_LOW are set before the data read, and the same two calls come
                // before the write below. uint.Parse is not guarded, so an unparsable read throws
                // to the caller; in the refresh timer, the tick's catch swallows it.
                m_MemIO_t.SetEC(m_MemIO_t.EC_HIGH, m_MemIO_t.EC_Ram_Address);
                m_MemIO_t.SetEC(m_MemIO_t.EC_LOW, "CF");
                value = uint.Parse(m_MemIO_t.GetEC(m_MemIO_t.EC_DATA, " "), System.Globalization.NumberStyles.HexNumber);
            }

            // Only bit 0 changes: 0x40 becomes 0x41 when set, and 0x41 becomes 0x40 when cleared.
            // Starting from the 0xFF fallback, setting writes 0xFF and clearing writes 0xFE.
            if (discharge == true)
            {
                value = value | 0x01;
            }
            else
            {
                value = value & 0xFE;
            }

            if (bSupportWMI20)
            {
                // WMI writes go to BF, the same byte read above, with up to nine tries. A write
                // that fails is ignored.
                byte wmiVariable = 0xBF;
                byte[] buffSetData = new byte[] { 0x00 };
                buffSetData[0] = Convert.ToByte(value);
                try
                {
                    for (int i = 1; i < 10; i++)
                    {
                        bool bSucceed = _wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, wmiVariable, buffSetData, out var out_data);
                        if (bSucceed)
                        {
                            break;
                        }
                    }
                }
                catch { }
            }
            else
            {
                m_MemIO_t.SetEC(m_MemIO_t.EC_HIGH, m_MemIO_t.EC_Ram_Address);
                m_MemIO_t.SetEC(m_MemIO_t.EC_LOW, "CF");
                m_MemIO_t.SetEC(m_MemIO_t.EC_DATA, value.ToString("X"));
            }
        }
        //add for check ACLine plug after battery remove @2019/12/13
        private bool CheckACOrBatteryRemove(int p)
        {
            bool remove = false;
            Forms.PowerStatus powerStatus = System.Windows.Forms.SystemInformation.PowerStatus;
            switch (p)
            {
                case 1:
                    if (powerStatus.BatteryChargeStatus == Forms.BatteryChargeStatus.NoSystemBattery)
                    {
                        remove = true;
                    }
                    break;

                case 2:
                    if (powerStatus.PowerLineStatus == Forms.PowerLineStatus.Offline)
                    {
                        remove = true;
                    }
                    break;

                default:
                    remove = false;
                    break;
            }

            return remove;
        }

        /// <summary>
        /// Builds a fade-in (0 to 1 over 500 ms) and a fade-out (1 to 0, starting at 2 s) on the
        /// image's Opacity and adds both to the step's storyboard. With runAnimation true, the
        /// storyboard repeats forever, each cycle lasting 2.5 s, and begins as controllable. With
        /// false, it repeats once and is paused and stopped, which removes the animation and
        /// returns Opacity to its base value.
        /// </summary>
        private void RunBatteryRefreshAnimation(Storyboard storyboard, Image image, string name, bool runAnimation)
        {
            TimeSpan duration = TimeSpan.FromMilliseconds(500);

            #region original

            DoubleAnimation fadein = new DoubleAnimation();
            fadein.From = 0;
            fadein.To = 1;
            fadein.Duration = new Duration(duration);

            DoubleAnimation fadeout = new DoubleAnimation();
            fadeout.From = 1;
            fadeout.To = 0;
            fadeout.Duration = new Duration(duration);
            fadeout.BeginTime = TimeSpan.FromSeconds(2);

            if (runAnimation == false)
            {
                storyboard.RepeatBehavior = new RepeatBehavior(1);
            }
            else
            {
                storyboard.RepeatBehavior = RepeatBehavior.Forever;
            }

            // Targets are resolved by name in the namescope of image, so name must be the x:Name
            // of the image being animated.
            Storyboard.SetTargetName(fadein, name);
            Storyboard.SetTargetProperty(fadein, new PropertyPath("Opacity"));
            storyboard.Children.Add(fadein);

            if (runAnimation == false)
            {
                storyboard.Pause(image);
                storyboard.Stop(image);
            }
            else
            {
                // Begin with isControllable true lets the later Pause and Stop calls on the same
                // image act on this running storyboard.
                storyboard.Begin(image, true);
            }

            Storyboard.SetTargetName(fadeout, name);
            Storyboard.SetTargetProperty(fadeout, new PropertyPath("Opacity"));
            storyboard.Children.Add(fadeout);

            if (runAnimation == false)
            {
                storyboard.Pause(image);
                storyboard.Stop(image);
            }
            else
            {
                // Begin is called again after the fade-out is added, so the running storyboard
                // includes both children.
                storyboard.Begin(image, true);
            }

            #endregion
        }

        /// <summary>
        /// Close hides the hosting window rather than closing it, so the tab and its timers stay
        /// alive. A failure to find the window is swallowed.
        /// </summary>
        private void ux_bd_btn_close_utility_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Window parentWindow = Window.GetWindow(this);
                parentWindow.Visibility = Visibility.Hidden;
            }
            catch { }
        }
        #endregion

        #region Checking Function

        /// <summary>
        /// Charge status NoSystemBattery or Unknown means no battery. In that case refresh is
        /// disabled and false is returned. Otherwise the last refresh status is shown, with the
        /// date added when the status is "完了".
        /// </summary>
        private bool CheckBatteryStatus()
        {
            // Only the Windows power status is used, not SMBus, so this can run before m_MemIO_t
            // exists.
            Forms.BatteryChargeStatus batteryChargeStatus = Forms.SystemInformation.PowerStatus.BatteryChargeStatus;
            if (batteryChargeStatus == Forms.BatteryChargeStatus.NoSystemBattery || batteryChargeStatus == Forms.BatteryChargeStatus.Unknown)
            {
                ux_bd_txt_show_battery_refresh_status.Text = "実行不可";
                ux_bd_txt_battery_status.Text = "バッテリー無し";
                ux_bd_ready_to_refresh.Visibility = Visibility.Hidden;
                ux_bd_cannot_excute.Visibility = Visibility.Visible;

                ux_bd_image_battery_green.Visibility = Visibility.Hidden;
                ux_bd_image_battery_red.Visibility = Visibility.Hidden;
                ux_bd_image_battery_yellow.Visibility = Visibility.Hidden;
                ux_bd_btn_start_refresh.IsEnabled = false;
                b_Battery_exist = false;
            }
            else
            {
                ux_bd_txt_show_battery_refresh_status.Text = Properties.Settings.Default.Tab_BD_Last_Refresh_Status;
                if (ux_bd_txt_show_battery_refresh_status.Text == "完了")
                {
                    ux_bd_txt_show_battery_refresh_status.Text = "前回リフレッシュ日: " + Properties.Settings.Default.Tab_BD_Last_Refresh_Date.ToString("yyyyMMdd HH:mm:ss", new CultureInfo("en-US"));
                }
                b_Battery_exist = true;
            }
            return b_Battery_exist;

        }

        #endregion
    }
}
