namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Настройка использования вариантов групп изменений
/// </summary>
public class ObjectsConfigurationDto
{
    /// <summary>
    ///     Использовать текущую конфигурацию
    /// </summary>
    [JsonPropertyName("isUseCurrentConfig")]
    public bool IsUseCurrentConfig { get; set; }
}
