/*
 * Starts the Avalonia app by loading its XAML, registering the Material Design icon provider and
 * applying the saved theme, then creating the root view with a new MainViewModel in the form the
 * platform's lifetime expects.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Client.Services;
using Optris.Icons.Avalonia;
using Optris.Icons.Avalonia.MaterialDesign;
using Client.ViewModels;

namespace Client;

public class App : Application
{
    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);

        // Done here, before OnFrameworkInitializationCompleted builds any view that might show
        // icons.
        IconProvider.Current.Register<MaterialDesignIconProvider>();

        // Apply persisted theme preference at startup.
        MainViewModel.ApplyThemeVariant(UserSettingsService.Instance.Theme);
    }

    public override void OnFrameworkInitializationCompleted()
    {
        switch (ApplicationLifetime)
        {
            case IClassicDesktopStyleApplicationLifetime desktop:
                desktop.MainWindow = new Views.MainWindow
                {
                    DataContext = new MainViewModel(),
                };
                break;

            case IActivityApplicationLifetime activity:
                // This lifetime takes a factory instead of a view, so each call builds a fresh
                // view and view model.
                activity.MainViewFactory = () => new Views.MainView
                {
                    DataContext = new MainViewModel(),
                };
                break;
            
            case ISingleViewApplicationLifetime single:
                single.MainView = new Views.MainView
                {
                    DataContext = new MainViewModel(),
                };
                break;
            
            // Any other lifetime gets no root view.
            default:
                break;
        }

        base.OnFrameworkInitializationCompleted();
    }
}
