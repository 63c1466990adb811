/*
 * Abstract page base requiring subclasses to react to reaching the top or leaving the stack.
 */
namespace Shifter.Views
{
    public abstract class TBPlusContentPage : Shifter.Controls.AgContentPage
    {
        public abstract void PageBroughtToTop();
        public abstract void PagePoppedFromStack();

        /// <summary>
        /// Nothing in this class updates this flag; outside code must set it.
        /// </summary>
        public bool IsOnTop { get; set; }

        public TBPlusContentPage()
        {

        }
    }
}
