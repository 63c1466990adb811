using System;
using System.Collections.Generic;
using System.Linq;
using Shifter.ViewModels;

namespace Shifter.Views;

public partial class UpdateLogsPage : ContentPage
{
    private ToolbarItem Mail;
    public UpdateLogsPage()
    {
		InitializeComponent();
	}

    public void AddToolBarItem()
    {
        // Add the item to the toolbar only if it doesn't exist already
        if (!this.ToolbarItems.Contains(Mail))
        {
            this.ToolbarItems.Add(Mail);
        }
    }

    private void RemoveToolBarItem()
    {
        // Remove the item from the toolbar
        this.ToolbarItems.Remove(Mail);
    }

    private void InitActionbarMenu()
    {
        // Returning early keeps repeat calls from building a second Mail item and handler.
        if (Mail != null)
            return;

        Mail = new ToolbarItem
        {
            IconImageSource = "email.png",
        };
        Mail.Clicked += (sender, e) =>
        {
        };

        // Must follow the assignment so the new item is what gets added.
        AddToolBarItem();
    }
}
