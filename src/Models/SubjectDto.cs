/*
 * Subject record with an optional colour code and an optional usual class time. Each time-based
 * property is false or null when DefaultClassTime is unset. ClassTimeFormatted uses the same
 * language test as the deadline labels, e.g. 9:30 gives "Class at 09:30" in English, and NotifyAll
 * makes bindings read it again.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Client.Models;

public class SubjectDto : ObservableObject
{
    // ← Уведомляет UI об изменении всех свойств
    public void NotifyAll() => OnPropertyChanged(string.Empty);

    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? ColorCode { get; set; }
    public TimeSpan? DefaultClassTime { get; set; }

    public bool HasClassTime => DefaultClassTime.HasValue;
    public string? ClassTimeString => DefaultClassTime?.ToString(@"hh\:mm");

    public string? ClassTimeFormatted =>
        DefaultClassTime is not { } t
            ? null
            : (Client.Services.UserSettingsService.Instance.Language == "English" || (Client.Services.UserSettingsService.Instance.Language == "System" && !System.Globalization.CultureInfo.CurrentUICulture.Name.StartsWith("ru", StringComparison.OrdinalIgnoreCase))
                ? $"Class at {t:hh\\:mm}"
                : $"Пара в {t:hh\\:mm}");
}
