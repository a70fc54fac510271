using Microsoft.Extensions.Configuration;

namespace Welletec.Vertical.Web.Server.Configuration;

/// <summary>
/// The server's settings bound from the configuration root ("serverIdentifier", "commonServer").
/// </summary>
internal class ServerConfig : IServerConfig
{
    /// <inheritdoc/>
    [ConfigurationKeyName("serverIdentifier")]
    public string Identifier { get; set; } = string.Empty;

    /// <inheritdoc/>
    public CommonServerConfig CommonServer { get; set; } = new();
}
