using CommunityToolkit.Mvvm.ComponentModel;

namespace Client.ViewModels;

/// <summary>
/// Common base for view models, so each gets property-change notification from ObservableObject.
/// </summary>
public abstract class ViewModelBase : ObservableObject
{
    // Базовый класс для всех наших ViewModels.
}
