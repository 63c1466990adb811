namespace Shifter.Controls;
/// <summary>
/// A key pressed on a hardware keyboard, named as the platform names it (for example "Escape").
/// </summary>
public class KeyEventArgs : EventArgs
{
    public string Key { get; set; }
}
