/*
 * Passes an entry popup to the IAlertHelper that the MAUI DependencyService resolves, which does
 * the actual display.
 */
using Microsoft.Maui.Controls;
using Shifter.Controls;
using Shifter.DependencyInterface;

namespace Shifter.Manager
{
    public static class AlertManager
    {
        public static void ShowEntryPopup(EntryPopup entryPopup)
        {
            DependencyService.Get<IAlertHelper>().ShowEntryPopup(entryPopup);
        }
    }
}
