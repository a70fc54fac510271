namespace Welletec.Vertical.Web.Server.DataTransferObjects.Objects;

/// <summary>
///     Связанный объект
/// </summary>
public class LinkedObjectDto
{
    /// <summary>
    ///     Объект
    /// </summary>
    [JsonPropertyName("sourceObject")]
    public TechObjectDto SourceObject { get; set; }

    /// <summary>
    ///     Связь
    /// </summary>
    [JsonPropertyName("link")]
    public TechObjectsLinkDto Link { get; set; }
}
