namespace Shifter.Controls;
/// <summary>
/// A control that raises its Clicked handler when asked to.
/// </summary>
public interface IClickedHandler
{
    void InvokeClickedHandler(object sender, EventArgs e);
}
