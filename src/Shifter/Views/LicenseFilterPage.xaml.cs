/*
 * Lets the user pick license-type filters: the constructor stores the full type list, a callback
 * and the currently filtered licenses. Each time the page is shown on top, the view model gets the
 * full list plus the types present in those licenses. Leaving through the back icon or the
 * hardware back button passes the view model's applied filters to the callback. Clear empties the
 * selections, reports that empty result and pops the page.
 */
using Shifter.FormsExtension;
using Shifter.Models;
using Shifter.ViewModels;
using System.Linq;

namespace Shifter.Views;

public partial class LicenseFilterPage : TBBasePage
{
    private IList<string> licenseTypeList;
    /// <summary>
    /// DynamicInvoke passes the filter result as the only argument, so this delegate must take
    /// exactly one parameter of a matching type or the call throws at runtime.
    /// </summary>
    private Delegate applyFilterDelegate;
    private IList<LicenseModel> FilteredLicenseList = new List<LicenseModel>();

    public LicenseFilterPage(IList<string> licenseTypeList, Delegate applyFilterDelegate, IList<LicenseModel> filteredLicenseList)
    {
        InitializeComponent();
        this.licenseTypeList = licenseTypeList;
        this.applyFilterDelegate = applyFilterDelegate;
        FilteredLicenseList = filteredLicenseList;
       
        TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
        tapGestureRecognizer.Tapped += async (s, e) =>
        {
            if(this.BindingContext is LicenseFilterPageViewModel viewModel)
            {
                this.applyFilterDelegate?.DynamicInvoke(viewModel.GetAppliedFilters());
                await Navigation.PopAsync(true);
            }
        };
        BackIcon.GestureRecognizers.Add(tapGestureRecognizer);
    }

    public override void PageBroughtToTop()
    {
        if (this.BindingContext is LicenseFilterPageViewModel viewModel)
        {
            // Distinct lists each type once, e.g. licenses of types A, A, B give [A, B].
            viewModel.SetLicenseTypeList(licenseTypeList, FilteredLicenseList.Select(x => x.LicenseType).Distinct().ToList());
        }
    }
    public override void PagePoppedFromStack()
    {

    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Refreshes only when this page is at the top of App.PageStack.
        if (App.PageStack.Peek().Equals(this))
        {
            PageBroughtToTop();
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        if (this.BindingContext is LicenseFilterPageViewModel viewModel)
        {
            // Emptied here and refilled by PageBroughtToTop on the next appearance.
            viewModel.LicenseTypeList.Clear();
        }
    }

    private async void ClearFilter_Clicked(object sender, EventArgs e)
    {
        if (this.BindingContext is LicenseFilterPageViewModel viewModel)
        {
            viewModel.SelectedFiltersList.Clear();
            this.applyFilterDelegate?.DynamicInvoke(viewModel.GetAppliedFiltersList());
            await Navigation.PopAsync(true);
        }
    }

    protected override bool OnBackButtonPressed()
    {
        if (this.BindingContext is LicenseFilterPageViewModel viewModel)
        {
            // The callback runs before the base call decides whether the page closes.
            this.applyFilterDelegate?.DynamicInvoke(viewModel.GetAppliedFilters());
            return base.OnBackButtonPressed();
        }
        return base.OnBackButtonPressed();
    }
}
