/*
 * Backs one welcome-screen page with image, colours, title, description, action text and an action
 * command. The command is built in the constructor and does nothing when Action is empty;
 * otherwise it shows an alert that lists supported devices taken from a translated resource.
 */
using System.Windows.Input;
using ShifterApp.Translation;
using Microsoft.Maui.Controls;

namespace Shifter.Models;
internal class WelcomePageModel
{
    private ICommand ActionCommand;

    public string ImageSource { get; set; }
    public string ImageBGColor { get; set; }
    public string TextBGColor { get; set; }
    public string Title { get; set; }
    public string Description { get; set; }
    public string Action { get; set; }

    public WelcomePageModel(string imageSource, string imageBGColor, string textBGColor, string title, string description, string action)
    {
        ImageSource = imageSource;
        ImageBGColor = imageBGColor;
        TextBGColor = textBGColor;
        Title = title;
        Description = description;
        Action = action;
        ActionCommand = new Command(ActionButtonClicked);
    }

    public ICommand ActionButtonCommand
    {
        get { return ActionCommand; }
    }

    private async void ActionButtonClicked()
    {
        if(string.IsNullOrEmpty(Action))
        {
            return;
        }

        string deviceListName = "";
        // The resource separates names with '~', so "A~B" becomes "A\n\nB\n\n": a blank line
        // follows each name, including the last.
        string[] devicesList = ResourceLoader.Instance["supported_Devices_list"].Split('~');
        foreach(var item in devicesList)
        {
            deviceListName += item + "\n\n";
        }
        await Application.Current.MainPage.DisplayAlert(ResourceLoader.Instance["supported_devices"], deviceListName, ResourceLoader.Instance["close"]);
    }
}
