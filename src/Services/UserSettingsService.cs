/*
 * Keeps per-user client settings (current ISU, pin, theme, language and API address) in a
 * settings.json file under the user's application data folder, loaded once when the lazily created
 * singleton is built. Each Save method changes the in-memory settings and rewrites the whole file,
 * so the read-only properties show a change at once even if the write fails. LoadSettings and
 * SaveToFile print their errors to the console instead of throwing.
 */
using System;
using System.IO;
using System.Text.Json;

namespace Client.Services
{
    public class UserSettingsService
    {
        private static UserSettingsService? _instance;
        public static UserSettingsService Instance => _instance ??= new UserSettingsService();

        private readonly string _settingsFilePath;
        private UserSettings _settings;

        private UserSettingsService()
        {
            var appDataFolder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "ItmoDeadline");
            
            // Directory creation is outside any try, so a failure here escapes from Instance;
            // ApiClient catches it.
            if (!Directory.Exists(appDataFolder))
            {
                Directory.CreateDirectory(appDataFolder);
            }

            _settingsFilePath = Path.Combine(appDataFolder, "settings.json");
            _settings = LoadSettings();
        }

        public string? CurrentIsu => _settings.CurrentIsu;
        public bool HasLoggedInUser => !string.IsNullOrWhiteSpace(_settings.CurrentIsu);
        /// <summary>
        /// A missing theme or language reads as "System".
        /// </summary>
        public string Theme => _settings.Theme ?? "System";
        public string Language => _settings.Language ?? "System";
        public string? ApiBaseUrl => _settings.ApiBaseUrl;

        /// <summary>
        /// A missing file, a JSON null or any read error yields fresh defaults, which are not
        /// written to disk until the next save. Calling this again rereads the file and replaces
        /// the in-memory settings.
        /// </summary>
        public UserSettings LoadSettings()
        {
            try
            {
                if (File.Exists(_settingsFilePath))
                {
                    var json = File.ReadAllText(_settingsFilePath);
                    var loaded = JsonSerializer.Deserialize<UserSettings>(json);
                    if (loaded != null)
                    {
                        _settings = loaded;
                        return loaded;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error loading settings: {ex.Message}");
            }

            _settings = new UserSettings();
            return _settings;
        }

        private void SaveToFile()
        {
            try
            {
                var json = JsonSerializer.Serialize(_settings, new JsonSerializerOptions { WriteIndented = true });
                File.WriteAllText(_settingsFilePath, json);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error saving settings: {ex.Message}");
            }
        }

        public void SaveUser(string isu, string? pin = null)
        {
            _settings.CurrentIsu = isu.Trim();
            // A null pin leaves the stored pin as it is; only ClearUser removes it.
            if (pin != null)
            {
                _settings.Pin = pin.Trim();
            }
            SaveToFile();
        }

        public void SaveTheme(string theme)
        {
            _settings.Theme = theme;
            SaveToFile();
        }

        public void SaveLanguage(string language)
        {
            _settings.Language = language;
            SaveToFile();
        }

        public void SaveApiBaseUrl(string? url)
        {
            // A blank address is stored as null, so ApiClient falls back to appsettings.json on
            // the next start.
            _settings.ApiBaseUrl = string.IsNullOrWhiteSpace(url) ? null : url.Trim();
            SaveToFile();
        }

        public void ClearUser()
        {
            _settings.CurrentIsu = null;
            _settings.Pin = null;
            SaveToFile();
        }
    }
}
