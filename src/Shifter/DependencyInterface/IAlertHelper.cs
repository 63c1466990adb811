/*
 * Puts display of an EntryPopup control behind an injectable interface.
 */
using Shifter.Controls;

namespace Shifter.DependencyInterface
{
    public interface IAlertHelper
    {
        void ShowEntryPopup(EntryPopup entryPopup);
    }
}
