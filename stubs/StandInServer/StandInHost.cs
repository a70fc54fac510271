// Stand-in for the servers that the program calls: builds the one web application that plays them all.
using System.Text.Json;
using StandInServer.Common;
using StandInServer.Plm;
using StandInServer.ReferenceData;

namespace StandInServer;

public static class StandInHost
{
    /// <summary>
    /// The address it listens on by default; the setting "urls" (or --urls) changes it.
    /// </summary>
    public const string DefaultUrl = "http://127.0.0.1:5100";

    /// <summary>
    /// Builds the application. An url with port 0 takes a free port: read it from app.Urls after start.
    /// </summary>
    public static WebApplication Build(string[] args, string url = null)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        builder.WebHost.UseUrls(url ?? builder.Configuration["urls"] ?? DefaultUrl);
        builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNameCaseInsensitive = true);
        string data = Path.Combine(AppContext.BaseDirectory, "Data");
        builder.Services.AddSingleton(_ => PlmStore.Load(Path.Combine(data, "plm.json")));
        builder.Services.AddSingleton(_ => CommonStore.Load(data));
        builder.Services.AddSingleton(_ => ReferenceDataStore.Load(Path.Combine(data, "reference-data.json")));

        var app = builder.Build();
        app.Use(async (context, next) =>
        {
            try
            {
                await next(context);
            }
            catch (StandInException e)
            {
                context.Response.StatusCode = e.Status;
                await context.Response.WriteAsJsonAsync(new { title = e.Message, detail = e.Detail, status = e.Status });
            }
        });
        CommonServer.Map(app);
        PlmServer.Map(app);
        ReferenceDataServer.Map(app);
        return app;
    }

    /// <summary>
    /// The address the application listens on once started (the first of app.Urls).
    /// </summary>
    public static string Address(WebApplication app) => app.Urls.First().TrimEnd('/');
}

/// <summary>
/// An error answered as the real servers do: the status and a JSON body with title and detail.
/// </summary>
public class StandInException(int status, string title, string detail = null) : Exception(title)
{
    public int Status { get; } = status;

    public string Detail { get; } = detail ?? title;
}
