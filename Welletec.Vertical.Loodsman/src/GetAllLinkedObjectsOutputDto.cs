/*
 * Has the same shape as FindAllLinkedObjectsOutputDto, but with an object-type id and a
 * compatibility field where that class has a numeric label. Unlike that class, none of its strings
 * has an initializer, so each stays null when its key is absent.
 */
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;
public class GetAllLinkedObjectsOutputDto
{
    [JsonPropertyName("idVersion")]
    public int IdVersion { get; set; }

    [JsonPropertyName("idObjectType")]
    public int IdObjectType { get; set; }

    [JsonPropertyName("idState")]
    public int IdState { get; set; }

    [JsonPropertyName("product")]
    public string Product { get; set; }

    [JsonPropertyName("version")]
    public string Version { get; set; }

    /// <summary>
    /// Nullable, so a JSON null lock id is accepted here, whereas every other int property in this
    /// class throws on null.
    /// </summary>
    [JsonPropertyName("idLock")]
    public int? IdLock { get; set; }

    [JsonPropertyName("accessLevel")]
    public int AccessLevel { get; set; }

    [JsonPropertyName("compatibilityField")]
    public int CompatibilityField { get; set; }

    [JsonPropertyName("labelName")]
    public string LabelName { get; set; }

    [JsonPropertyName("used")]
    public int Used { get; set; }

    [JsonPropertyName("parentAccessDenied")]
    public int ParentAccessDenied { get; set; }

    [JsonPropertyName("parentLockDenied")]
    public int ParentLockDenied { get; set; }
}
