namespace Welletec.Vertical.Web.Server.Configuration;

/// <summary>
/// Addresses of the common server (configuration section "commonServer").
/// </summary>
public class CommonServerConfig
{
    /// <summary>
    /// Gets or sets the address the callers reach the common server at (the per-request clients use it too).
    /// </summary>
    public string RemoteAddress { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the address the server reaches the common server at on its own behalf.
    /// </summary>
    public string LocalAddress { get; set; } = string.Empty;
}
