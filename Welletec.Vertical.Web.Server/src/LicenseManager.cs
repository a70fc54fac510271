/*
 * Keeps one licence protection session for the process in a static field: Login opens it, Logout
 * closes it. It also turns protection statuses into user messages.
 */
namespace Welletec.Vertical.Web.Server
{
    internal static class LicenseManager
    {
        /// <summary>
        /// Номер продукта
        /// </summary>
        private const int PRODUCT_NUMBER = 784;
        private static Welletec.Protect? _Protect = null;

        /// <summary>
        /// Авторизация пользователя.
        /// </summary>
        /// <returns>Статус лицензии</returns>
        public static Welletec.ProtectStatus Login()
        {
            // Once a session exists, Login only returns its current status and does not log in
            // again.
            if (_Protect != null)
            {
                return _Protect.GetStatus();
            }

            // The product number is passed for both constructor arguments.
            _Protect = new(PRODUCT_NUMBER, PRODUCT_NUMBER);
            return _Protect.Login();
        }

        /// <summary>
        /// Выход пользоватедя
        /// </summary>
        public static void Logout()
        {
            if (_Protect != null)
            {
                _Protect.Logout();
                // Clearing the field lets the next Login open a fresh session.
                _Protect = null;
            }
        }

        /// <summary>
        /// Метод возвращает описание для конкретного кода ошибки
        /// </summary>
        public static string GetProtectStatusDescription(Welletec.ProtectStatus status)
        {
            // VerticalLockedUsers shares the Fail message, and any status not listed here yields
            // an empty string.
            return status switch
            {
               ProtectStatus.Fail                => Welletec.Resources.LicenseFail,
               ProtectStatus.Unavailable         => Welletec.Resources.LicenseUnavailable,
               ProtectStatus.VerticalExpired     => Welletec.Resources.LicenseExpired,
               ProtectStatus.VerticalLockedUsers => Welletec.Resources.LicenseFail,
                _                                => string.Empty,
            };
        }
    }
}
