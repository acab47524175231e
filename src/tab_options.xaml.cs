/*
 * An options tab whose only behavior is a button that clears the stored power plan through
 * SettingPowerPlan.ClearValue.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZenraTix
{
    /// <summary>
    /// tab_Options.xaml 的互動邏輯
    /// </summary>
    public partial class Tab_Options : UserControl
    {
        public Tab_Options()
        {
            InitializeComponent();
            uxClearPlanBtn.Click += UxClearPlanBtn_Click;
        }

        private void UxClearPlanBtn_Click(object sender, RoutedEventArgs e)
        {
            SettingPowerPlan.ClearValue();
        }
    }
}
