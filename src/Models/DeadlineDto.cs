/*
 * Client-side deadline record whose plain properties are filled from outside and whose computed
 * properties feed the UI: time text, relative due labels, status tooltip and colour, and a
 * de-duplicated link list. Links is built on its first read, from AttachmentUrls and then from
 * http(s) words in Description, and the list is cached after that. The labels read the language
 * setting from UserSettingsService each time they are read. NotifyAll raises one change for all
 * properties, so every binding reads them again.
 */
using System;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Client.Models;

public class DeadlineDto : ObservableObject
{
    // ← Уведомляет UI об изменении всех свойств
    public void NotifyAll() => OnPropertyChanged(string.Empty);

    /// <summary>
    /// Stays null until Links is first read; nothing shown here clears it, so later edits to
    /// AttachmentUrls or Description do not change the cached list.
    /// </summary>
    private List<DeadlineLink>? _links;

    // Все ссылки: комбинированные из AttachmentUrls + автопарсинг Description
    public List<DeadlineLink> Links
    {
        get
        {
            _links ??= ParseLinks();
            return _links;
        }
    }

    public bool HasLinks => Links.Count > 0;

    private List<DeadlineLink> ParseLinks()
    {
        var result = new List<DeadlineLink>();
        var addedUrls = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        void TryAdd(string? raw)
        {
            if (string.IsNullOrWhiteSpace(raw)) return;
            var link = DeadlineLink.FromRaw(raw);
            // The first occurrence wins: attachments are added before description words, so an
            // attachment's "Title | URL" title beats a bare copy of the same URL in the text.
            if (!string.IsNullOrEmpty(link.Url) && addedUrls.Add(link.Url))
                result.Add(link);
        }

        // 1) Из AttachmentUrls (разделены \n)
        if (!string.IsNullOrWhiteSpace(AttachmentUrls))
        {
            // Splits on newlines, commas and semicolons, trims each piece and drops empty ones, so
            // "a.com, b.com" gives two entries.
            foreach (var url in AttachmentUrls.Split(['\n', '\r', ',', ';'], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                TryAdd(url);
        }

        // 2) Из Description — ищем все http/https
        if (!string.IsNullOrWhiteSpace(Description))
        {
            var words = Description.Split([' ', '\t', '\n', '\r'], StringSplitOptions.RemoveEmptyEntries);
            foreach (var w in words)
            {
                if (w.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
                    w.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                    TryAdd(w);
            }
        }

        return result;
    }

    public int Id { get; set; }
    public string Title { get; set; } = string.Empty;
    public string? Description { get; set; }
    public DateTime DueDateUtc { get; set; }
    public bool IsCompleted { get; set; }
    public DateTime? CompletedAtUtc { get; set; }

    public int SubjectId { get; set; }
    public SubjectDto? Subject { get; set; }

    public string? AttachmentUrls { get; set; }

    // ——— Computed ———

    public DateTime DueDateLocal => DueDateUtc.ToLocalTime();
    /// <summary>
    /// 24-hour local time, e.g. 14:05.
    /// </summary>
    public string TimeString => DueDateLocal.ToString("HH:mm");
    public string DueDateLocalString => DueDateLocal.ToString("dd.MM.yyyy HH:mm");
    public bool HasDescription => !string.IsNullOrWhiteSpace(Description);
    public string SubjectName => Subject?.Name ?? "General";

    /// <summary>
    /// Falls back to a fixed colour when there is no subject or its ColorCode is blank.
    /// </summary>
    public string SubjectColor => string.IsNullOrWhiteSpace(Subject?.ColorCode) ? "#3B52C7" : Subject.ColorCode;

    public bool IsDueToday => DueDateLocal.Date == DateTime.Today;

    /// <summary>
    /// English for "English", or for "System" with a UI culture not starting with "ru"; any other
    /// value gives Russian.
    /// </summary>
    private static bool IsEnglishMode
    {
        get
        {
            var lang = Client.Services.UserSettingsService.Instance.Language;
            return lang == "English" || (lang == "System" && !System.Globalization.CultureInfo.CurrentUICulture.Name.StartsWith("ru", StringComparison.OrdinalIgnoreCase));
        }
    }

    public string RelativeDueText
    {
        get
        {
            // Difference of calendar dates, so it is a whole number of days. A deadline at 00:30
            // tomorrow reads "Tomorrow" even though it is under 24 hours away.
            var delta = DueDateLocal.Date - DateTime.Today;
            if (IsEnglishMode)
            {
                if (delta.TotalDays == 0) return "Today";
                if (delta.TotalDays == 1) return "Tomorrow";
                // Two to seven days ahead gives e.g. "In 3d"; beyond seven days the branch falls
                // through to a short month-day date.
                if (delta.TotalDays > 1 && delta.TotalDays <= 7) return $"In {(int)delta.TotalDays}d";
                // Any past date reads as overdue here, whether or not IsCompleted is set.
                if (delta.TotalDays < 0) return "Overdue";
                return DueDateLocal.ToString("MMM d", System.Globalization.CultureInfo.GetCultureInfo("en-US"));
            }
            else
            {
                if (delta.TotalDays == 0) return "Сегодня";
                if (delta.TotalDays == 1) return "Завтра";
                if (delta.TotalDays > 1 && delta.TotalDays <= 7) return $"Через {(int)delta.TotalDays} дн";
                if (delta.TotalDays < 0) return "Просрочено";
                return DueDateLocal.ToString("d MMM", System.Globalization.CultureInfo.GetCultureInfo("ru-RU"));
            }
        }
    }

    public string StatusIcon => IsCompleted ? "mdi-check-circle" : "mdi-checkbox-blank-circle-outline";

    public string StatusToolTip
    {
        get
        {
            // Uses the exact due time, not the date, so a task due earlier today counts as past.
            // The wording offers the reverse of the current IsCompleted state.
            if (IsEnglishMode) return IsCompleted ? (DueDateLocal < DateTime.Now ? "Return to overdue" : "Return to active") : (DueDateLocal < DateTime.Now ? "Mark as completed" : "Mark as submitted");
            return IsCompleted ? (DueDateLocal < DateTime.Now ? "Вернуть в долги" : "Вернуть в активные") : (DueDateLocal < DateTime.Now ? "Отметить как выполненное" : "Отметить как сданное");
        }
    }

    public string StatusColor
    {
        get
        {
            // Completed is checked first, so a finished task never shows the overdue colour.
            // Otherwise a passed due time picks it.
            if (IsCompleted) return "#10B981";
            if (DueDateLocal < DateTime.Now) return "#EF4444";
            return "#71717A";
        }
    }

    /// <summary>
    /// Completed cards are drawn at 75% opacity.
    /// </summary>
    public double CardOpacity => IsCompleted ? 0.75 : 1.0;
}
