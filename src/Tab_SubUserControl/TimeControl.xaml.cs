/*
 * An hour:minute picker built from two text boxes that share one pair of up/down buttons. When
 * either box gets focus, isFocusHourControl records which box the buttons act on, and currentHour
 * or currentMin is loaded from that box's text. The buttons then step that box with wrap-around,
 * from 23 to 00 for hours and from 59 to 00 for minutes. Key and text-change handlers keep each
 * box to at most two digits within 0..23 or 0..59. On focus loss, an emptied box is refilled from
 * the stored value, or the number is padded to two digits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZenraTix.Tab_SubUserControl
{
    /// <summary>
    /// TimeControl.xaml の相互作用ロジック
    /// </summary>
    public partial class TimeControl : UserControl
    {
        /// <summary>
        /// Chooses which box the up/down buttons act on. It starts on the hour box and is set again
        /// each time either box gets focus.
        /// </summary>
        bool isFocusHourControl = true;
        #region 宣言(C#+xaml ３行以内)
        int currentHour;
        public int CurrentHour
        {
            get
            {
                // An empty box yields the value stored at the last focus-in or property access.
                if (string.IsNullOrEmpty(uxHourTB.Text))
                {
                    return currentHour;
                }
                // Reading also normalises the box, e.g. "7" becomes "07".
                currentHour = int.Parse(uxHourTB.Text);
                uxHourTB.Text = currentHour.ToString("00");
                return currentHour;   
            }

            set
            {
                // The value is taken as given, without wrap or range check, so 25 shows as "25".
                currentHour = value;
                uxHourTB.Text = currentHour.ToString("00");
            }
        }
        int currentMin;
        public int CurrentMin 
        {
            get
            {
                if (string.IsNullOrEmpty(uxMinTB.Text))
                {
                    return currentMin;
                }
                int min=int.Parse(uxMinTB.Text);
                // A negative number such as "-5" is read as 59.
                if(min<0)
                {
                    min = 59;
                }
                currentMin = min;
                // As with hours, reading rewrites the box padded, e.g. "3" becomes "03".
                uxMinTB.Text = min.ToString("00");
                return currentMin;
            }
            set
            {
                currentMin = value;
                uxMinTB.Text = currentMin.ToString("00");
            }
        }
        #endregion
        #region 合成(Do) ３行以内
        public TimeControl()
        {
            InitializeComponent();

            // Both boxes share the key filter and the focus handlers, which tell the boxes apart
            // by sender. Only the text-change checks differ, by their upper bound.
            uxHourTB.PreviewKeyDown += UxHourTB_PreviewKeyDown;
            uxHourTB.TextChanged += UxHourTB_TextChanged;
            uxHourTB.GotFocus += UxHourTB_GotFocus;
            uxHourTB.LostFocus += UxHourTB_LostFocus;

            uxMinTB.PreviewKeyDown += UxHourTB_PreviewKeyDown;
            uxMinTB.TextChanged += UxMinTB_TextChanged;
            uxMinTB.GotFocus += UxHourTB_GotFocus;
            uxMinTB.LostFocus += UxHourTB_LostFocus;

            uxDownBtn.Click += UxDownBtn_Click;
            uxUPBtn.Click += UxUPBtn_Click;
        }
        #endregion
        #region 関数(Func)
        /// <summary>
        /// Adds one and wraps with modulo, so hour 23 becomes 00 and minute 59 becomes 00. An empty
        /// box steps from the stored value instead of its text.
        /// </summary>
        private void UxUPBtn_Click(object sender, RoutedEventArgs e)
        {
            //時間フォーカス状態
            if (isFocusHourControl)
            {
                if (string.IsNullOrEmpty(uxHourTB.Text))
                {
                    uxHourTB.Text = ((currentHour + 1) % 24).ToString("00");
                    return;
                }
                //入力値有る
                int hour = int.Parse(uxHourTB.Text) + 1;
                hour = hour % 24;
                // Only the text changes here; currentHour is refreshed on the next focus-in or
                // read of CurrentHour.
                uxHourTB.Text = hour.ToString("00");
            }
            //分フォーカス状態
            else 
            {
                if (string.IsNullOrEmpty(uxMinTB.Text))
                {
                    uxMinTB.Text = ((currentMin + 1) % 60).ToString("00");
                    return;
                }
                //入力値有る
                int min = int.Parse(uxMinTB.Text) + 1;
                min = min % 60;
                uxMinTB.Text = min.ToString("00");
            }
        }
        /// <summary>
        /// C# % keeps the sign of the dividend, so 0 - 1 gives -1 % 24 = -1. The negative checks
        /// then map this to 23 for hours or 59 for minutes.
        /// </summary>
        private void UxDownBtn_Click(object sender, RoutedEventArgs e)
        {
            //時間フォーカス状態
            if (isFocusHourControl)
            {
                //入力値存在しないとき
                if (string.IsNullOrEmpty(uxHourTB.Text))
                {
                    //変換してマイナスになったとき
                    if ((currentHour - 1) % 24 < 0)
                    {
                        uxHourTB.Text = "23";
                        return;
                    }
                    // Otherwise the step starts from the stored value, as the up button's does.
                    uxHourTB.Text = (currentHour - 1).ToString("00");
                }
                else
                {
                    //入力値有る
                    int hour = int.Parse(uxHourTB.Text) - 1;
                    hour = hour % 24;
                    //減算してマイナスになったとき
                    if(hour<0)
                    {
                        hour = 23;
                    }
                    uxHourTB.Text = hour.ToString("00");
                }
            }
            //分フォーカス状態
            else 
            {
                //入力値存在しないとき
                if (string.IsNullOrEmpty(uxMinTB.Text))
                {
                    //変換してマイナスになったとき
                    if ((currentMin - 1) % 60 < 0)
                    {
                        uxMinTB.Text = "59";
                        return;
                    }
                    // The check above has already caught 0, so here the stored minute is at least
                    // 1 and the result stays in 0..58.
                    uxMinTB.Text = (currentMin - 1).ToString("00");
                }
                else
                {
                    //入力値有る
                    int min = int.Parse(uxMinTB.Text) - 1;
                    min = min % 60;
                    //減算してマイナスになったとき
                    if (min < 0)
                    {
                        min = 59;
                    }
                    uxMinTB.Text = min.ToString("00");
                }
            }
        }
        /// <summary>
        /// Records the active box and loads its current text into the stored hour or minute. The
        /// buttons and focus loss later fall back on that value when the box is empty.
        /// </summary>
        private void UxHourTB_GotFocus(object sender, RoutedEventArgs e)
        {
            if ((sender as TextBox) == uxHourTB)
            {
                isFocusHourControl = true;
                currentHour = int.Parse(uxHourTB.Text);
                return;
            }
            else
            {            
                isFocusHourControl = false;
                currentMin = int.Parse(uxMinTB.Text);
                return;
            }
        }

        /// <summary>
        /// An emptied box gets its focus-in value back. Otherwise the number is re-padded, e.g. "5"
        /// becomes "05"; the stored field is not updated here.
        /// </summary>
        private void UxHourTB_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox uxTB = sender as TextBox;
            //テキストが無い場合は以前の時間にする
            if (string.IsNullOrEmpty(uxTB.Text))
            {
                if (uxTB == uxHourTB)
                {
                    uxHourTB.Text = currentHour.ToString("00");
                    return;
                }
                uxMinTB.Text = currentMin.ToString("00");
                return;
            }
            //必ず２桁にしておく
            int num = int.Parse(uxTB.Text);
            uxTB.Text = num.ToString("00");

        }
        #region 関数(Func)
        /// <summary>
        /// 分のテキスト変更時
        /// 数値チェック「数値でない場合」「数値が「60以上」 削除
        /// フォーカスをはずす前から以下全てで条件クリアしている場合以降
        /// 時間,分:02桁保持
        /// </summary>
        private void UxMinTB_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox uxTB = sender as TextBox;
            // Only the first recorded change is checked; its Offset is where the insertion began.
            TextChange[] change = new TextChange[e.Changes.Count];
            e.Changes.CopyTo(change, 0);
            int addOffset = change[0].Offset;
            if (change[0].AddedLength > 0)
            {
                int num = 0;
                // 数字のみであること
                if (!int.TryParse(uxTB.Text, out num))
                {
                    // An insertion that leaves no whole number is removed whole and the caret is
                    // put back where it was.
                    uxTB.Text = uxTB.Text.Remove(addOffset, change[0].AddedLength);
                    uxTB.Select(addOffset, 0);
                    return;
                }
                
                //　数値チェック
                if (num > 59||uxTB.Text.Length>2)
                {
                    // A value above 59 or a third character is rejected. E.g. typing "7" after "6"
                    // gives 67, so the 7 is removed. A padded box such as "05" takes no new digit
                    // until one is deleted or selected over.
                    uxTB.Text = uxTB.Text.Remove(addOffset, change[0].AddedLength);
                    uxTB.Select(addOffset, 0);
                    return;
                }

            }
        }

        private void UxHourTB_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox uxTB = sender as TextBox;
            TextChange[] change = new TextChange[e.Changes.Count];
            e.Changes.CopyTo(change, 0);
            int addOffset = change[0].Offset;
            if (change[0].AddedLength > 0)
            {
                int num = 0;
                // 数字のみであること
                if (!int.TryParse(uxTB.Text, out num))
                {
                    // Non-numeric text loses the whole insertion and the caret returns to where it
                    // began.
                    uxTB.Text = uxTB.Text.Remove(addOffset, change[0].AddedLength);
                    uxTB.Select(addOffset, 0);
                    return;
                }

                //　数値チェック
                if (num > 23 || uxTB.Text.Length > 2)
                {
                    // Same rule with 23 as the limit: "2" followed by "4" gives 24, so the 4 is
                    // removed.
                    uxTB.Text = uxTB.Text.Remove(addOffset, change[0].AddedLength);
                    uxTB.Select(addOffset, 0);
                    return;
                }

            }
        }
        /// <summary>
        /// Shared by both boxes. Any key other than top-row or keypad digits, Back and Delete is
        /// marked handled and never reaches the box.
        /// </summary>
        private void UxHourTB_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //テキスト入力制限する
            // 数字以外は入力できないようにする        
            if (e.Key < Key.D0 || e.Key > Key.D9)
            {
                if (e.Key < Key.NumPad0 || e.Key > Key.NumPad9)
                {
                    if (e.Key != Key.Back && e.Key != Key.Delete)
                    {
                        e.Handled = true;
                    }
                }
            }
        } 
        #endregion
        #endregion
    }
}
