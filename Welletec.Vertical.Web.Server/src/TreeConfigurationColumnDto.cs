using System.Text.Json;

namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Колонка дерева-таблицы. Сервер её не разбирает: все свойства, присланные клиентом,
///     сохраняются и возвращаются как есть.
/// </summary>
public class TreeConfigurationColumnDto
{
    /// <summary>
    ///     Свойства колонки
    /// </summary>
    [JsonExtensionData]
    public Dictionary<string, JsonElement> Properties { get; set; } = new();
}
