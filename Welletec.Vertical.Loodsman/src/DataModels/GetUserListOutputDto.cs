using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman.DataModels;

/// <summary>
/// User of the database
/// </summary>
public class GetUserListOutputDto
{
    /// <summary>
    /// User id
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }

    /// <summary>
    /// User name
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Id of the user in the single sign-on service
    /// </summary>
    [JsonPropertyName("ssoGuid")]
    public string? SsoGuid { get; set; }
}
