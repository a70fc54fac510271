namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Запрос на добавление прав доступа по идентификаторам объектов в формате GUID
/// </summary>
public class UpdateObjectPermissionsByGuidsRequestDto
{
    /// <summary>
    ///     Права доступа по идентификаторам объектов в формате GUID
    /// </summary>
    [JsonPropertyName("permissions")]
    public List<ObjectPermissionsByGuidDto> Permissions { get; set; } = new();
}
