using System;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Headless.XUnit;
using Avalonia.Styling;
using Client.Models;
using Client.Services;
using Client.ViewModels;
using Client.Views;
using Xunit;

namespace Client.Tests;

public class MainScreenTests
{
    /// <summary>A MainViewModel, as App makes it, with a newly registered student signed in.</summary>
    internal static async Task<MainViewModel> SignedInAsync()
    {
        // The shared ApiClient must point at the fixture before the constructor can start a load.
        ApiClient.Instance.SetBaseUrl(ServerFixture.Url);
        var vm = new MainViewModel();
        // A user saved by an earlier test would be signed in at construction. Signing out keeps
        // this on the register path.
        if (vm.IsLoggedIn) vm.SignOutCommand.Execute(null);
        // The range gives a six-digit number from 100000 to 999998.
        vm.Isu = Random.Shared.Next(100000, 999999).ToString();
        await vm.ContinueCommand.ExecuteAsync(null);
        vm.Pin = "1234";
        await vm.SubmitPinCommand.ExecuteAsync(null);
        Assert.True(vm.IsLoggedIn, vm.ErrorMessage);
        return vm;
    }

    [AvaloniaFact]
    public void MainWindowShows()
    {
        var window = new MainWindow { DataContext = new MainViewModel() };
        window.Show();

        Assert.True(window.IsVisible);
        Assert.IsType<MainView>(window.Content);
    }

    [AvaloniaFact]
    public async Task NewIsuRegistersAndWrongPinIsRefused()
    {
        var vm = await SignedInAsync();
        var isu = vm.Isu.Trim();
        Assert.False(vm.IsuExists);
        Assert.Equal(isu, UserSettingsService.Instance.CurrentIsu);

        // A saved student is signed in at the next start, and the list loads at once.
        var restarted = new MainViewModel();
        // The constructor starts the load without waiting, so the test awaits the command's
        // running task.
        await restarted.LoadDeadlinesCommand.ExecutionTask!;
        Assert.True(restarted.IsLoggedIn);
        Assert.False(restarted.HasError, restarted.ErrorMessage);

        vm.SignOutCommand.Execute(null);
        Assert.False(UserSettingsService.Instance.HasLoggedInUser);
        // This ISU is now registered, so Continue leads to sign-in.
        vm.Isu = isu;
        await vm.ContinueCommand.ExecuteAsync(null);
        Assert.True(vm.IsuExists);
        vm.Pin = "0000";
        await vm.SubmitPinCommand.ExecuteAsync(null);

        Assert.Equal("Неверный ПИН-код", vm.ErrorMessage);
        Assert.False(vm.IsLoggedIn);
    }

    [AvaloniaFact]
    public async Task DeadlinesAreGroupedByLocalDayInTimeOrder()
    {
        // The tag keeps these deadlines apart from those other tests leave on the shared server.
        var tag = Guid.NewGuid().ToString("N");
        var day = DateTime.Today.AddDays(3);
        // The deadlines are seeded out of order, so any ordering seen must come from the client.
        await ServerFixture.SeedDeadlineAsync($"{tag} late", day.AddHours(18));
        await ServerFixture.SeedDeadlineAsync($"{tag} next day", day.AddDays(1).AddHours(9));
        await ServerFixture.SeedDeadlineAsync($"{tag} early", day.AddHours(9));
        await ServerFixture.SeedDeadlineAsync($"{tag} today", DateTime.Today.AddHours(12));
        var vm = await SignedInAsync();

        // Each group is checked by its first deadline's date. The dates must be ascending with no
        // repeats, one group per day.
        var dates = vm.Groups.Select(g => g.Deadlines[0].DueDateLocal.Date).ToList();
        Assert.Equal(dates.Order(), dates);
        Assert.Equal(dates.Distinct(), dates);
        var group = vm.Groups.Single(g => g.Deadlines.Any(d => d.Title == $"{tag} early"));
        Assert.Equal([$"{tag} early", $"{tag} late"], group.Deadlines.Where(d => d.Title.StartsWith(tag)).Select(d => d.Title));
        Assert.All(group.Deadlines, d => Assert.Equal(day, d.DueDateLocal.Date));
        Assert.False(group.IsToday);
        Assert.True(vm.Groups.Single(g => g.Deadlines.Any(d => d.Title == $"{tag} today")).IsToday);
    }

    [AvaloniaFact]
    public async Task StatusButtonMarksDoneAndNotDone()
    {
        var title = Guid.NewGuid().ToString("N");
        await ServerFixture.SeedDeadlineAsync(title, DateTime.Today.AddDays(2));
        var vm = await SignedInAsync();
        var deadline = vm.Groups.SelectMany(g => g.Deadlines).Single(d => d.Title == title);

        await vm.ToggleCommand.ExecuteAsync(deadline);
        Assert.True(deadline.IsCompleted);
        Assert.NotNull(deadline.CompletedAtUtc);
        Assert.Equal("mdi-check-circle", deadline.StatusIcon);

        await vm.ToggleCommand.ExecuteAsync(deadline);
        Assert.False(deadline.IsCompleted);
        Assert.Null(deadline.CompletedAtUtc);

        // A refused toggle changes nothing and says so.
        var unknown = new DeadlineDto { Id = -1 };
        await vm.ToggleCommand.ExecuteAsync(unknown);
        Assert.False(unknown.IsCompleted);
        Assert.True(vm.HasError);
    }

    [AvaloniaFact]
    public async Task ThemeAndLanguageAreSavedAndApplied()
    {
        await ServerFixture.SeedDeadlineAsync(Guid.NewGuid().ToString("N"), DateTime.Today.AddDays(1));
        var vm = await SignedInAsync();

        vm.SetThemeCommand.Execute("Dark");
        Assert.Equal(ThemeVariant.Dark, Application.Current!.RequestedThemeVariant);
        vm.SetLanguageCommand.Execute("English");
        Assert.Equal("Deadlines", vm.AppTitle);
        // The relative text is worked out again in the new language.
        Assert.Equal("Tomorrow", vm.Groups.First(g => g.Deadlines[0].DueDateLocal.Date == DateTime.Today.AddDays(1)).Deadlines[0].RelativeDueText);

        vm.SetLanguageCommand.Execute("Russian");
        Assert.Equal("Дедлайны", vm.AppTitle);
        var tomorrow = vm.Groups.First(g => g.Deadlines[0].DueDateLocal.Date == DateTime.Today.AddDays(1));
        // The header is rebuilt with the ru-RU culture.
        Assert.Equal(DateTime.Today.AddDays(1).ToString("dddd, d MMMM", new System.Globalization.CultureInfo("ru-RU")), tomorrow.DateHeader);

        // Reloading from disk proves the choices were saved, not only held in memory.
        UserSettingsService.Instance.LoadSettings();
        Assert.Equal(("Dark", "Russian"), (UserSettingsService.Instance.Theme, UserSettingsService.Instance.Language));
        vm.SetThemeCommand.Execute("System");
        Assert.Equal(ThemeVariant.Default, Application.Current.RequestedThemeVariant);
    }

    [AvaloniaFact]
    public async Task ServerAddressIsSavedAndTheListLoadsFromIt()
    {
        var vm = await SignedInAsync();
        // The same server under another host name, so a clean load proves the new address was
        // used.
        var other = ServerFixture.Url.Replace("127.0.0.1", "localhost");

        vm.ServerUrl = other;
        await vm.SaveServerUrlCommand.ExecuteAsync(null);

        Assert.Equal(other, ApiClient.Instance.CurrentBaseUrl);
        Assert.Equal(other, UserSettingsService.Instance.ApiBaseUrl);
        Assert.False(vm.HasError, vm.ErrorMessage);
        // ApiClient is a shared singleton, so the address is restored for other tests.
        ApiClient.Instance.SetBaseUrl(ServerFixture.Url);
    }
}
