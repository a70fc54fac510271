using Welletec;

namespace Welletec.Vertical.Web.Server
{
    /// <summary>
    /// Version numbers of the global settings format; Current names the version this build writes.
    /// </summary>
    internal static class GlobalSettingsVersions
    {
        /// <summary>
        /// <para>24.0.0.1</para>
        /// <para>Версия продуктового выпуска 24.</para>
        /// </summary>
        public static readonly VersionInfo Release24Version = new VersionInfo(24, 0, 0, 1);
        /// <summary>
        /// <para>24.1.0.1</para>
        /// </summary>
        public static readonly VersionInfo Release24_1Version = new VersionInfo(24, 1, 0, 1);
        /// <summary>
        /// <para>24.1.0.1</para>
        /// </summary>
        public static readonly VersionInfo Current = Release24_1Version;
    }
}
