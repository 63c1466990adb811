using Microsoft.Maui.Graphics;

namespace Shifter.Controls;
/// <summary>
/// Toolbar item that raises its own Clicked event after the base click handling runs.
/// </summary>
public class AdmToolbarItem : ToolbarItem, IClickedHandler
{
    public event EventHandler Clicked;
    public Color TextColor { get; set; }
    public Color TintColor { get; set; }

    /// <summary>
    /// Determines whether to use the font icon stored in our resource 
    /// file or to set the toolbar item's image colors manually.
    /// </summary>
    public bool UsesFontIcon { get; set; }

    /// <summary>
    /// The sender is always this item and the args are always EventArgs.Empty, whatever the caller
    /// passes.
    /// </summary>
    void IClickedHandler.InvokeClickedHandler(object sender, EventArgs e) => Clicked?.Invoke(this, EventArgs.Empty);

    protected override void OnClicked()
    {
        base.OnClicked();
        (this as IClickedHandler).InvokeClickedHandler(this, EventArgs.Empty);
    }
}
