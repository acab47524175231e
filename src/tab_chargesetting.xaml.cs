/*
 * A WPF tab that lets the user pick automatic or manual charging, with start and stop battery
 * levels, keeps those choices in application settings and writes them to embedded controller
 * registers F9, F0 and F1. Edits to the checkboxes, level text boxes and level buttons raise
 * ChangeValueEvent so a host can notice them. Nothing reaches the controller until
 * IsApplyPowerPlan is set true, which saves the settings and then syncs them. The access path is
 * chosen once in the constructor: WMI methods through WmiAcpiLib2 when m_MemIO reports WMI 2.0
 * support, otherwise m_MemIO's register reads and writes by hex string.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MSIWMIACPI2;
using ZenraTix.Properties;
using Label = System.Windows.Controls.Label;


namespace ZenraTix
{
    /// <summary>
    /// tab_ChargeSetting.xaml 的互動邏輯
    /// </summary>
    public partial class Tab_ChargeSetting : UserControl, Tab_BasicInterface
    {
        // 自定義事件
        public static readonly RoutedEvent ChangeValueEvent;

        /// <summary>
        /// Serves as the register path and also decides, through bMIOSupportWMI20, which path the
        /// tab uses.
        /// </summary>
        private MemoryIO.MemoryAccess m_MemIO;
        private WmiAcpiLib2 _wmiAcpiLib;
        /// <summary>
        /// False by default and set only in the constructor; every read and write in
        /// CSSyncChargeSettingToEC branches on it.
        /// </summary>
        bool bSupportWMI20;

        private bool isApplyPowerPlan;

        /// <summary>
        /// Maps the interface event onto the routed event, so handlers attached through
        /// Tab_BasicInterface receive the events this tab raises with RaiseEvent.
        /// </summary>
        event RoutedEventHandler Tab_BasicInterface.ChangeValueEvent
        {
            add { this.AddHandler(Tab_ChargeSetting.ChangeValueEvent, value); }
            remove { this.RemoveHandler(Tab_ChargeSetting.ChangeValueEvent, value); }
        }

        public Tab_ChargeSetting()
        {
            InitializeComponent();

            m_MemIO = new MemoryIO.MemoryAccess();
            _wmiAcpiLib = new WmiAcpiLib2();

            if (m_MemIO.bMIOSupportWMI20)
            {
                bSupportWMI20 = true;
            }

            uxTabCS_AutoCharge.Click += new RoutedEventHandler(uxTabCS_AutoCharge_Click);
            uxTabCS_ManualCharge.Click += new RoutedEventHandler(uxTabCS_ManualCharge_Click);

            // Both level text boxes share one handler, which reports a change only after the
            // control has loaded.
            uxStartLevel.uxValueTextBox.TextChanged += uxValueTextBox_TextChanged;
            uxStopLevel.uxValueTextBox.TextChanged += uxValueTextBox_TextChanged;

            // stop level buttons
            uxStopLevel.uxUPBtn.Click += UxStopLevelBtn_Click;
            uxStopLevel.uxDownBtn.Click += UxStopLevelBtn_Click;

            // start level buttons
            uxStartLevel.uxUPBtn.Click += UxStartLevelBtn_Click;
            uxStartLevel.uxDownBtn.Click += UxStartLevelBtn_Click;

            // Runs after the handlers are attached; the text-changed handler still stays silent
            // here because IsLoaded is false during construction.
            LoadingUserSavedSetting();
        }

        /// <summary>
        /// Writes the chosen mode to register F9 and the start and stop levels to F0 and F1. F9 is
        /// read first so that only bit 0x02 is changed and its other bits are written back as read;
        /// when it cannot be read, nothing is written.
        /// </summary>
        private void CSSyncChargeSettingToEC()
        {
            // These values are replaced in both mode branches below: by zeros in auto mode and by
            // a fresh read of the controls in manual mode.
            int start_level = uxStartLevel.LevalValue;
            int stop_level = uxStopLevel.LevalValue;
            String ec_value = null;
            int ec_ret_val = 0;
            byte[] values = new byte[1] { 0x00 };
            String hexString;
            UInt32 uint_val;

            if (bSupportWMI20)
            {
                try
                {
                    byte ucDataIndex0 = 0xF9;
                    byte[] aBuffer0 = new byte[1];
                    try
                    {
                        // Makes up to nine attempts (i from 1 to 9) and stops at the first
                        // success. Byte 1 of the output is formatted as hex text, so both paths
                        // give the same string form for the parse below; a byte of 0x2B gives
                        // "2B". If every attempt fails or throws, ec_value stays null and the
                        // method returns without writing.
                        for (int i = 1; i < 10; i++)
                        {
                            byte[] OutputData;
                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Get_Data, ucDataIndex0, aBuffer0, out OutputData))
                            {
                                ec_value = OutputData[1].ToString("X");
                                break;
                            }
                        }
                    }catch { }
                }
                catch (Exception)
                {
                    // An empty string also leads to the early return below.
                    ec_value = "";
                }
            }
            else
            {
                // The register path returns the value already as hex text.
                ec_value = m_MemIO.Read("F9");
            }

            // When the read fails, nothing is written, so the bits of F9 other than 0x02 are not
            // cleared.
            if (!string.IsNullOrEmpty(ec_value) && !string.IsNullOrWhiteSpace(ec_value))
            {
                values[0] = byte.Parse(ec_value, System.Globalization.NumberStyles.HexNumber);
                // The value read is kept, so only the mode bit changes and the other bits are
                // written back unchanged.
                ec_ret_val = values[0];
            }
            else
            {
                return;
            }

            //If Auto Charge Checked
            if (uxTabCS_AutoCharge.IsChecked == true)
            {
                // Clears bit 0x02 for auto mode; a read of 0x2B (0010 1011) becomes 0x29.
                ec_ret_val &= 0xFD;

                // In auto mode both level registers get zero, whatever the controls show.
                start_level = 0;
                stop_level = 0;

                // The levels become hex text because the register path takes hex strings; the WMI
                // path parses them back into numbers. A level of 80 gives "50".
                hexString = start_level.ToString("X");
                string hexString1 = stop_level.ToString("X");

                if (bSupportWMI20)
                {
                    // A 50 ms pause separates each controller access from the next.
                    System.Threading.Thread.Sleep(50);

                    byte ucDataIndex0 = 0xF9;
                    byte[] aBuffer0 = new byte[1];
                    aBuffer0[0] = Convert.ToByte(ec_ret_val);
                    try
                    {
                        for (int i = 1; i < 10; i++)
                        {
                            byte[] OutputData;

                            // F9 is written before F0 and F1, each with up to nine attempts. If
                            // every attempt fails, nothing is reported and the next register is
                            // still written.
                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, ucDataIndex0, aBuffer0, out OutputData))
                            {
                                break;
                            }
                        }
                    }
                    catch { }
                    System.Threading.Thread.Sleep(50);

                    try
                    {
                        ucDataIndex0 = 0xF0;
                        aBuffer0 = new byte[1];
                        // In auto mode hexString is "0", which parses to 0 and is sent as the
                        // single byte 0x00.
                        uint_val = UInt32.Parse(hexString, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                        aBuffer0[0] = Convert.ToByte(uint_val);
                        for (int i = 1; i < 10; i++)
                        {
                            byte[] OutputData;

                           if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, ucDataIndex0, aBuffer0, out OutputData))
                            {
                                break;
                            }
                        }
                    }catch { }
                    System.Threading.Thread.Sleep(50);

                    try
                    {
                        ucDataIndex0 = 0xF1;
                        aBuffer0 = new byte[1];
                        uint_val = UInt32.Parse(hexString1, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                        aBuffer0[0] = Convert.ToByte(uint_val);
                        for (int i = 1; i < 10; i++)
                        {
                            byte[] OutputData;

                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, ucDataIndex0, aBuffer0, out OutputData))
                            {
                                break;
                            }
                        }
                    }catch { }
                    System.Threading.Thread.Sleep(50);
                }
                else
                {
                    System.Threading.Thread.Sleep(50);

                    // The register path writes the same three registers in the same order, as hex
                    // text.
                    m_MemIO.Write("F9", ec_ret_val.ToString("X"));
                    System.Threading.Thread.Sleep(50);

                    m_MemIO.Write("F0", hexString);
                    System.Threading.Thread.Sleep(50);

                    m_MemIO.Write("F1", hexString1);
                    System.Threading.Thread.Sleep(50);
                }
            }

            // If Manual Charge Checked
            if (uxTabCS_ManualCharge.IsChecked == true)
            {
                // Update Start Level and End Level
                start_level = uxStartLevel.LevalValue;
                stop_level = uxStopLevel.LevalValue;
                hexString = start_level.ToString("X");
                string hexString1 = stop_level.ToString("X");

                // Sets bit 0x02 for manual mode; 0x29 becomes 0x2B.
                ec_ret_val |= 0x02;
                if (bSupportWMI20)
                {
                    System.Threading.Thread.Sleep(50);
                    byte ucDataIndex0 = 0xF9;
                    byte[] aBuffer0 = new byte[1];
                    aBuffer0[0] = Convert.ToByte(ec_ret_val);
                    try
                    {
                        for (int i = 1; i < 10; i++)
                        {
                            byte[] OutputData;

                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, ucDataIndex0, aBuffer0, out OutputData))
                            {
                                break;
                            }
                        }
                    }
                    catch { }
                    System.Threading.Thread.Sleep(50);

                    try
                    {
                        ucDataIndex0 = 0xF0;
                        aBuffer0 = new byte[1];
                        // A level above 255 would make Convert.ToByte throw. The catch then skips
                        // F0, and writing moves on to F1.
                        uint_val = UInt32.Parse(hexString, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                        aBuffer0[0] = Convert.ToByte(uint_val);
                        for (int i = 1; i < 10; i++)
                        {
                            byte[] OutputData;
                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, ucDataIndex0, aBuffer0, out OutputData))
                            {
                                break;
                            }
                        }
                    }catch { }
                    System.Threading.Thread.Sleep(50);

                    try
                    {
                        ucDataIndex0 = 0xF1;
                        aBuffer0 = new byte[1];
                        uint_val = UInt32.Parse(hexString1, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                        aBuffer0[0] = Convert.ToByte(uint_val);
                        for (int i = 1; i < 10; i++)
                        {
                            byte[] OutputData;

                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, ucDataIndex0, aBuffer0, out OutputData))
                            {
                                break;
                            }
                        }
                    }catch { }
                    System.Threading.Thread.Sleep(50);

                }
                else
                {
                    System.Threading.Thread.Sleep(50);

                    // The mode register is sent as hex text, for example "2B".
                    m_MemIO.Write("F9", ec_ret_val.ToString("X"));
                    System.Threading.Thread.Sleep(50);

                    m_MemIO.Write("F0", hexString);
                    System.Threading.Thread.Sleep(50);

                    m_MemIO.Write("F1", hexString1);
                    System.Threading.Thread.Sleep(50);
                }
            }
        }

        /// <summary>
        /// The start-level buttons only report the change; the start level's upper bound is set
        /// from the stop level elsewhere.
        /// </summary>
        private void UxStartLevelBtn_Click(object sender, RoutedEventArgs e)
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs();
            newEventArgs.RoutedEvent = ChangeValueEvent;
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// After reporting the change, each stop-level click moves the start level to 10 below the
        /// stop level and caps it there. A stop level of 85 gives a start level of 75 and a maximum
        /// of 75.
        /// </summary>
        private void UxStopLevelBtn_Click(object sender, RoutedEventArgs e)
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs();
            newEventArgs.RoutedEvent = ChangeValueEvent;
            RaiseEvent(newEventArgs);

            // 同步
            uxStartLevel.LevalValue = uxStopLevel.LevalValue - 10;
            uxStartLevel.MaxValue = uxStopLevel.LevalValue - 10;
        }

        /// <summary>
        /// Restores the controls from Settings.Default. It is used at construction and whenever
        /// IsApplyPowerPlan is set false. The level controls are enabled only in manual mode.
        /// </summary>
        private void LoadingUserSavedSetting()
        {
            uxTabCS_AutoCharge.IsChecked = Settings.Default.Tab_CS_AutoCharge;
            uxTabCS_ManualCharge.IsChecked = Settings.Default.Tab_CS_ManualCharge;

            uxStartLevel.LevalValue = Settings.Default.Tab_CS_MC_StartLevel;
            uxStopLevel.LevalValue = Settings.Default.Tab_CS_MC_StopLevel;

            if (uxTabCS_ManualCharge.IsChecked == true)
            {
                uxStopLevel.IsEnabled = true;
                uxStartLevel.IsEnabled = true;
            }
            else
            {
                uxStopLevel.IsEnabled = false;
                uxStartLevel.IsEnabled = false;
            }

            // Keeps the start level at least 10 below the stop level; a stop level of 80 gives a
            // maximum of 70.
            uxStartLevel.MaxValue = uxStopLevel.LevalValue - 10;
        }

        private void uxValueTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Stops the loading of saved values during construction from being reported as a user
            // edit.
            if (this.IsLoaded)
            {
                RoutedEventArgs newEventArgs = new RoutedEventArgs();
                newEventArgs.RoutedEvent = ChangeValueEvent;
                RaiseEvent(newEventArgs);
            }
        }

        /// <summary>
        /// Reports the change first, then keeps the two checkboxes exclusive. Unchecking manual
        /// turns auto on, disables both levels and resets them to 70 and 80, leaving a maximum
        /// start level of 70.
        /// </summary>
        private void uxTabCS_ManualCharge_Click(object sender, RoutedEventArgs e)
        {
            RoutedEventArgs newEvent = new RoutedEventArgs();
            newEvent.RoutedEvent = ChangeValueEvent;
            RaiseEvent(newEvent);

            if (uxTabCS_ManualCharge.IsChecked == true)
            {
                uxTabCS_AutoCharge.IsChecked = false;
                uxStopLevel.IsEnabled = true;
                uxStartLevel.IsEnabled = true;
            }
            else
            {
                uxTabCS_AutoCharge.IsChecked = true;
                uxStopLevel.IsEnabled = false;
                uxStartLevel.IsEnabled = false;

                uxStartLevel.LevalValue = 70;
                uxStopLevel.LevalValue = 80;

                //Update Max/Min
                uxStartLevel.MaxValue = uxStopLevel.LevalValue - 10;
            }
        }

        /// <summary>
        /// Leaves the tab as unchecking Manual Charge does: Manual unchecked, both levels disabled
        /// and back at 70 and 80, and a change reported.
        /// </summary>
        private void uxTabCS_AutoCharge_Click(object sender, RoutedEventArgs e)
        {
            uxTabCS_ManualCharge.IsChecked = false;
            uxTabCS_ManualCharge_Click(sender, e);
        }

        /// <summary>
        /// Registers the routed event once for the type, with tunnel routing and Tab_BasicInterface
        /// as the owner type.
        /// </summary>
        static Tab_ChargeSetting()
        {
            if (Tab_ChargeSetting.ChangeValueEvent == null)
                Tab_ChargeSetting.ChangeValueEvent = EventManager.RegisterRoutedEvent("Tab_ChargeSetting", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(Tab_BasicInterface));
        }

        /// <summary>
        /// Setting true saves the current choices and writes them to the controller; setting false
        /// discards unsaved edits by reloading the saved ones.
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
                else
                {
                    if(!isApplyPowerPlan)
                    {
                        LoadingUserSavedSetting();
                    }
                }
            }
        }

        /// <summary>
        /// Settings are saved before the controller sync, so they persist even when the sync
        /// returns early because F9 could not be read. The sync reads the controls rather than the
        /// settings, but at this point the two hold the same values.
        /// </summary>
        private void ApplyUserChangingSetting()
        {
            Settings.Default.Tab_CS_AutoCharge = (bool)uxTabCS_AutoCharge.IsChecked;
            Settings.Default.Tab_CS_ManualCharge = (bool)uxTabCS_ManualCharge.IsChecked;
            Settings.Default.Tab_CS_MC_StartLevel = uxStartLevel.LevalValue;
            Settings.Default.Tab_CS_MC_StopLevel = uxStopLevel.LevalValue;

            Settings.Default.Save();
            CSSyncChargeSettingToEC();
        }
    }
}
