/*
 * Page whose public field exposes its XAML-defined list view to other code.
 */
using Microsoft.Maui.Controls;

namespace Shifter.Views
{
    public partial class LandingPageMaster : ContentPage
    {
        public ListView ListView;

        public LandingPageMaster()
        {
            InitializeComponent();

            // Must follow InitializeComponent, which creates the named list view.
            ListView = MenuItemsListView;
        }
    }
}
