using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Client.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Client.ViewModels;

/// <summary>
/// Subjects and new deadlines, through the admin calls that ApiClient.SetAdminPin opens.
/// </summary>
public partial class AdminDashboardViewModel : ViewModelBase
{
    // Swatch colours for a new subject; ColorSwatchTemplate draws each code as a brush.
    public string[] Colors { get; } = ["#3B52C7", "#2563EB", "#10B981", "#F59E0B", "#EF4444", "#8B5CF6", "#EC4899", "#71717A"];

    public ObservableCollection<SubjectDto> Subjects { get; } = [];
    public ObservableCollection<AdminLinkItem> Links { get; } = [];

    [ObservableProperty] private string _subjectName = string.Empty;
    [ObservableProperty] private string _subjectColor = "#3B52C7";
    [ObservableProperty] private string _subjectClassTime = string.Empty;
    [ObservableProperty] private string _title = string.Empty;
    [ObservableProperty] private string _description = string.Empty;
    [ObservableProperty] private SubjectDto? _selectedSubject;
    /// <summary>
    /// Defaults to today at 23:59, so a deadline made without touching the pickers falls due at the
    /// end of today.
    /// </summary>
    [ObservableProperty] private DateTimeOffset? _dueDate = DateTimeOffset.Now.Date;
    [ObservableProperty] private TimeSpan? _dueTime = new TimeSpan(23, 59, 0);

    public string DeleteTooltip => L("Delete", "Удалить");
    public string RemoveLinkText => L("Remove the link", "Убрать ссылку");
    public string KeyPlaceholder => L("Title", "Название");
    public string SubjectsText => L("Subjects", "Предметы");
    public string SubjectNamePlaceholder => L("Subject name", "Название предмета");
    public string ClassTimePlaceholder => L("Class time, HH:mm", "Время пары, ЧЧ:ММ");
    public string AddSubjectText => L("Add subject", "Добавить предмет");
    public string NewDeadlineText => L("New deadline", "Новый дедлайн");
    public string DescriptionPlaceholder => L("Description", "Описание");
    public string SubjectPlaceholder => L("Subject", "Предмет");
    public string AddLinkText => L("Add link", "Добавить ссылку");
    public string CreateText => L("Create", "Создать");

    partial void OnSelectedSubjectChanged(SubjectDto? value)
    {
        // A subject with a class time overwrites any time already picked. A subject without one
        // leaves the time as it was.
        if (value?.DefaultClassTime is { } time) DueTime = time;
    }

    public async Task LoadSubjectsAsync()
    {
        // If the call fails, the list keeps what it had and the error shows instead.
        if (await SendAsync(http => http.GetAsync("api/subjects")) is not { } response) return;
        Subjects.Clear();
        foreach (var subject in await response.Content.ReadFromJsonAsync<List<SubjectDto>>() ?? []) Subjects.Add(subject);
    }

    [RelayCommand]
    private void SelectColor(string color) => SubjectColor = color;

    [RelayCommand]
    private async Task AddSubjectAsync()
    {
        TimeSpan? classTime = null;
        if (!string.IsNullOrWhiteSpace(SubjectClassTime))
        {
            // Accepts hours and minutes only, such as "9:30" or "11:40". "9.30", "9:30:00" or
            // hours over 23 are refused.
            if (!TimeSpan.TryParseExact(SubjectClassTime.Trim(), @"h\:mm", CultureInfo.InvariantCulture, out var time))
            {
                // The placeholder text names the expected format, so it serves as the error
                // message.
                ErrorMessage = ClassTimePlaceholder;
                return;
            }
            classTime = time;
        }

        var body = new { Name = SubjectName, ColorCode = SubjectColor, DefaultClassTime = classTime };
        if (await SendAsync(http => http.PostAsJsonAsync("api/subjects", body)) is not { } response) return;
        Subjects.Add((await response.Content.ReadFromJsonAsync<SubjectDto>())!);
        // The colour is kept, so the next subject starts with the same swatch.
        SubjectName = SubjectClassTime = string.Empty;
    }

    [RelayCommand]
    private async Task DeleteItemAsync(SubjectDto subject)
    {
        // The subject leaves the list only after the server confirms the delete.
        if (await SendAsync(http => http.DeleteAsync($"api/subjects/{subject.Id}")) != null) Subjects.Remove(subject);
    }

    [RelayCommand]
    private void AddLink() => Links.Add(new AdminLinkItem());

    [RelayCommand]
    private void RemoveLink(AdminLinkItem item) => Links.Remove(item);

    [RelayCommand]
    private async Task CreateDeadlineAsync()
    {
        // Date drops the offset, and ToUniversalTime below reads the sum as local time. For
        // example, a date four days ahead plus 11:40 is 11:40 local on that day. With no time
        // picked, the deadline is due at midnight.
        var due = (DueDate ?? DateTimeOffset.Now).Date + (DueTime ?? TimeSpan.Zero);
        // One "Title | URL" line per link, the form DeadlineLink.FromRaw reads back.
        var attachmentUrls = string.Join("\n", Links.Where(l => !string.IsNullOrWhiteSpace(l.Url))
            .Select(l => string.IsNullOrWhiteSpace(l.Title) ? l.Url.Trim() : $"{l.Title.Trim()} | {l.Url.Trim()}"));
        // SubjectId 0 stands for "no subject".
        var body = new { Title, Description, DueDateUtc = due.ToUniversalTime(), SubjectId = SelectedSubject?.Id ?? 0, AttachmentUrls = attachmentUrls };
        // On failure the form keeps its fields, so the user can correct them and send again.
        if (await SendAsync(http => http.PostAsJsonAsync("api/deadlines", body)) == null) return;
        Title = Description = string.Empty;
        SelectedSubject = null;
        Links.Clear();
    }
}
