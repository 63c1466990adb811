/*
 * Lets the user pick a license sort option. When the page is brought to top it has the view model
 * build the list and preselects the entry for the option passed in. Picking an item, tapping the
 * back icon or pressing the hardware back button passes the selected item's sort type to the
 * caller's delegate, and the first two also pop the page.
 */
using Shifter.Util;
using Shifter.ViewModels;
using System;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using static Shifter.ViewModels.LicenseSortPageViewModel;

namespace Shifter.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class LicenseSortPage : TBBasePage
{
    string selectedSortOption;
    /// <summary>
    /// Called through DynamicInvoke with the selected item's LicenseSortType as its only argument,
    /// so its signature must take exactly that one value.
    /// </summary>
    Delegate SortDelegate;
    /// <summary>
    /// True only while PageBroughtToTop preselects an item. That selection raises ItemSelected, and
    /// without this flag the page would report back and pop itself as soon as it appears.
    /// </summary>
    bool isInitialLoading;
    public LicenseSortPage(Delegate sortDelegate, string selectedSortOption)
    {
        InitializeComponent();        
        this.selectedSortOption = selectedSortOption;
        SortDelegate = sortDelegate;
        TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
        tapGestureRecognizer.Tapped += async (s, e) =>
        {
            var viewModel = BindingContext as LicenseSortPageViewModel;
            if (viewModel != null)
            {                
                SortDelegate?.DynamicInvoke(viewModel.SelectedItem.LicenseSortType);
                await Navigation.PopAsync(true);
            }
        };
        BackIcon.GestureRecognizers.Add(tapGestureRecognizer);
    }
    public override void PageBroughtToTop()
    {
        isInitialLoading = true;
        var viewModel = BindingContext as LicenseSortPageViewModel;
        if (viewModel != null)
        {           
            // The returned position indexes the list entry matching selectedSortOption.
            var position = viewModel.populateSortList(selectedSortOption);
            LicenseSortListView.SelectedItem = viewModel.LicenseSortList[position];
        }
        isInitialLoading = false;
    }
    public override void PagePoppedFromStack()
    {
        
    }
    protected override bool OnBackButtonPressed()
    {
        var viewModel = BindingContext as LicenseSortPageViewModel;
        if (viewModel != null)
        {
            SortDelegate?.DynamicInvoke(viewModel.SelectedItem.LicenseSortType);
            return base.OnBackButtonPressed();
        }
        return base.OnBackButtonPressed();
    }

    private void LicenseSortListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
        // Not awaited, so this handler returns before the sort is reported and the page is popped.
        MoveToPreviousPage();
    }

    private async Task MoveToPreviousPage()
    {
        if (!isInitialLoading)
        {
            var viewModel = BindingContext as LicenseSortPageViewModel;
            if (viewModel != null)
            {
                SortDelegate?.DynamicInvoke(viewModel.SelectedItem.LicenseSortType);
                await Navigation.PopAsync(true);
            }
        }
    }
}
