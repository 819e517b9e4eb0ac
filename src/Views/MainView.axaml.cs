/*
 * Loads the main view and opens clicked link chips externally.
 */
using System;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Client.Models;

namespace Client.Views;

public partial class MainView : UserControl
{
    public MainView()
    {
        InitializeComponent();
    }

    // A link chip opens its address in the system browser.
    private async void OnLinkClick(object? sender, RoutedEventArgs e)
    {
        // Does nothing unless the item is a DeadlineLink with an absolute URL and a top level
        // exists; relative or malformed URLs are ignored.
        if (sender is Control { DataContext: DeadlineLink link } && Uri.TryCreate(link.Url, UriKind.Absolute, out var uri)
            && TopLevel.GetTopLevel(this) is { } topLevel)
            await topLevel.Launcher.LaunchUriAsync(uri);
    }
}
