namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Расширенное описание о записи позиционного обозначения документации
/// </summary>
public class TechDocumentDesignationExDto : TechDocumentDesignationDto
{
    /// <summary>
    ///     Состояние позиционного обозначения
    /// </summary>
    [JsonPropertyName("state")]
    public TechDocumentDesignationState State { get; set; }

    /// <summary>
    ///     Информация об объекте-технологии
    /// </summary>
    [JsonPropertyName("mainObjectTechnology")]
    public TechObjectDto? MainObjectTechnology { get; set; }
}
