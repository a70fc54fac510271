using System;

namespace Welletec.Vertical.Web.Server
{
    /// <summary>
    /// Исключение валидации комплекта изделий.
    /// </summary>
	internal class ProductsKitValidationException : Exception
	{
		/// <summary>
		/// <see cref="ProductsKitValidationException"/>
		/// </summary>
		public ProductsKitValidationException()
		{
		}

		/// <summary>
		/// <see cref="ProductsKitValidationException"/>
		/// </summary>
		/// <param name="message">Сообщение об исключении.</param>
		public ProductsKitValidationException( string message )
			: base( message )
		{
		}
	}
}
