/*
 * Holds the issuer and audience names for JWT tokens and builds an RSA public security key from
 * the application configuration.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.IdentityModel.Tokens;

using System;
using System.Security.Cryptography;

namespace Welletec.Vertical.Web.Server
{
    /// <summary>
    /// Опции JWT токена.
    /// </summary>
    internal static class JwtTokenOptions
    {
        /// <summary>
        /// Значение ISSUER.
        /// </summary>
        public const string ISSUER = "Welletec";

        /// <summary>
        /// Значение AUDIENCE.
        /// </summary>
        public const string AUDIENCE = "Welletec";

        /// <summary>
        /// Возвращает публичный ключ безопасности.
        /// </summary>
        /// <param name="config">конфигурация</param>
        public static SecurityKey GetPublicSecurityKey(IConfiguration config)
        {
            // Reads the PEM text under commonServer:publicKey; a missing or empty setting throws
            // at once instead of producing an empty key.
            string? publicKeyString = config.GetValue<string>("commonServer:publicKey", string.Empty);
            if (string.IsNullOrEmpty(publicKeyString))
            {
                throw new InvalidOperationException("Публичный ключ шифрования не найден.");
            }

            try
            {
                RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
                // Expects PEM-encoded key text; any parse error is wrapped below in
                // InvalidOperationException, with the original error as the inner exception.
                rsa.ImportFromPem(publicKeyString);
                return new RsaSecurityKey(rsa);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Не удалось прочитать публичный ключ шифрования.", ex);
            }
        }
    }
}
