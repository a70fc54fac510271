namespace Welletec.Vertical.Core.Loodsman
{
    /// <summary>
    /// Свойства типа объекта, читаемые из его маркеров.
    /// </summary>
    internal static class TechObjectTypeExtensions
    {
        extension(ITechObjectType type)
        {
            /// <summary>
            /// Идентификатор типа шаблона: целое значение маркера типа "TemplateTypeId", 0 без маркера.
            /// </summary>
            public int TemplateTypeId => int.TryParse(type.Markers?.GetByName("TemplateTypeId")?.Value?.ToString(), out var id) ? id : 0;
        }
    }
}
