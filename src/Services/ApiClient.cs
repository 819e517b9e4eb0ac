/*
 * Wraps one shared HttpClient for the deadline service's HTTP API. The lazily built singleton
 * takes its base address from saved user settings, then from a bundled appsettings.json asset,
 * then from a fixed fallback. Authentication and user-identity headers live on the client's
 * DefaultRequestHeaders, so SetAdminPin and SetUserIsu must run before the requests that need
 * them, and SetBaseUrl carries those headers over to its replacement client. The request methods
 * catch exceptions and report the outcome as tuples with a success flag instead of throwing.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Avalonia.Platform;
using Microsoft.Extensions.Configuration;

namespace Client.Services
{
    public class ApiClient
    {
        private static ApiClient? _instance;
        public static ApiClient Instance => _instance ??= new ApiClient();

        public HttpClient Http { get; private set; }

        /// <summary>
        /// Shows the stored address, which keeps its trailing slash; the literal matches the
        /// constructor's last fallback.
        /// </summary>
        public string CurrentBaseUrl => Http.BaseAddress?.ToString() ?? "https://deadlines.example/";

        private ApiClient()
        {
            Http = new HttpClient();

            string? baseUrl = null;

            // Any exception from the settings service, including one thrown while it is first
            // constructed, is ignored so that the next source is tried.
            try { baseUrl = UserSettingsService.Instance.ApiBaseUrl; } catch { }

            if (string.IsNullOrWhiteSpace(baseUrl))
            {
                try
                {
                    // Reads appsettings.json packaged as an Avalonia resource of the Client
                    // assembly; a missing asset, bad JSON or an absent key falls through to the
                    // fixed fallback.
                    var uri = new Uri("avares://Client/appsettings.json");
                    using var stream = AssetLoader.Open(uri);
                    var config = new ConfigurationBuilder()
                        .AddJsonStream(stream)
                        .Build();
                    baseUrl = config["ApiBaseUrl"];
                }
                catch { }
            }

            if (string.IsNullOrWhiteSpace(baseUrl))
            {
                baseUrl = "https://deadlines.example/";
            }

            if (!baseUrl.EndsWith("/"))
            {
                baseUrl += "/";
            }

            Http.BaseAddress = new Uri(baseUrl);
        }

        /// <summary>
        /// Blank input, and input that is not an absolute URI once trimmed and given a slash, is
        /// ignored, leaving both the client and the saved setting unchanged. Only accepted
        /// addresses are persisted, so the constructor picks them up on the next start.
        /// </summary>
        public void SetBaseUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url)) return;
            var trimmed = url.Trim();
            if (!trimmed.EndsWith("/")) trimmed += "/";
            if (Uri.TryCreate(trimmed, UriKind.Absolute, out var uri))
            {
                // HttpClient refuses a new BaseAddress once it has sent a request, so a new client
                // takes over, with the headers set so far.
                var http = new HttpClient { BaseAddress = uri };
                foreach (var header in Http.DefaultRequestHeaders)
                    http.DefaultRequestHeaders.TryAddWithoutValidation(header.Key, header.Value);
                // Code that kept a reference to the previous Http keeps the old address, so
                // callers should read Http each time.
                Http = http;
                UserSettingsService.Instance.SaveApiBaseUrl(trimmed);
            }
        }

        public void SetAdminPin(string pin)
        {
            // The pin travels as a bearer token on every later request until ClearAdminPin runs.
            Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", pin);
        }

        public void ClearAdminPin()
        {
            Http.DefaultRequestHeaders.Authorization = null;
        }

        public void SetUserIsu(string isu)
        {
            // Removing first keeps a single value, and a blank isu therefore behaves like
            // ClearUserIsu.
            Http.DefaultRequestHeaders.Remove("X-User-Isu");
            if (!string.IsNullOrWhiteSpace(isu))
            {
                Http.DefaultRequestHeaders.Add("X-User-Isu", isu.Trim());
            }
        }

        public void ClearUserIsu()
        {
            Http.DefaultRequestHeaders.Remove("X-User-Isu");
        }

        public async Task<(bool Exists, bool Success, string? Error)> CheckIsuAsync(string isu)
        {
            try
            {
                // Escaping keeps characters such as '&' or spaces in the isu from breaking the
                // query string.
                using var response = await Http.GetAsync($"api/auth/check-isu?isu={Uri.EscapeDataString(isu)}");
                if (response.IsSuccessStatusCode)
                {
                    using var json = await JsonDocument.ParseAsync(await response.Content.ReadAsStreamAsync());
                    // A successful reply without "exists" counts as not found; a non-boolean value
                    // throws and is returned through the catch as an error message.
                    if (json.RootElement.TryGetProperty("exists", out var existsElement))
                        return (existsElement.GetBoolean(), true, null);
                    return (false, true, null);
                }

                var err = await response.Content.ReadAsStringAsync();
                // A JSON string body arrives wrapped in quotes, so they are trimmed; an empty body
                // yields a fixed message.
                return (false, false, string.IsNullOrWhiteSpace(err) ? "Ошибка проверки ИСУ" : err.Trim('"'));
            }
            catch (Exception ex)
            {
                return (false, false, ex.Message);
            }
        }

        public async Task<(bool Success, string? Error)> RegisterAsync(string isu, string pin)
        {
            try
            {
                // PostAsJsonAsync uses web serializer defaults, so the body is sent as camelCase
                // "isu" and "pin".
                var model = new { Isu = isu, Pin = pin };
                using var response = await Http.PostAsJsonAsync("api/auth/register", model);
                if (response.IsSuccessStatusCode)
                    return (true, null);

                var err = await response.Content.ReadAsStringAsync();
                return (false, string.IsNullOrWhiteSpace(err) ? "Ошибка регистрации" : err.Trim('"'));
            }
            catch (Exception ex)
            {
                return (false, ex.Message);
            }
        }

        public async Task<(bool Success, string? Error)> LoginAsync(string isu, string pin)
        {
            try
            {
                var model = new { Isu = isu, Pin = pin };
                using var response = await Http.PostAsJsonAsync("api/auth/login", model);
                if (response.IsSuccessStatusCode)
                    return (true, null);

                // A 401 gets its own fixed message without the body being read.
                if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    return (false, "Неверный ПИН-код");

                var err = await response.Content.ReadAsStringAsync();
                return (false, string.IsNullOrWhiteSpace(err) ? "Не удалось войти" : err.Trim('"'));
            }
            catch (Exception ex)
            {
                return (false, ex.Message);
            }
        }

        public async Task<(bool Success, bool IsCompleted, DateTime? CompletedAt)> ToggleCompletionAsync(int id)
        {
            try
            {
                // Null content sends a PUT with an empty body; the reply carries the new
                // completion state.
                using var response = await Http.PutAsync($"api/deadlines/{id}/toggle", null);
                if (response.IsSuccessStatusCode)
                {
                    using var json = await JsonDocument.ParseAsync(await response.Content.ReadAsStreamAsync());
                    // A missing "isCompleted" throws and ends in the catch, giving the same
                    // failure tuple as a non-success status. completedAt stays null when the
                    // property is absent or JSON null.
                    var isCompleted = json.RootElement.GetProperty("isCompleted").GetBoolean();
                    DateTime? completedAt = null;
                    if (json.RootElement.TryGetProperty("completedAtUtc", out var compElement) && compElement.ValueKind != JsonValueKind.Null)
                        completedAt = compElement.GetDateTime();
                    return (true, isCompleted, completedAt);
                }
                return (false, false, null);
            }
            catch
            {
                return (false, false, null);
            }
        }
    }
}
