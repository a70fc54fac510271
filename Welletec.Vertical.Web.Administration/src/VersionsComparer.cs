using Welletec.Vertical.Core.DataModels;

namespace Welletec.Vertical.Web.Administration
{
    /// <summary>
    /// Both overloads compare field by field in order of significance, and the first field that
    /// differs decides the result.
    /// </summary>
    internal static class VersionsComparer
    {
        /// <summary>
        /// Сравнение версий по семантическому значению
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns> 0 - versions are equals; negative - if the module version is older than the extension version; positive - if the module version is newer than the extension version</returns>
        public static int CompareVersions(VersionInfo x, VersionInfo y)
        {
            var result = x.Major - y.Major;
            if (result == 0)
            {
                result = x.Minor - y.Minor;
            }

            if (result == 0)
            {
                result = x.ServicePack - y.ServicePack;
            }

            if (result == 0)
            {
                result = x.Build - y.Build;
            }

            return result;
        }

        /// <summary>
        /// Сравнение версий по семантическому значению
        /// </summary>
        /// <param name="firstVersion">Первая версия</param>
        /// <param name="secondVersion">Вторая версия</param>
        /// <returns> 0 - versions are equals; negative - if the module version is older than the extension version; positive - if the module version is newer than the extension version</returns>
        public static uint CompareVersions(TechVersionInfoDto firstVersion, TechVersionInfoDto secondVersion)
        {
            // Same order as above, with Patch in place of ServicePack. The result is unsigned, so
            // zero means equal and any other value means the versions differ.
            var result = firstVersion.Major - secondVersion.Major;
            if (result == 0)
            {
                result = firstVersion.Minor - secondVersion.Minor;
            }

            if (result == 0)
            {
                result = firstVersion.Patch - secondVersion.Patch;
            }

            if (result == 0)
            {
                result = firstVersion.Build - secondVersion.Build;
            }

            return result;
        }
    }
}
