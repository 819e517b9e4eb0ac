using System;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Client.Models;
using Client.Services;
using Client.ViewModels;
using Client.Views;
using Xunit;

namespace Client.Tests;

public class AdminDashboardTests
{
    /// <summary>
    /// Opens the dashboard with the fixture's PIN and fails the test on any error.
    /// </summary>
    private static async Task<AdminDashboardViewModel> OpenAsync(MainViewModel vm)
    {
        vm.AdminPin = ServerFixture.AdminPin;
        await vm.OpenAdminCommand.ExecuteAsync(null);
        Assert.False(vm.HasError, vm.ErrorMessage);
        return vm.AdminDashboard!;
    }

    [AvaloniaFact]
    public async Task WrongPinKeepsTheDashboardClosedAndTheRightOneOpensIt()
    {
        var vm = await MainScreenTests.SignedInAsync();
        var window = new MainWindow { DataContext = vm };
        window.Show();

        vm.AdminPin = "wrong";
        await vm.OpenAdminCommand.ExecuteAsync(null);
        Assert.Equal("Неверный ПИН администратора", vm.ErrorMessage);
        Assert.False(vm.IsAdminOpen);
        // A refused PIN leaves no admin header on the shared client.
        Assert.Null(ApiClient.Instance.Http.DefaultRequestHeaders.Authorization);

        await OpenAsync(vm);
        // Runs pending UI jobs so the view for the dashboard is built before the visual tree is
        // searched.
        Dispatcher.UIThread.RunJobs();
        Assert.Single(window.GetVisualDescendants().OfType<AdminDashboardView>());

        await vm.CloseAdminCommand.ExecuteAsync(null);
        Assert.False(vm.IsAdminOpen);
        Assert.Null(ApiClient.Instance.Http.DefaultRequestHeaders.Authorization);
    }

    [AvaloniaFact]
    public async Task SubjectIsAddedAndDeleted()
    {
        var dashboard = await OpenAsync(await MainScreenTests.SignedInAsync());
        // The server is shared across tests, so the name is unique and the match below uses colour
        // and time.
        dashboard.SubjectName = Guid.NewGuid().ToString("N");
        dashboard.SelectColorCommand.Execute("#EF4444");
        dashboard.SubjectClassTime = "9:30";

        await dashboard.AddSubjectCommand.ExecuteAsync(null);
        var subject = Assert.Single(dashboard.Subjects, s => s.ColorCode == "#EF4444" && s.DefaultClassTime == new TimeSpan(9, 30, 0));

        await dashboard.DeleteItemCommand.ExecuteAsync(subject);
        // Reloading from the server proves the delete reached it, not just the local list.
        await dashboard.LoadSubjectsAsync();
        Assert.DoesNotContain(dashboard.Subjects, s => s.Id == subject.Id);
    }

    [AvaloniaFact]
    public async Task CreatedDeadlineReachesTheStudentsListWithItsLinksAndSubject()
    {
        var vm = await MainScreenTests.SignedInAsync();
        var dashboard = await OpenAsync(vm);
        dashboard.SubjectName = "Physics";
        dashboard.SubjectClassTime = "11:40";
        await dashboard.AddSubjectCommand.ExecuteAsync(null);

        // A refusal shows its error: a blank title.
        dashboard.Title = " ";
        await dashboard.CreateDeadlineCommand.ExecuteAsync(null);
        Assert.Equal("Укажите название дедлайна", dashboard.ErrorMessage);

        var title = Guid.NewGuid().ToString("N");
        dashboard.Title = title;
        dashboard.SelectedSubject = dashboard.Subjects.Last();
        // Selecting the subject copied its class time into the due time.
        Assert.Equal(new TimeSpan(11, 40, 0), dashboard.DueTime);
        dashboard.DueDate = DateTime.Today.AddDays(4);
        dashboard.AddLinkCommand.Execute(null);
        dashboard.AddLinkCommand.Execute(null);
        dashboard.AddLinkCommand.Execute(null);
        dashboard.Links[0].Title = "Task";
        dashboard.Links[0].Url = "https://example.com/task";
        // A link with no title and no scheme should still come back titled GitHub with https
        // added.
        dashboard.Links[1].Url = "github.com/org/repo";
        dashboard.RemoveLinkCommand.Execute(dashboard.Links[2]);
        await dashboard.CreateDeadlineCommand.ExecuteAsync(null);
        Assert.False(dashboard.HasError, dashboard.ErrorMessage);
        Assert.Equal("", dashboard.Title);
        Assert.Empty(dashboard.Links);

        // Closing the dashboard reloads the student's list, which is where the new deadline must
        // appear.
        await vm.CloseAdminCommand.ExecuteAsync(null);
        var deadline = vm.Groups.SelectMany(g => g.Deadlines).Single(d => d.Title == title);
        Assert.Equal("Physics", deadline.SubjectName);
        Assert.Equal(DateTime.Today.AddDays(4).AddHours(11).AddMinutes(40), deadline.DueDateLocal);
        Assert.Equal([("Task", "https://example.com/task"), ("GitHub", "https://github.com/org/repo")],
            deadline.Links.Select(l => (l.Title, l.Url)));
    }
}
