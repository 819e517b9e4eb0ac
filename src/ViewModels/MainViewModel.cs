using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Styling;
using Client.Models;
using Client.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Client.ViewModels;

public partial class MainViewModel : ViewModelBase
{
    private List<DeadlineDto> _deadlines = [];

    /// <summary>
    /// Starts signed in when the settings already hold a user.
    /// </summary>
    [ObservableProperty] private bool _isLoggedIn = UserSettingsService.Instance.HasLoggedInUser;
    [ObservableProperty] private string _isu = string.Empty;
    [ObservableProperty] private string _pin = string.Empty;
    // True once CheckIsuAsync has answered for the ISU in the field; IsuExists then picks sign-in or registration.
    [ObservableProperty] private bool _isuChecked;
    /// <summary>
    /// The PIN field's placeholder and button switch between sign-in and registration with this
    /// flag.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(PinPlaceholder), nameof(PinButtonText))] private bool _isuExists;
    [ObservableProperty] private string _theme = UserSettingsService.Instance.Theme;
    [ObservableProperty] private string _language = UserSettingsService.Instance.Language;
    [ObservableProperty] private string _serverUrl = ApiClient.Instance.CurrentBaseUrl;
    [ObservableProperty] private string _adminPin = string.Empty;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsAdminOpen))] private AdminDashboardViewModel? _adminDashboard;

    public ObservableCollection<DeadlineGroup> Groups { get; } = [];
    public bool IsAdminOpen => AdminDashboard != null;

    public string AppTitle => L("Deadlines", "Дедлайны");
    public string SignInTitle => L("Sign in with your ISU number", "Вход по номеру ИСУ");
    public string IsuPlaceholder => L("ISU number", "Номер ИСУ");
    public string ContinueText => L("Continue", "Продолжить");
    public string PinPlaceholder => IsuExists ? L("PIN", "ПИН-код") : L("New PIN", "Новый ПИН-код");
    public string PinButtonText => IsuExists ? L("Sign in", "Войти") : L("Register", "Зарегистрироваться");
    public string SignOutText => L("Sign out", "Выйти");
    public string RefreshText => L("Refresh", "Обновить");
    public string SettingsText => L("Settings", "Настройки");
    public string ThemeText => L("Theme", "Тема");
    public string SystemText => L("System", "Как в системе");
    public string LightText => L("Light", "Светлая");
    public string DarkText => L("Dark", "Тёмная");
    public string LanguageText => L("Language", "Язык");
    public string ServerText => L("Server", "Сервер");
    public string SaveText => L("Save", "Сохранить");
    public string AdminText => L("Admin", "Админ");
    public string AdminPinPlaceholder => L("Admin PIN", "ПИН администратора");
    public string OpenText => L("Open", "Открыть");
    public string CloseAdminText => L("Close the dashboard", "Закрыть панель");

    public MainViewModel()
    {
        // The ISU header must be set before the load starts. Execute does not wait, so the
        // constructor returns while the list is still loading.
        if (IsLoggedIn)
        {
            ApiClient.Instance.SetUserIsu(UserSettingsService.Instance.CurrentIsu!);
            LoadDeadlinesCommand.Execute(null);
        }
    }

    public static void ApplyThemeVariant(string theme)
    {
        // Without a running Application there is nothing to theme.
        if (Application.Current is not { } app) return;
        // "System" and any unknown name fall back to the platform's own variant.
        app.RequestedThemeVariant = theme switch
        {
            "Light" => ThemeVariant.Light,
            "Dark" => ThemeVariant.Dark,
            _ => ThemeVariant.Default,
        };
    }

    /// <summary>
    /// Editing the ISU makes the earlier check stale and sends the form back to the ISU step.
    /// </summary>
    partial void OnIsuChanged(string value) => IsuChecked = false;

    [RelayCommand]
    private async Task ContinueAsync()
    {
        var (exists, success, error) = await ApiClient.Instance.CheckIsuAsync(Isu.Trim());
        ErrorMessage = error;
        IsuExists = exists;
        // IsuExists is taken even from a failed check. Only a successful check moves the form on
        // to the PIN step.
        IsuChecked = success;
    }

    [RelayCommand]
    private async Task SubmitPinAsync()
    {
        var isu = Isu.Trim();
        var (success, error) = IsuExists
            ? await ApiClient.Instance.LoginAsync(isu, Pin)
            : await ApiClient.Instance.RegisterAsync(isu, Pin);
        ErrorMessage = error;
        if (!success) return;

        // The user is saved and the header set before the load, because the load needs the header.
        UserSettingsService.Instance.SaveUser(isu, Pin);
        ApiClient.Instance.SetUserIsu(isu);
        Pin = string.Empty;
        IsLoggedIn = true;
        await LoadDeadlinesAsync();
    }

    [RelayCommand]
    private void SignOut()
    {
        UserSettingsService.Instance.ClearUser();
        ApiClient.Instance.ClearUserIsu();
        IsLoggedIn = false;
        Isu = string.Empty;
        ErrorMessage = null;
        // This drops the previous user's data, so a later rebuild cannot show it.
        _deadlines = [];
        Groups.Clear();
    }

    [RelayCommand]
    private async Task LoadDeadlinesAsync()
    {
        if (await SendAsync(http => http.GetAsync("api/deadlines")) is not { } response) return;
        _deadlines = await response.Content.ReadFromJsonAsync<List<DeadlineDto>>() ?? [];
        BuildGroups();
    }

    // One group per local due date, in date order, each in time order.
    private void BuildGroups()
    {
        // Date headers follow the chosen language, through the same L choice the texts use.
        var culture = CultureInfo.GetCultureInfo(L("en-US", "ru-RU"));
        Groups.Clear();
        // Sorting before grouping keeps each group in time order. The groups come out in date
        // order because GroupBy keeps first-seen order.
        foreach (var day in _deadlines.OrderBy(d => d.DueDateLocal).GroupBy(d => d.DueDateLocal.Date))
        {
            Groups.Add(new DeadlineGroup
            {
                IsToday = day.Key == DateTime.Today,
                DateHeader = day.Key.ToString("dddd, d MMMM", culture),
                Deadlines = new(day),
            });
        }
    }

    [RelayCommand]
    private async Task ToggleAsync(DeadlineDto deadline)
    {
        var (success, isCompleted, completedAt) = await ApiClient.Instance.ToggleCompletionAsync(deadline.Id);
        ErrorMessage = success ? null : L("Could not change the deadline", "Не удалось изменить дедлайн");
        if (!success) return;
        // The row is updated in place and notified, which avoids reloading the whole list.
        deadline.IsCompleted = isCompleted;
        deadline.CompletedAtUtc = completedAt;
        deadline.NotifyAll();
    }

    [RelayCommand]
    private void SetTheme(string theme)
    {
        UserSettingsService.Instance.SaveTheme(theme);
        ApplyThemeVariant(theme);
        Theme = theme;
    }

    [RelayCommand]
    private void SetLanguage(string language)
    {
        UserSettingsService.Instance.SaveLanguage(language);
        Language = language;
        // Deadline and subject texts, date headers and this view model's own strings all depend on
        // the language, so each is refreshed.
        foreach (var deadline in _deadlines) deadline.NotifyAll();
        foreach (var subject in AdminDashboard?.Subjects ?? []) subject.NotifyAll();
        BuildGroups();
        NotifyAll();
        AdminDashboard?.NotifyAll();
    }

    [RelayCommand]
    private async Task SaveServerUrlAsync()
    {
        ApiClient.Instance.SetBaseUrl(ServerUrl);
        // The field shows the address as ApiClient holds it after the change.
        ServerUrl = ApiClient.Instance.CurrentBaseUrl;
        if (IsLoggedIn) await LoadDeadlinesAsync();
    }

    [RelayCommand]
    private async Task OpenAdminAsync()
    {
        // The PIN must be in place before the subjects call. It is cleared again on refusal, so a
        // wrong PIN never stays attached.
        ApiClient.Instance.SetAdminPin(AdminPin);
        var dashboard = new AdminDashboardViewModel();
        await dashboard.LoadSubjectsAsync();
        // The dashboard is a separate view model, so its load error is copied here to be shown.
        ErrorMessage = dashboard.ErrorMessage;
        if (HasError)
        {
            ApiClient.Instance.ClearAdminPin();
            return;
        }
        AdminPin = string.Empty;
        AdminDashboard = dashboard;
    }

    [RelayCommand]
    private async Task CloseAdminAsync()
    {
        ApiClient.Instance.ClearAdminPin();
        AdminDashboard = null;
        // Reloads the list because deadlines may have been created while the dashboard was open.
        if (IsLoggedIn) await LoadDeadlinesAsync();
    }
}
