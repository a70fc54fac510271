/*
 * Serves the static content and front-end applications found under the host's content root.
 * ConfigureStaticFiles exposes the optional assets, help and plugin folders and the PDF viewer
 * folder. ConfigureLocalization sets the thread culture on each request from the Accept-Language
 * header. ConfigureApplications redirects the bare root to /client/ and sends every path outside
 * /api into a branch, where the private overload mounts four single-page applications, each from
 * its own folder. Middleware runs in registration order, and a MapWhen branch never rejoins the
 * main pipeline, so anything registered after ConfigureApplications sees only /api requests.
 */
using Welletec.Common.Web.Extensions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SpaServices;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;
using System.Globalization;
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace Welletec.Vertical.Web.Server
{
	internal static class ApplicationBuilderExtensions
	{
		public static IApplicationBuilder ConfigureStaticFiles(this IApplicationBuilder app, IWebHostEnvironment env, ILogger<Startup> logger)
		{
			var contentRootPath = env.ContentRootPath;

			var assetsPath = Path.Combine(contentRootPath, "assets");

			// The call is made only when the folder exists, so a missing assets folder leaves
			// /assets unserved instead of failing at startup.
			if (Directory.Exists(assetsPath))
				app.UseCommonAssets(assetsPath, "/assets");

			var docPath = Path.Combine(contentRootPath, "doc");
			if (Directory.Exists(docPath))
			{
				// Files from the doc folder appear under /help, not /doc.
				app.UseStaticFiles(new StaticFileOptions
				{
					FileProvider = new PhysicalFileProvider(docPath),
					RequestPath = "/help"
				});
			}

			var appsPath = Path.Combine(contentRootPath, @"apps/plugins");
			if (Directory.Exists(appsPath))
			{
				app.UseStaticFiles(new StaticFileOptions
				{
					FileProvider = new PhysicalFileProvider(appsPath),
					RequestPath = "/apps/plugins"
				});
			}

			// Unlike the folders above, this one is not checked, and PhysicalFileProvider throws
			// for a missing root, so the pdfjs folder must exist or startup fails.
			var pdfjsPath = Path.Combine(contentRootPath, "assets/pdfjs");

			var fileTypeProvider = new FileExtensionContentTypeProvider();
			// The default extension map does not include .ftl, and the static file middleware
			// skips unknown types. Without this mapping these files would get a 404; with it they
			// are sent as opaque bytes.
			fileTypeProvider.Mappings[".ftl"] = "application/octet-stream";
			app.UseStaticFiles(new StaticFileOptions
			{
				FileProvider = new PhysicalFileProvider(pdfjsPath),
				RequestPath = "/assets/pdfjs",
				ContentTypeProvider = fileTypeProvider
			});

			return app;
		}

		// добавляем middleware для установки локализации
		public static IApplicationBuilder ConfigureLocalization(this IApplicationBuilder app)
		{
			app.Use(async (context, next) =>
			{
				var lang = context.Request.Headers.AcceptLanguage.ToString();

				if (!string.IsNullOrEmpty(lang))
				{
					// For "ru-RU,ru;q=0.9" the split yields "ru" first. Only the first listed
					// language counts, so "en-US,ru" leaves the culture unchanged.
					var countryCode = lang.Split(',', ';', '-')[0].Trim();

					// Contains is case-sensitive here, so a header starting with "RU" does not
					// match "ru".
					if (Globals.SupportedCultures.Contains(countryCode))
					{
						var cultureInfo = new CultureInfo(countryCode);
						// Numbers then format as "1234.5" instead of the culture's own separators.
						cultureInfo.NumberFormat.NumberDecimalSeparator = ".";
						cultureInfo.NumberFormat.NumberGroupSeparator = string.Empty;
						Thread.CurrentThread.CurrentUICulture = cultureInfo;
						Thread.CurrentThread.CurrentCulture = cultureInfo;
					}
				}

				await next();
			});

			return app;
		}

		public static IApplicationBuilder ConfigureApplications(this IApplicationBuilder app, IWebHostEnvironment env, ILogger<Startup> logger)
		{
			var contentRootPath = env.ContentRootPath;

			var appsPath = Path.Combine(contentRootPath, "apps");

			app.Use(async (context, next) =>
			{
				// Only the exact path "/" redirects, with a 302, and the return ends the request
				// without calling later middleware.
				if (context.Request.Path == "/")
				{
					context.Response.Redirect("/client/");
					return;
				}

				await next.Invoke();
			});

			// StartsWithSegments matches "/api" and "/api/x" but not "/apix". Every other path
			// enters the branch and gets a 404 there if no application handles it.
			app.MapWhen
			(
				context => !context.Request.Path.StartsWithSegments(new PathString("/api")),
				HandleBranch
			);

			void HandleBranch(IApplicationBuilder builder)
			{
				builder.ConfigureApplications(appsPath, logger);
			}

			return app;
		}

		private static void ConfigureApplications(this IApplicationBuilder app, string appsPath, ILogger<Startup> logger)
		{
			// Map moves the matched prefix into PathBase, so /client/main.js is looked up as
			// main.js inside apps/vertical.
			app.Map("/client", builder => Configure(builder, Path.Combine(appsPath, "vertical")));
			app.Map("/config-editor", builder => Configure(builder, Path.Combine(appsPath, "config-editor")));
			app.Map("/model-editor", builder => Configure(builder, Path.Combine(appsPath, "model-editor")));
			app.Map("/administrator", builder => Configure(builder, Path.Combine(appsPath, "administrator")));

			void Configure(IApplicationBuilder builder, string appPath)
			{
				// A missing folder is logged and leaves this branch empty, so its requests end in
				// a 404.
				if (!Directory.Exists(appPath))
				{
					logger.LogError("Не удалось подключить приложение {Path}", appPath);
					return;
				}

				var fileTypeProvider = new FileExtensionContentTypeProvider();
				// The default map lacks .properties, so these files would otherwise be refused
				// just like unknown types.
				fileTypeProvider.Mappings[".properties"] = "application/octet-stream";

				var fileOptions = new StaticFileOptions
				{
					FileProvider = new PhysicalFileProvider(appPath),
					ContentTypeProvider = fileTypeProvider,
					OnPrepareResponse = context =>
					{
						var name = context.File.Name;

						// Browsers are told to refetch .js and .css files on every load; other
						// files keep the default caching headers.
						if (name.EndsWith(".js", StringComparison.OrdinalIgnoreCase) ||
							name.EndsWith(".css", StringComparison.OrdinalIgnoreCase))
						{
							context.Context.Response.Headers.CacheControl = "no-cache, no-store, must-revalidate";
							context.Context.Response.Headers.Pragma = "no-cache";
							context.Context.Response.Headers.Expires = "0";
						}
					}
				};

				// Existing files are served first. UseSpa then answers every remaining path with
				// the default page using the same options, so client-side routes get the index
				// page and the same header rules.
				builder.UseSpaStaticFiles(fileOptions);

				builder.UseSpa(spa =>
				{
					spa.Options.StartupTimeout = TimeSpan.FromMinutes(5);
					spa.Options.DefaultPageStaticFileOptions = fileOptions;
				});

				logger.LogInformation("Подключено приложение {Path}", appPath);
			}
		}

	}
}
