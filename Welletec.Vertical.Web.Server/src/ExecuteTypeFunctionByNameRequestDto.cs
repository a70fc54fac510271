namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Запрос выполнения функции типа объекта по имени
/// </summary>
public class ExecuteTypeFunctionByNameRequestDto
{
    /// <summary>
    ///     Имя функции
    /// </summary>
    [JsonPropertyName("functionName")]
    public string FunctionName { get; set; } = string.Empty;

    /// <summary>
    ///     Связь, за которой закреплен объект
    /// </summary>
    [JsonPropertyName("linkId")]
    public int? LinkId { get; set; }
}
