using System.Text.Json.Serialization;
using Welletec.Vertical.Core;

namespace Welletec.Vertical.Web.Administration;

/// <summary>
/// Шаг выполнения действия: имя, состояние и сообщения результата.
/// </summary>
public class ActionStep
{
    public ActionStep(string name)
    {
        Name = name;
    }

    /// <summary>
    /// Имя шага.
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; }

    /// <summary>
    /// Состояние шага.
    /// </summary>
    [JsonPropertyName("state")]
    public TechProcessState State { get; set; }

    /// <summary>
    /// Сообщения результата шага (предупреждения, ошибки, итог).
    /// </summary>
    [JsonPropertyName("result")]
    public List<string> Result { get; set; } = new();
}
