namespace Welletec.Vertical.Web.Server;

/// <summary>
/// The server's entry point: a generic host with the web host of <see cref="Startup"/>.
/// </summary>
public class Program
{
    public static void Main(string[] args)
    {
        // The administration actions and the reference data read ./RestoreFiles and ./DataFiles: both stand beside the program.
        Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        CreateHostBuilder(args).Build().Run();
    }

    public static IHostBuilder CreateHostBuilder(string[] args)
    {
        // The settings and the served folders are read beside the program, wherever it is started from.
        var builder = Host.CreateDefaultBuilder(args).UseContentRoot(AppContext.BaseDirectory);
        builder.AddSystemServiceSupport();
        return builder.ConfigureWebHostDefaults(webBuilder => webBuilder.UseStartup<Startup>());
    }
}
