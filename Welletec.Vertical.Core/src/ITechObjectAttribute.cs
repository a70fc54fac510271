using Welletec.ComplexValues;
using Welletec.Vertical.Core.DataModels;
using System;
using System.Threading.Tasks;
using System.Threading;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Интерфейс для представления значения атрибута объекта техдокумента.
    /// </summary>
    public interface ITechObjectAttribute
    {
        /// <summary>
        /// Объект техдокумента.
        /// </summary>
        public ITechObject Object { get; }

        /// <summary>
        /// Тип атрибута объекта техдокумента.
        /// </summary>
        public ITechObjectTypeAttribute ObjectTypeAttribute { get; }

        /// <summary>
        /// Идентификатор атрибута.
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// Значение атрибута.
        /// </summary>
        public ComplexValue Value { get; }

        /// <summary>
        /// Отображаемое значение атрибута.
        /// </summary>
        public string DisplayValue { get; }

        /// <summary>
        /// Внешний идентификатор атрибута.
        /// </summary>
        public string ExternalId { get; }

        /// <summary>
        /// Является ли атрибут только для чтения.
        /// </summary>
        public bool IsReadOnly { get; }

        /// <summary>
        /// Устанавливает значение атрибута.
        /// </summary>
        /// <param name="value">Значение атрибута.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task SetValue(ComplexValue value, CancellationToken cancellationToken);

        /// <summary>
        /// Очищает значение атрибута.
        /// </summary>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task ClearValue(CancellationToken cancellationToken);

        /// <summary>
        /// Возвращает <paramref name="this"/> в виде DTO-модели.
        /// </summary>
        /// <returns>DTO-модель.</returns>
        public TechObjectAttributeDto ToDto();
    }
}
