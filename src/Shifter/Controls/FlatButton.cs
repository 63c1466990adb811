namespace Shifter.Controls;
/// <summary>
/// A button drawn flat, without the platform's raised look.
/// </summary>
public class FlatButton : Button
{
}
