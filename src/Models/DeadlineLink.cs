using System;
using System.Linq;

namespace Client.Models;

/// <summary>
/// Одна ссылка из дедлайна — с иконкой сервиса и коротким названием.
/// </summary>
public class DeadlineLink
{
    /// <summary>Разбирает строку "Title | URL" или просто "URL"</summary>
    public static DeadlineLink FromRaw(string raw)
    {
        // Blank input yields an empty Url.
        if (string.IsNullOrWhiteSpace(raw))
            return new DeadlineLink();

        string title = string.Empty;
        string url = raw.Trim();

        // Формат "Название | https://..."
        if (url.Contains('|'))
        {
            // Splits at the first bar only: "Docs | a.com/x|y" gives title "Docs" and URL
            // "a.com/x|y".
            var parts = url.Split('|', 2, StringSplitOptions.TrimEntries);
            title = parts[0];
            url = parts[1];
        }

        // Убираем знаки препинания в конце (частая ошибка с текстом)
        url = url.TrimEnd('.', ',', ';', ')', ']');

        if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) &&
            !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            url = "https://" + url;

        // Определяем иконку и название по домену
        var icon = "mdi-open-in-new";
        var lower = url.ToLowerInvariant();

        // Matches by substring anywhere in the lowered URL, not just the host, and the first
        // matching branch wins.
        if (lower.Contains("github.com"))
        {
            if (string.IsNullOrEmpty(title)) title = "GitHub";
            icon = "mdi-github";
        }
        else if (lower.Contains("gitlab.com"))
        {
            if (string.IsNullOrEmpty(title)) title = "GitLab";
            icon = "mdi-gitlab";
        }
        else if (lower.Contains("drive.google.com") || lower.Contains("docs.google.com"))
        {
            if (string.IsNullOrEmpty(title)) title = "Google Drive";
            icon = "mdi-google-drive";
        }
        else if (lower.Contains("itmo.ru"))
        {
            if (string.IsNullOrEmpty(title)) title = "ITMO";
            icon = "mdi-school-outline";
        }
        else if (lower.Contains("codeforces.com"))
        {
            if (string.IsNullOrEmpty(title)) title = "Codeforces";
            icon = "mdi-code-tags";
        }
        else if (lower.Contains("notion.so") || lower.Contains("notion.site"))
        {
            if (string.IsNullOrEmpty(title)) title = "Notion";
            icon = "mdi-notebook-outline";
        }
        else if (lower.Contains("t.me") || lower.Contains("telegram.org"))
        {
            if (string.IsNullOrEmpty(title)) title = "Telegram";
            icon = "mdi-send-outline";
        }
        else if (lower.Contains("youtube.com") || lower.Contains("youtu.be"))
        {
            if (string.IsNullOrEmpty(title)) title = "YouTube";
            icon = "mdi-youtube";
        }
        else if (string.IsNullOrEmpty(title))
        {
            // Если ничего не подошло, выводим хост
            try
            {
                var uri = new Uri(url);
                title = uri.Host.Replace("www.", "");
            }
            catch { title = "Ссылка"; }
        }

        return new DeadlineLink { Url = url, Title = title, Icon = icon };
    }

    public string Url { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string Icon { get; set; } = "mdi-open-in-new";
}
