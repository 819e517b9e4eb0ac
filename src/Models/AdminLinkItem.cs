/*
 * Bindable title and URL pair; each setter goes through SetProperty, so bound views refresh only
 * when the stored value actually changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Client.Models;

public class AdminLinkItem : ObservableObject
{
    private string _title = string.Empty;
    public string Title
    {
        get => _title;
        set => SetProperty(ref _title, value);
    }

    private string _url = string.Empty;
    public string Url
    {
        get => _url;
        set => SetProperty(ref _url, value);
    }

    public AdminLinkItem() { }

    public AdminLinkItem(string title, string url)
    {
        Title = title;
        Url = url;
    }
}
