namespace Welletec.Vertical.Web.Server.DataTransferObjects.Objects;

/// <summary>
///     Объект с действием создания
/// </summary>
public class TechObjectExtendedDto : TechObjectDto
{
    /// <summary>
    ///     Действие создания объекта
    /// </summary>
    [JsonPropertyName("creationAction")]
    public TechActionDto? CreationAction { get; set; }
}
