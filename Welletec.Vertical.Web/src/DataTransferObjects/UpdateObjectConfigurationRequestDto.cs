using System.Text.Json.Serialization;

namespace Welletec.Vertical.Web.DataTransferObjects;

/// <summary>
/// DTO для запроса на обновление конфигурации типа объектов
/// </summary>
public class UpdateObjectConfigurationRequestDto
{
    /// <summary>
    /// ID связи с объектом (из Object.Links.Items)
    /// </summary>
    [JsonPropertyName("linkId")]
    public int? LinkId { get; set; }

    /// <summary>
    /// Тип запроса на обновление
    /// </summary>
    [JsonPropertyName("requestType")]
    public UpdateObjectConfigurationRequestType RequestType { get; set; }

    /// <summary>
    /// Имя группы объектов
    /// </summary>
    [JsonPropertyName("groupName")]
    public string? GroupName { get; set; }

    /// <summary>
    /// Имя варианта объекта
    /// </summary>
    [JsonPropertyName("variantName")]
    public string? VariantName { get; set; }

    /// <summary>
    /// Новое имя для переименования
    /// </summary>
    [JsonPropertyName("newGroupName")]
    public string? NewGroupName { get; set; }

    /// <summary>
    /// Новое имя для переименования варианта
    /// </summary>
    [JsonPropertyName("newVariantName")]
    public string? NewVariantName { get; set; }

    /// <summary>
    /// Новый variantLink для смены варианта
    /// </summary>
    [JsonPropertyName("changeVariantLink")]
    public int? ChangeVariantLink { get; set; }
}
