namespace Shifter.Controls;
/// <summary>
/// Base content page of the app's own pages.
/// </summary>
public class AgContentPage : ContentPage
{
}
