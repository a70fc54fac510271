using System;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Интерфейс для представления информации об атрибуте объекта.
    /// </summary>
    public interface ITechObjectTypeAttributesGroupItem
    {
        /// <summary>
        /// Идентификатор объекта техдокумента, атрибуты которого необходимо отдобразить в редакторе свойств и параметров.
        /// </summary>
        public int AttributeSourceId { get; }

        /// <summary>
        /// Идентификатор атрибута в схеме данных.
        /// </summary>
        public int AttributeTypeId { get; }

        /// <summary>
        /// Возвращает <paramref name="this"/> в виде DTO-модели.
        /// </summary>
        /// <returns>DTO-модель.</returns>
        public String ToDto();
    }
}
