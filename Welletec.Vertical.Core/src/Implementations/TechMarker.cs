/*
 * Links a marker value to its owner and its marker type. The constructor rejects a DTO whose type
 * id differs from the given type. ToDto writes back only the type id and the value; the owner is
 * not included.
 */
namespace Welletec.Vertical.Core.Implementations
{
    using System;
    using Welletec.Vertical.Core.DataModels;

    /// <summary>
    /// Представляет маркер, установленный на объект.
    /// </summary>
    internal class TechMarker : ITechMarker
    {
        public TechMarker(TechMarkerDto data, ITechMarkerOwner owner, ITechMarkerType type)
        {
            // Example: a DTO with MarkerTypeId 5 paired with a type whose Id is 7 throws
            // ArgumentException, and no property is set.
            if (data.MarkerTypeId != type.Id)
            {
                throw new ArgumentException("Идентификаторы маркеров не совпадают.");
            }

            Owner = owner;
            Type = type;
            Value = data.Value;
        }

        #region Implementations

        /// <summary>
        /// Владелец маркера.
        /// </summary>
        public ITechMarkerOwner Owner { get; }

        /// <summary>
        /// Тип маркера.
        /// </summary>
        public ITechMarkerType Type { get; }

        /// <summary>
        /// Значение маркера.
        /// </summary>
        public object Value { get; }

        /// <summary>
        /// Возвращает DTO-объект.
        /// </summary>
        /// <returns>DTO-объект.</returns>
        public TechMarkerDto ToDto()
        {
            // Type.Id equals the incoming DTO's MarkerTypeId, so a round trip gives back the same
            // id.
            return new TechMarkerDto
            {
                MarkerTypeId = Type.Id,
                Value = Value
            };
        }

        #endregion
    }
}
