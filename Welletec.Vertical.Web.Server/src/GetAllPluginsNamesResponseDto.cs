namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Имена подключаемых модулей клиента
/// </summary>
public class GetAllPluginsNamesResponseDto
{
    /// <summary>
    ///     Имена модулей (имена папок apps/plugins)
    /// </summary>
    [JsonPropertyName("names")]
    public List<string> Names { get; set; } = new();
}
