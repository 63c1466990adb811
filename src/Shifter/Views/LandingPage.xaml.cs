/*
 * A flyout page whose Detail is a NavigationPage, with that page's navigation mirrored in the
 * shared App.PageStack: Pushed pushes, Popped pops, and PoppedToRoot resets the stack to the root.
 * TBBasePage instances are told when they reach or leave the top through IsOnTop, PageBroughtToTop
 * and PagePoppedFromStack. Menu selections either swap Detail or replace the application's main
 * page.
 */
using ShifterApp.Translation;
using Shifter.Models;
using Shifter.Views;

namespace Shifter.Views;

public partial class LandingPage : FlyoutPage
{
    /// <summary>
    /// Holds the title of the current detail; a menu item whose title matches it leaves the detail
    /// untouched.
    /// </summary>
    string SelectedPageTitle = ResourceLoader.Instance["devices"];

    public LandingPage()
    {
        InitializeComponent();

        var navigation = Detail as NavigationPage;
        navigation.Pushed += PagePushed;
        navigation.Popped += PagePopped;
        navigation.PoppedToRoot += PagePoppedToRoot;
        var initialPage = navigation.CurrentPage as TBBasePage;
        if (initialPage is not null)
        {
            initialPage.IsOnTop = true;
        }

        // Seeds the shared stack with the root page so that later Popped events have a matching
        // entry to remove.
        App.PageStack.Push(navigation.CurrentPage);

        MasterPage.ListView.ItemSelected += ListView_ItemSelected;
    }

    void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
        var item = e.SelectedItem as LandingPageMenuItem;
        if (item == null)
            return;

        // TargetType must have a public parameterless constructor; the page is built even when the
        // detail ends up unchanged.
        var page = (Page)Activator.CreateInstance(item.TargetType);
        page.Title = item.Title;

        // An item with id 5 does not go into the detail; its page replaces the whole application
        // main page, leaving this flyout.
        if (item.Id != 5)
        {
            if (Detail is null || String.IsNullOrEmpty(SelectedPageTitle) || String.IsNullOrEmpty(page.Title) || !SelectedPageTitle.Equals(page.Title))
            {
                SelectedPageTitle = item.Title;
                NavigationPage navPage = new NavigationPage(page);
                navPage.Pushed += PagePushed;
                navPage.Popped += PagePopped;
                navPage.PoppedToRoot += PagePoppedToRoot;

                // The pages of the Detail being replaced leave the stack.
                foreach (var oldPage in App.PageStack.OfType<TBBasePage>())
                {
                    oldPage.IsOnTop = false;
                    oldPage.PagePoppedFromStack();
                }

                // The reset below must come after this assignment because it reads the new Detail;
                // swapping Detail raises no navigation event of its own.
                Detail = navPage;

                // Clear Stack of Pages
                PagePoppedToRoot(null, null);
            }
        }
        else
        {
            if (Navigation.NavigationStack.Count > 0)
            {
                Navigation.PopToRootAsync();
            }
            Application.Current.MainPage = page;
        }

        IsPresented = false;

        // Clearing the selection lets the same item raise ItemSelected again when it is chosen
        // next time.
        MasterPage.ListView.SelectedItem = null;

    }

    // Cleanup Page Definitions
    void PagePoppedToRoot(object sender, NavigationEventArgs e)
    {
        // The old entries are dropped, leaving the mirror holding only the detail's current page.
        App.PageStack.Clear();

        var navigation = Detail as NavigationPage;
        var currentPage = navigation.CurrentPage as TBBasePage;
        App.PageStack.Push(navigation.CurrentPage);

        if (currentPage is not null)
        {
            currentPage.IsOnTop = true;
            currentPage.PageBroughtToTop();
        }
    }

    // Cleanup Page Definitions
    void PagePopped(object sender, NavigationEventArgs e)
    {
        // Relies on the top of the shared stack being the page that was just popped from the
        // detail.
        var popPage = App.PageStack.Pop() as TBBasePage;

        if (popPage is not null)
        {
            popPage.IsOnTop = false;
            popPage.PagePoppedFromStack();
        }

        var navigation = Detail as NavigationPage;
        var currentPage = navigation.CurrentPage as TBBasePage;
        if (currentPage is not null)
        {
            currentPage.IsOnTop = true;
            currentPage.PageBroughtToTop();
        }
    }

    public void SetNavigationBar(bool isDisabled)
    {
        if (isDisabled)
        {
            (Detail as NavigationPage).IsEnabled = false;
        }
        else
        {
            (Detail as NavigationPage).IsEnabled = true;
        }
    }

    // Page Routing Definitions
    void PagePushed(object sender, NavigationEventArgs e)
    {
        var page = e.Page;
        var currentPage = page as TBBasePage;
        App.PageStack.Push(page);

        if (currentPage is not null)
        {
            currentPage.IsOnTop = true;
            currentPage.PageBroughtToTop();
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // On iOS the flyout cannot be opened or closed with a swipe gesture.
        if (Device.RuntimePlatform == Device.iOS)
        {
            IsGestureEnabled = false;
        }
    }

}
