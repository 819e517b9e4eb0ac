/*
 * Settings holder: Theme and Language default to "System", which for Language means following the
 * UI culture; the other values default to null.
 */
using System.Text.Json;

namespace Client.Services;

public class UserSettings
{
    public string Theme { get; set; } = "System";
    public string Language { get; set; } = "System";
    public string? CurrentIsu { get; set; }
    public string? Pin { get; set; }
    public string? ApiBaseUrl { get; set; }
}
