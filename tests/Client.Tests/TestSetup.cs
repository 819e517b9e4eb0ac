using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Headless;
using Client.Tests;
using Xunit;

[assembly: AvaloniaTestApplication(typeof(TestAppBuilder))]
[assembly: AssemblyFixture(typeof(ServerFixture))]
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Client.Tests;

public static class TestAppBuilder
{
    public static AppBuilder BuildAvaloniaApp()
    {
        // UserSettingsService writes under ApplicationData; a folder of the test's own keeps the
        // user's settings out of reach. It must exist, or .NET gives no ApplicationData at all.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory("client-tests").FullName);
        return AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions());
    }
}

/// <summary>
/// The server stand-in (stubs/Server), run as its own process on a free 127.0.0.1 port.
/// </summary>
public sealed class ServerFixture : IAsyncLifetime
{
    public const string AdminPin = "test-admin-pin";
    public static string Url { get; private set; } = string.Empty;

    private Process? _server;

    public async ValueTask InitializeAsync()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Url = $"http://127.0.0.1:{port}/";

        var start = new ProcessStartInfo("dotnet") { ArgumentList = { Path.Combine(AppContext.BaseDirectory, "Server.dll"), "--urls", Url } };
        start.Environment["AdminPin"] = AdminPin;
        _server = Process.Start(start)!;

        using var http = new HttpClient();
        for (var tries = 0; ; tries++)
        {
            try
            {
                await http.GetAsync(Url + "api/subjects");
                return;
            }
            catch (HttpRequestException) when (tries < 100)
            {
                await Task.Delay(200);
            }
        }
    }

    public ValueTask DisposeAsync()
    {
        _server?.Kill(true);
        return ValueTask.CompletedTask;
    }

    /// <summary>Adds a deadline through the admin call, as the dashboard would.</summary>
    public static async Task SeedDeadlineAsync(string title, DateTime dueLocal, string? attachmentUrls = null)
    {
        using var http = new HttpClient { BaseAddress = new Uri(Url) };
        http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", AdminPin);
        var response = await http.PostAsJsonAsync("api/deadlines", new { title, dueDateUtc = dueLocal.ToUniversalTime(), attachmentUrls });
        response.EnsureSuccessStatusCode();
    }
}
