/*
 * Registers the server's configuration, token checking, controllers, SignalR, per-request clients
 * of the other servers and the managers, then builds the request pipeline. ASP.NET Core calls
 * ConfigureServices before Configure. Scoped services, such as the clients and JwtTokenEvents, get
 * one instance per request; the singleton managers live for the whole process. The pipeline runs
 * error handling first and the endpoints last.
 */
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.IdentityModel.Tokens;
using Welletec.Common.Web.Client;
using Welletec.Common.Web.Timers;
using Welletec.Vertical.Loodsman;
using Welletec.Vertical.Polynom;
using Welletec.Vertical.Web.Administration;
using Welletec.Vertical.Web.Server.Configuration;

namespace Welletec.Vertical.Web.Server;

/// <summary>
/// Registers the server's services and builds its request pipeline.
/// </summary>
internal class Startup
{
    private readonly IConfiguration _Configuration;

    public Startup(IConfiguration configuration)
    {
        _Configuration = configuration;
    }

    public void ConfigureServices(IServiceCollection services)
    {
        // Get returns null when the configuration has no values to bind, so an all-default
        // ServerConfig is registered instead.
        services.AddSingleton<IServerConfig>(_Configuration.Get<ServerConfig>() ?? new ServerConfig());
        // The report builder, started as a child process, finds the common server in WELLETEC_CAS_URL.
        Environment.SetEnvironmentVariable("WELLETEC_CAS_URL", _Configuration["commonServer:localAddress"]);
        services.AddHttpContextAccessor();
        services.AddMemoryCache();

        // Tokens of the common server are checked here with its public key; JwtTokenEvents then checks the products kit.
        services.AddScoped<JwtTokenEvents>();
        services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme)
            .AddJwtBearer(options =>
            {
                // Keeps claim types as the token names them rather than mapping them to the longer
                // .NET claim type URIs.
                options.MapInboundClaims = false;
                options.TokenValidationParameters = new TokenValidationParameters
                {
                    ValidIssuer = JwtTokenOptions.ISSUER,
                    ValidAudience = JwtTokenOptions.AUDIENCE,
                    IssuerSigningKey = JwtTokenOptions.GetPublicSecurityKey(_Configuration),
                };
                // The events type is resolved from the container on each request, which is why
                // JwtTokenEvents is registered as scoped.
                options.EventsType = typeof(JwtTokenEvents);
            });
        services.AddAuthorization();

        services.AddControllers(options =>
            {
                // Inserted at index 0 so these are tried before the built-in formatters and binder
                // providers. The binder provider returns null for any model except a header-bound
                // TechDataContextDto, so the later providers still handle everything else.
                options.InputFormatters.Insert(0, new TextPlainInputFormatter());
                options.ModelBinderProviders.Insert(0, new TechDataContextModelBinder());
            })
            .ConfigureApplicationPartManager(manager =>
            {
                // The default provider only accepts public controller classes. Removing it lets
                // InternalControllerFeatureProvider decide which types count as controllers.
                manager.FeatureProviders.Remove(manager.FeatureProviders.OfType<ControllerFeatureProvider>().First());
                manager.FeatureProviders.Add(new InternalControllerFeatureProvider());
            });
        services.AddSignalR();

        // Clients of the other servers: one per request, addressed from the caller's products kit or the settings.
        services.AddScoped<ProfilesClient>(ProfilesClientFactory.Create);
        services.AddScoped<LoodsmanClient>(LoodsmanClientFactory.Create);
        services.AddScoped<PolynomClient>(provider => PolynomClientFactory.Create(provider)!);
        services.AddScoped<OrganizationClient>(OrganizationClientFactory.Create);

        services.AddScoped<ITechDataRepository, TechDataRepository>();
        services.AddScoped<TechModelsManager>();
        services.AddScoped<TechSettingsManager>();

        services.AddSingleton<ClientsNotificationService>();
        services.AddSingleton(_ => new DailyPeriodicTimer());
        services.AddSingleton<ReportBuilderManager>();
        // The hosted service resolves the registered singleton, so the instance that is started
        // and stopped is the same one that other services receive.
        services.AddHostedService(provider => provider.GetRequiredService<ReportBuilderManager>());
        services.AddSingleton<DocumentsDesignationManager>();
        services.AddSingleton<UnitsDirectoryManager>();
        services.AddSingleton<ProductsKitsManager>();
        services.AddSingleton<ActionsManager>();
        services.AddHostedService<ServerInitializationService>();
        services.AddHostedService<AdminActionNotificationService>();
    }

    public void Configure(IApplicationBuilder app, IWebHostEnvironment env, ILogger<Startup> logger)
    {
        // Registered first so that exceptions from every later middleware and endpoint reach it.
        app.UseMiddleware<ErrorHandlerMiddleware>();
        app.ConfigureLocalization();
        app.ConfigureStaticFiles(env, logger);
        app.ConfigureApplications(env, logger);

        app.UseRouting();
        // Authentication and authorization must sit between UseRouting and UseEndpoints so that
        // they can see which endpoint was selected.
        app.UseAuthentication();
        app.UseAuthorization();
        app.UseEndpoints(endpoints =>
        {
            endpoints.MapControllers();
            // Under /api: ConfigureApplications gives every other path to the front-end apps.
            endpoints.MapHub<NotificationHub>("/api/hubs/notification");
        });
    }
}
