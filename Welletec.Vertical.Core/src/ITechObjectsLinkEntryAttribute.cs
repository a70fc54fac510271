using Welletec.Vertical.Core.DataModels;
using Welletec.ComplexValues;
using System.Threading.Tasks;
using System.Threading;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Интерфейс для предстваления значения атрибута записей состава изделия.
    /// </summary>
    public interface ITechObjectsLinkEntryAttribute
    {
        /// <summary>
        /// Идентификатор атрибута элемента записи состава изделия.
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// Запись состава изделия, в рамках которой используется атрибут.
        /// </summary>
        public ITechObjectsLinkEntry LinkEntry { get; }

        /// <summary>
        /// Тип атрибута записи состава изделия.
        /// </summary>
        public ITechObjectsTypesLinkAttribute ObjectsTypesLinkAttribute { get; }

        /// <summary>
        /// Значение атрибута записи состава изделия.
        /// </summary>
        public ComplexValue Value { get; }

        /// <summary>
        /// Отображаемое значение атрибута записи состава изделия.
        /// </summary>
        public string DisplayValue { get; }

        /// <summary>
        /// Внешний идентификатор атрибута записи состава изделия.
        /// </summary>
        public string ExternalId { get; }

        /// <summary>
        /// Устанавливает значение атрибута записи состава изделия.
        /// </summary>
        /// <param name="value">Значение атрибута записи состава изделия.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task SetValue(ComplexValue value, CancellationToken cancellationToken);

        /// <summary>
        /// Очищает значение атрибута записи состава изделия.
        /// </summary>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task ClearValue(CancellationToken cancellationToken);

        /// <summary>
        /// Возвращает <paramref name="this"/> в виде DTO-модели.
        /// </summary> 
        /// <returns>DTO-модель.</returns> 
        public TechObjectsLinkEntryAttributeDto ToDto();
    }
}
