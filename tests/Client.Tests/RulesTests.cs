using System;
using System.IO;
using System.Linq;
using Avalonia.Headless.XUnit;
using Client.Models;
using Client.Services;
using Xunit;

namespace Client.Tests;

/// <summary>The rules the jobs rest on: links, relative due texts and the settings file.</summary>
public class RulesTests
{
    [Theory]
    [InlineData("Docs | https://example.com/a|b", "Docs", "https://example.com/a|b", "mdi-open-in-new")]
    [InlineData("github.com/org/repo", "GitHub", "https://github.com/org/repo", "mdi-github")]
    [InlineData("https://t.me/group).", "Telegram", "https://t.me/group", "mdi-send-outline")]
    [InlineData("https://www.example.org/x", "example.org", "https://www.example.org/x", "mdi-open-in-new")]
    public void LinkIsReadFromRaw(string raw, string title, string url, string icon)
    {
        var link = DeadlineLink.FromRaw(raw);
        Assert.Equal((title, url, icon), (link.Title, link.Url, link.Icon));
    }

    [Fact]
    public void LinksMergeAttachmentsAndDescriptionWithoutRepeats()
    {
        // The repo URL appears in both places but is listed once, under the attachment's title.
        // Its trailing "." in the description is dropped before the two are compared.
        var deadline = new DeadlineDto
        {
            AttachmentUrls = "Repo | https://github.com/org/repo\nhttps://t.me/group",
            Description = "See https://github.com/org/repo. and https://youtu.be/x",
        };

        Assert.Equal(["Repo", "Telegram", "YouTube"], deadline.Links.Select(l => l.Title));
    }

    [AvaloniaTheory]
    [InlineData("English", 0, "Today")]
    [InlineData("English", 1, "Tomorrow")]
    [InlineData("English", 7, "In 7d")]
    [InlineData("English", -3, "Overdue")]
    [InlineData("Russian", 0, "Сегодня")]
    [InlineData("Russian", 1, "Завтра")]
    [InlineData("Russian", 2, "Через 2 дн")]
    [InlineData("Russian", -1, "Просрочено")]
    public void RelativeDueTextFollowsTheLanguage(string language, int days, string expected)
    {
        UserSettingsService.Instance.SaveLanguage(language);
        // Noon on the local day, stored as UTC. Counts run up to 7 days; day 8 shows the date
        // instead, as the next test checks.
        var deadline = new DeadlineDto { DueDateUtc = DateTime.Today.AddDays(days).AddHours(12).ToUniversalTime() };

        Assert.Equal(expected, deadline.RelativeDueText);
    }

    [AvaloniaFact]
    public void RelativeDueTextShowsTheDateBeyondAWeek()
    {
        var due = DateTime.Today.AddDays(8).AddHours(12);
        var deadline = new DeadlineDto { DueDateUtc = due.ToUniversalTime() };

        UserSettingsService.Instance.SaveLanguage("English");
        Assert.Equal(due.ToString("MMM d", new System.Globalization.CultureInfo("en-US")), deadline.RelativeDueText);
        UserSettingsService.Instance.SaveLanguage("Russian");
        Assert.Equal(due.ToString("d MMM", new System.Globalization.CultureInfo("ru-RU")), deadline.RelativeDueText);
    }

    [AvaloniaFact]
    public void SettingsSurviveANewLoadAndBrokenJsonStartsAfresh()
    {
        var settings = UserSettingsService.Instance;
        settings.SaveTheme("Light");
        // The ISU is trimmed on save, so " 123456 " reads back as "123456".
        settings.SaveUser(" 123456 ", "1111");

        settings.LoadSettings();
        Assert.Equal(("Light", "123456"), (settings.Theme, settings.CurrentIsu));

        var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ItmoDeadline", "settings.json");
        // A file that is not valid JSON resets the theme to System and drops the saved user.
        File.WriteAllText(file, "{ not json");
        settings.LoadSettings();
        Assert.Equal("System", settings.Theme);
        Assert.False(settings.HasLoggedInUser);
    }
}
