using Avalonia;
using Avalonia.Styling;

namespace Client.ViewModels;

public partial class MainViewModel : ViewModelBase
{
    public static void ApplyThemeVariant(string theme)
    {
        if (Application.Current is not { } app) return;
        app.RequestedThemeVariant = theme switch
        {
            "Light" => ThemeVariant.Light,
            "Dark" => ThemeVariant.Dark,
            _ => ThemeVariant.Default,
        };
    }
}
