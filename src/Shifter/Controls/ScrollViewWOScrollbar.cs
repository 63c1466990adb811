namespace Shifter.Controls;
/// <summary>
/// A scroll view that shows no scroll bars.
/// </summary>
public class ScrollViewWOScrollbar : ScrollView
{
    public ScrollViewWOScrollbar()
    {
        HorizontalScrollBarVisibility = ScrollBarVisibility.Never;
        VerticalScrollBarVisibility = ScrollBarVisibility.Never;
    }
}
