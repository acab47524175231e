/*
 * A percent spin box: a text box that shows a two-digit value with a trailing "%", and up and down
 * buttons that step the value by 10. All handlers share the field levalValue. Focus-in loads it
 * from the text and the buttons step it. Focus loss parses it, clamps it to MinValue..MaxValue and
 * rewrites the text. The LevalValue property reads or writes it. Key and text-change handlers
 * filter typed input before any parse.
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
    /// LevelUC.xaml の相互作用ロジック
    /// </summary>
    public partial class LevelUC : UserControl
    {
        #region 宣言(C#+xaml ３行以内)
        /// <summary>
        /// These bounds apply on focus loss and to the buttons. The text-change check also uses
        /// MinValue to refuse a first digit that cannot reach it.
        /// </summary>
        int maxValue = 60;
        public int MaxValue { get { return maxValue; } set { maxValue = value; } }
        int minValue = 0;
        public int MinValue { get { return minValue; } set { minValue = value; } }

        /// <summary>
        /// Stored value shared by all handlers. While typing, the text box holds the live value,
        /// and this field is refreshed from it on focus-in, on focus loss and when LevalValue is
        /// read.
        /// </summary>
        int levalValue;
        public int LevalValue
        {
            get
            {
                // With an empty box, or one holding only "%", the last stored value is returned
                // instead of parsing.
                if(string.IsNullOrWhiteSpace(uxValueTextBox.Text.Replace("%", "")))
                {
                    return levalValue;
                }
                string textValue = uxValueTextBox.Text.Replace("%", "");
                // Reading does not clamp: with MaxValue 60 and "75%" typed, 75 is returned until
                // focus loss rewrites the box.
                levalValue = int.Parse(textValue);
                return levalValue;
            }

            set
            {
                levalValue = value;
                // Writing also skips the bounds. "00" pads to two digits, so 5 shows as "05%" and
                // 100 as "100%".
                uxValueTextBox.Text = levalValue.ToString("00") + "%";
            }
        }

        #endregion
        #region 合成(Do) ３行以内
        public LevelUC()
        {
            InitializeComponent();
            // Typed input passes the key filter first and then the text-change check; the focus
            // handlers load and commit the value.
            uxValueTextBox.PreviewKeyDown += UxValueTextBox_PreviewKeyDown;
            uxValueTextBox.TextChanged += UxValueTextBox_TextChanged;
            uxValueTextBox.GotFocus += UxValueTextBox_GotFocus;
            uxValueTextBox.LostFocus += UxValueTextBox_LostFocus;

            uxDownBtn.Click += UxDownBtn_Click;
            uxUPBtn.Click += UxUPBtn_Click;
        }
        #endregion

        #region 関数(Func)
        private void UxValueTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // An emptied box is refilled from the stored value instead of being parsed.
            if (string.IsNullOrWhiteSpace(uxValueTextBox.Text.Replace("%", "")))
            {
                uxValueTextBox.Text = levalValue.ToString("00") + "%";
                return;
            }
            string textValue = uxValueTextBox.Text.Replace("%", "");

            //levalValue取得
            levalValue = int.Parse(textValue);
            //最小値が入力考慮
            if (levalValue < minValue)
            {
                levalValue = minValue;
            }
            //最大値が入力考慮
            if (levalValue > maxValue)
            {
                levalValue = maxValue;
            }

            // E.g. "75%" with MaxValue 60 is written back as "60%", and "5%" as "05%".
            uxValueTextBox.Text = levalValue.ToString("00") + "%";
        }

        private void UxValueTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // 矢印ボタンでのインクリメント・デクリメント、入力チェック時に使うため、
            // テキスト取得時にlevalValueに代入。
            string textValue = uxValueTextBox.Text.Replace("%", "");
            levalValue = int.Parse(textValue);
        }

        private void UxValueTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox uxTB = sender as TextBox;
            // Only the first recorded change is checked; its Offset and AddedLength locate the
            // inserted text.
            TextChange[] change = new TextChange[e.Changes.Count];
            e.Changes.CopyTo(change, 0);
            int addOffset = change[0].Offset;
            if (change[0].AddedLength > 0)
            {
                int leval = 0;
                // 数字のみであること
                 string replaceText=uxValueTextBox.Text.Replace("%","");
                // A text that does not parse as a whole number, e.g. one holding a letter or a
                // decimal point, has the whole insertion removed and the caret restored.
                if (!int.TryParse(replaceText, out leval))
                {
                    //文字列削除
                    uxTB.Text = uxTB.Text.Remove(addOffset, change[0].AddedLength);
                    //カーソルをもどす
                    uxTB.Select(addOffset, 0);
                    return;
                }
                //　数値チェック
                // More than four characters, or a digit that cannot grow into a value of at least
                // MinValue, is rejected. E.g. with MinValue 20, "1" gives 10 < 20 and is removed.
                if (uxTB.Text.Length>4 || leval*10 <minValue)
                {
                    // The length counts the "%", so "100%" passes and "1000%" does not. This
                    // branch removes one character at the offset, not the whole insertion.
                    uxTB.Text = uxTB.Text.Remove(addOffset, 1);
                    //カーソルをもどす
                    uxTB.Select(addOffset, 0);
                    return;
                }
            }
        }

        /// <summary>
        /// Only top-row and keypad digits, Back and Delete get through; every other key, "%"
        /// included, is marked handled and never reaches the box.
        /// </summary>
        private void UxValueTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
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
        private void UxUPBtn_Click(object sender, RoutedEventArgs e)
        {
            // A step past the bound is refused, not cut short: at 55 with MaxValue 60 the value
            // stays 55.
            if (levalValue + 10 <= maxValue)
            {
                uxValueTextBox.Text = (levalValue + 10).ToString("00") + "%";
                levalValue += 10;
            }
        }

        private void UxDownBtn_Click(object sender, RoutedEventArgs e)
        {
            // Likewise at 5 with MinValue 0: 5 - 10 = -5 is below the bound, so nothing changes.
            if (levalValue - 10 >= minValue)
            {
                uxValueTextBox.Text = (levalValue - 10).ToString("00") + "%";
                levalValue -= 10;
            }
        } 
        #endregion
    }
}
