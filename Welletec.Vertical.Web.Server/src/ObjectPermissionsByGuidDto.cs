namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Описание прав доступа по идентификатору объекта в формате Guid
/// </summary>
public class ObjectPermissionsByGuidDto
{
    /// <summary>
    ///     Идентификатор объекта в формате Guid
    /// </summary>
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    /// <summary>
    ///     Уровень доступа Права доступа для действия по идентификатору
    /// </summary>
    [JsonPropertyName("accessLevel")]
    public int AccessLevel { get; set; }
}
