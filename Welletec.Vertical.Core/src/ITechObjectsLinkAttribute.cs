using Welletec.Vertical.Core.DataModels;
using Welletec.ComplexValues;
using System.Threading.Tasks;
using System.Threading;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Интерфейс для представления значения атрибута связи объектов техдокументов.
    /// </summary>
    public interface ITechObjectsLinkAttribute
    {
        /// <summary>
        /// Идентификатор атрибута связи.
        /// </summary>
        public int Id { get; }
        
        /// <summary>
        /// Связь объектов техдокументов, в рамках которой используется атрибут.
        /// </summary>
        public ITechObjectsLink Link { get; }
        
        /// <summary>
        /// Тип атрибута связи.
        /// </summary>
        public ITechObjectsTypesLinkAttribute ObjectsTypesLinkAttribute { get; }

        /// <summary>
        /// Значение атрибута связи.
        /// </summary>
        public ComplexValue Value { get; }

        /// <summary>
        /// Отображаемое значение атрибута связи.
        /// </summary>
        public string DisplayValue { get; }

        /// <summary>
        /// Внешний идентификатор атрибута связи.
        /// </summary>
        public string ExternalId { get; }

        /// <summary>
        /// Является ли атрибут связи только для чтения.
        /// </summary>
        public bool IsReadOnly { get; }

        /// <summary>
        /// Устанавливает значение атрибута связи.
        /// </summary>
        /// <param name="value">Значение атрибута связи.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task SetValue(ComplexValue value, CancellationToken cancellationToken);

        /// <summary>
        /// Очищает значение атрибута связи.
        /// </summary>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task ClearValue(CancellationToken cancellationToken);

        /// <summary>
        /// Возвращает <paramref name="this"/> в виде DTO-модели.
        /// </summary>
        /// <returns>DTO-модель.</returns>
        public TechObjectsLinkAttributeDto ToDto();
    }
}
