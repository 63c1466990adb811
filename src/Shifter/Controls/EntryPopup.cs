using Shifter.Manager;

namespace Shifter.Controls;

public enum EntryPopupStyle
{
    PlainTextInput,
    SecureTextInput,
    NumberInput,
    NumberForwardBackInput,
    NumberLeftRightInput
}

public class EntryPopupClosedArgs : EventArgs
{
    public string Button { get; set; }
    public string Text { get; set; }
}

/// <summary>
/// A popup asking for one value; the platform's IAlertHelper shows it and reports the button
/// pressed and the text entered through PopupClosed.
/// </summary>
public class EntryPopup
{
    public string Title { get; set; }
    public string Text { get; set; }
    public EntryPopupStyle Style { get; set; }
    public string[] Buttons { get; set; }
    public float MinValue { get; set; }
    public float MaxValue { get; set; }
    public string SubText { get; set; }
    public string Unit { get; set; }

    public event EventHandler<EntryPopupClosedArgs> PopupClosed;

    public EntryPopup(string title, string text, EntryPopupStyle style, string[] buttons)
    {
        Title = title;
        Text = text;
        Style = style;
        Buttons = buttons;
    }

    public void Show()
    {
        AlertManager.ShowEntryPopup(this);
    }

    public void OnPopupClosed(EntryPopupClosedArgs e)
    {
        PopupClosed?.Invoke(this, e);
    }
}
