using Welletec.Vertical.Core.DataModels;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// One entry of a link in a product structure. Id identifies the entry, and Key and FamilyKey
    /// are nullable Guids that give it a stable identity. CadKey and CadPlacement hold the CAD
    /// lookup key and the position designation. Quantity is kept as a range from MinQuantity to
    /// MaxQuantity. ChangeProperties replaces the key, the placement and the quantity together,
    /// with a single nullable quantity for the range.
    /// </summary>
    public interface ITechObjectsLinkEntry
    {
        /// <summary>
        /// Связь между объектами техдокумента, к которой относится данная запись.
        /// </summary>
        public ITechObjectsLink Link { get; }

        /// <summary>
        /// Идентификатор записи для состава изделия.
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// Тип записи для состава изделия.
        /// </summary>
        public TechObjectsLinkEntryType Type { get; }

        /// <summary>
        /// Устойчивый идентификатор для записи для состава изделия.
        /// </summary>
        public Guid? Key { get; }
        
        /// <summary>
        /// Устойчивый идентификатор семейства для записи для состава изделия.
        /// </summary>
        public Guid? FamilyKey { get; }

        /// <summary>
        /// Идентификатор записи CAD API для упрощения поиска.
        /// </summary>
        public string CadKey { get; }

        /// <summary>
        /// Позиционное обозначение.
        /// </summary>
        public string CadPlacement { get; }

        /// <summary>
        /// Минимальное количество.
        /// </summary>
        public double MinQuantity { get; }

        /// <summary>
        /// Максимальное количество.
        /// </summary>
        public double MaxQuantity { get; }

        /// <summary>
        /// Значения атрибутов записей состава изделия.
        /// </summary>
        public ITechObjectsLinkEntryAttributesSource Attributes { get; }
        
        /// <summary>
        /// Изменяет свойства записи для состава изделия.
        /// </summary>
        /// <param name="cadKey">Идентификатор записи CAD API для упрощения поиска.</param>
        /// <param name="cadPlacement">Позиционное обозначение.</param>
        /// <param name="quantity">Минимальное и максимальное количество записи для состава изделия.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task<bool> ChangeProperties(string cadKey, string cadPlacement, double? quantity, CancellationToken cancellationToken);

        /// <summary>
        /// Возвращает <paramref name="this"/> в виде DTO-модели.
        /// </summary>
        /// <returns>DTO-модель.</returns>
        public TechObjectsLinkEntryDto ToDto();
    }
}
