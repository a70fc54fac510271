using System;
using System.Collections.Generic;
using System.Linq;
using Welletec.Common.Web.DataModels;

namespace Welletec.Vertical.Web.Server
{
    /// <summary>
    /// Предоставляет информацию о комплекте системы с GUID и именем комплекта продукта.
    /// Позволяет получить информацию о программных продуктах, входящих в комплект.
    /// </summary>
    class ProductsKit
    {
        private readonly List<ProductsKitProductDto> _Products;

        /// <summary>
        /// Конструктор класса.
        /// <param name="data">DTO информации для конструирования комплекта</param>
        /// </summary>
        public ProductsKit(ProductsKitDto data)
        {
            Id = data.Id;
            Name = data.Name;
            // A kit with no product list is kept as an empty one, so every lookup returns null
            // instead of throwing.
            _Products = data.Products ?? new();
        }

        /// <summary>
        /// Возвращает Guid текущего комплекта.
        /// </summary>
        public Guid Id { get; }

        /// <summary>
        /// Возвращает имя текущего комплекта.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Возвращает информацию о продукте с заданным GUID.
        /// </summary>
        /// <param name="productId">Guid продукта</param>
        /// <returns>Информацию о продукте с заданным GUID</returns>
        public ProductsKitProductDto? GetProduct(Guid productId)
        {
            // When ids repeat, the first matching product is returned.
            return _Products.FirstOrDefault(x => x.Id == productId);
        }

        /// <summary>
        /// Возвращает адрес веб сервера продукта заданного комплекта.
        /// </summary>
        /// <param name="productId">Guid искомого продукта</param>
        public string? GetProductWebServer(Guid productId)
        {
            // Returns null when the product is missing or has no web server, the case the client
            // factories test for.
            return _Products
                .FirstOrDefault(item => item.Id == productId)
                ?.WebServer?.RemoteAddress;
        }

        /// <summary>
        /// Возвращает информацию об используемой базе данных продукта с заданным GUID.
        /// </summary>
        /// <param name="productId">Guid продукта</param>
        /// <returns>Информацию о используемой базе данных продукта</returns>
        public ProductDatabaseDto? GetProductDatabaseInfo(Guid productId)
        {
            return _Products
                   .FirstOrDefault(item => item.Id == productId)
                   ?.Database;
        }
    }
}
