/*
 * Contract for tabs that raise a value-change event and carry a power-plan flag.
 */
using System.Windows;

namespace ZenraTix
{
    internal interface Tab_BasicInterface
    {
        event RoutedEventHandler ChangeValueEvent;

        bool IsApplyPowerPlan { get; set; }
    }
}
