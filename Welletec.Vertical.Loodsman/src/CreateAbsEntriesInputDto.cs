using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;
/// <summary>
/// Входные параметры метода CreateAbsEntries
/// </summary>
public class CreateAbsEntriesInputDto
{
    /// <summary>
    /// Идентификатор объекта-источника составной части кабельной сети
    /// </summary>
    [JsonPropertyName("rootSourceVersionId")]
    public int RootSourceVersionId { get; set; }

    /// <summary>
    /// Идентификатор объекта в котором следует создать составную часть кабельной сети
    /// </summary>
    [JsonPropertyName("rootTargetVersionId")]
    public int RootTargetVersionId { get; set; }

    /// <summary>
    /// Идентификатор объекта в корне которого находится составная часть кабельной сети
    /// </summary>
    [JsonPropertyName("versionId")]
    public int VersionId { get; set; }

    /// <summary>
    /// Путь до объекта-источника составной части кабельной сети
    /// </summary>
    [JsonPropertyName("sourceLinkEntriesPaths")]
    public List<List<int>> SourceLinkEntriesPaths { get; set; } = new List<List<int>>();

    /// <summary>
    /// Путь до объекта в котором следует создать составную часть кабельной сети
    /// </summary>
    [JsonPropertyName("targetLinkEntriesPath")]
    public List<int> TargetLinkEntriesPath { get; set; } = new List<int>();

    /// <summary>
    /// Идентификатор родителя целевой версии объекта
    /// </summary>
    [JsonPropertyName("parentTargetVersionId")]
    public int ParentTargetVersionId { get; set; }

    /// <summary>
    /// Имя связи
    /// </summary>
    [JsonPropertyName("linkName")]
    [MaxLength(255)]
    public string LinkName { get; set; } = string.Empty;
}
