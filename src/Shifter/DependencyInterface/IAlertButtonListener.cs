/*
 * Callback contract for alert dialogs: positive click, negative click, or cancellation.
 */
namespace Shifter.DependencyInterface
{
    public interface IAlertButtonListener
    {
        void PositiveButtonClicked();
        void NegativeButtonClicked();
        void Cancelled();
    }
}
