using System;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using Client.Services;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Client.ViewModels;

/// <summary>
/// Common base for view models, so each gets property-change notification from ObservableObject.
/// </summary>
public abstract class ViewModelBase : ObservableObject
{
    // Базовый класс для всех наших ViewModels.

    // Refreshes every binding, as the models' NotifyAll does.
    public void NotifyAll() => OnPropertyChanged(string.Empty);

    /// <summary>
    /// The English text for "English", or for "System" with a UI culture that is not Russian, as
    /// the models pick it; the Russian one otherwise.
    /// </summary>
    protected static string L(string english, string russian)
    {
        var lang = UserSettingsService.Instance.Language;
        return lang == "English" || (lang == "System" && !CultureInfo.CurrentUICulture.Name.StartsWith("ru", StringComparison.OrdinalIgnoreCase)) ? english : russian;
    }

    private string? _errorMessage;
    public string? ErrorMessage
    {
        get => _errorMessage;
        set
        {
            if (SetProperty(ref _errorMessage, value)) OnPropertyChanged(nameof(HasError));
        }
    }

    public bool HasError => !string.IsNullOrEmpty(ErrorMessage);

    /// <summary>
    /// Sends one request through ApiClient's HttpClient. A refusal's body, or the exception's
    /// message, becomes ErrorMessage, as ApiClient shows them, and null is returned.
    /// </summary>
    protected async Task<HttpResponseMessage?> SendAsync(Func<HttpClient, Task<HttpResponseMessage>> send)
    {
        ErrorMessage = null;
        try
        {
            var response = await send(ApiClient.Instance.Http);
            if (response.IsSuccessStatusCode) return response;
            var err = await response.Content.ReadAsStringAsync();
            ErrorMessage = string.IsNullOrWhiteSpace(err) ? $"{(int)response.StatusCode} {response.ReasonPhrase}" : err.Trim('"');
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }
        return null;
    }
}
