using Welletec.Vertical.Core.DataModels;
using System;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Интерфейс для представления настроек взаимосвязи значения атрибута с движком, в котором он используется.
    /// </summary>
    public interface ITechObjectTypeAttributeBinding
    {
        /// <summary>
        /// Тип привязки атрибута.
        /// </summary>
        public TechAttributeTypeBindingType Type { get; set; }

        /// <summary>
        /// Возвращает <paramref name="this"/> в виде DTO-модели.
        /// </summary>
        /// <returns>DTO-модель.</returns>
        public TechObjectTypeAttributeBindingDto ToDto();
    }
}
