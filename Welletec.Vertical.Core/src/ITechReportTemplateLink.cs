using System;
using System.Collections.Generic;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Атрибут ссылки на шаблон отчета
    /// </summary>
    public interface ITechReportTemplateAttributeValue
    {
        /// <summary>
        /// Имя атрибута
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Значение атрибута
        /// </summary>
        string Value { get; }

        /// <inheritdoc />
        TechReportTemplateAttributeValueDto ToDto();
    }

    /// <summary>
    /// Техническая оболочка ссылки на шаблон отчета
    /// </summary>
    public interface ITechReportTemplateLink
    {
        /// <summary>
        /// Ключ репозитория шаблонов отчета
        /// </summary>
        Guid Key { get; }

        /// <summary>
        /// Имя шаблона
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Применить перетасовку
        /// </summary>
        bool Reshuffle { get; }

        /// <summary>
        /// Коллекция значений атрибутов
        /// </summary>
        IEnumerable<ITechReportTemplateAttributeValue> Attributes { get; }

        /// <summary>
        /// Коллекция идентификаторов операций, которые необходимо исключить из отчета
        /// </summary>
        List<int> ExcludedOperations { get; }

        /// <summary>
        /// Результаты операций переиздания
        /// </summary>
        bool IsReissued { get; }
        
        /// <summary>
        /// Коллекция идентификаторов операций, которые необходимо переиздавать
        /// </summary>
        List<int> ReissuedOperations { get; }

        /// <inheritdoc />
        TechReportTemplateLinkDto ToDto();
    }
}
