using System.Globalization;
using System.Resources;
namespace Welletec.Vertical.Web {
    /// <summary>
    ///     Класс, представляющий ресурсные строки
    /// </summary>
    public static class Resources {

        private static ResourceManager _ResourceManager;
        internal static CultureInfo Culture { get; set; }

        /// <summary>
        ///     Менеджер ресурсов
        /// </summary>
        public static ResourceManager ResourceManager =>
            _ResourceManager ?? (_ResourceManager = new ResourceManager(typeof(Resources)));

        private static string GetString(string resourceKey, string defaultValue = null) =>
            ResourceManager.GetString(resourceKey, Culture) ?? defaultValue;

        public static string ForCompleteOperationUserMustBeAdmin => GetString("ForCompleteOperationUserMustBeAdmin", string.Empty);
    }
}
