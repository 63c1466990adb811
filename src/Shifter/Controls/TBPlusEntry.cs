namespace Shifter.Controls;
/// <summary>
/// An entry whose keyboard action key shows ActionLabel and runs EnterKeyAction.
/// </summary>
public class TBPlusEntry : Entry
{
    public string ActionLabel { get; set; }
    public Action<EventArgs> EnterKeyAction { get; set; }

    public TBPlusEntry()
    {
        Completed += (sender, e) => EnterKeyAction?.Invoke(e);
    }
}
