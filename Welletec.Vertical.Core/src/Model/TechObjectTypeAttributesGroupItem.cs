/*
 * Parses a "source:type" string into two integer ids and formats them back into the same shape.
 * For example, "12:34" gives AttributeSourceId 12 and AttributeTypeId 34, and ToDto returns
 * "12:34".
 */
using System;

namespace Welletec.Vertical.Core.Model
{
    /// <summary>
    /// Элемент набора атрибутов, прикрепленным к группе атрибутов
    /// </summary>
    public class TechObjectTypeAttributesGroupItem: ITechObjectTypeAttributesGroupItem
    {
        public TechObjectTypeAttributesGroupItem(string data)
        {
            (var sourceId, var typeId) = ConvertDataToItem(data);
            AttributeSourceId = sourceId;
            AttributeTypeId = typeId;
        }

        /// <summary>
        /// Идентификатор источника атрибута
        /// </summary>
        public int AttributeSourceId { get; }

        /// <summary>
        /// Идентификатор типа атрибута
        /// </summary>
        public int AttributeTypeId { get; }

        public string ToDto()
        {
            return $"{AttributeSourceId}:{AttributeTypeId}";
        }

        private (int AttributeSourceId, int AttributeTypeId) ConvertDataToItem(string data)
        {
            string[] attributeSourceTypeRaw = data.Split(':');
            // There must be exactly one colon. Both "1:2:3" and "12" throw
            // IntegrityCorruptedException.
            if(attributeSourceTypeRaw.Length != 2)
            {
                throw new IntegrityCorruptedException();
            }

            // Text that is not a number or is outside the Int32 range throws. Surrounding
            // whitespace is accepted, so " 12:34" is read as 12 and written back as "12:34".
            if (!int.TryParse(attributeSourceTypeRaw[0],out var attributeSourceId))
            {
                throw new IntegrityCorruptedException();
            }

            if (!int.TryParse(attributeSourceTypeRaw[1], out var attributeTypeId))
            {
                throw new IntegrityCorruptedException();
            }

            return (attributeSourceId, attributeTypeId);
        }
    }
}
