namespace Welletec.Vertical.Web.Server;

//расширения для работы приложения как службы
internal static class SystemServiceSupport
{
    public static void AddSystemServiceSupport(this IHostBuilder builder)
    {
        // Under systemd this enables notify integration and journal logging; without systemd it
        // has no effect.
        builder.UseSystemd();
    }
}
