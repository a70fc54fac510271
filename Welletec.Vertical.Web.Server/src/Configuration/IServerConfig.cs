namespace Welletec.Vertical.Web.Server.Configuration;

/// <summary>
/// Settings of the server read from its configuration.
/// </summary>
public interface IServerConfig
{
    /// <summary>
    /// Gets the server's identifier: the one its web server has in the products kits.
    /// </summary>
    string Identifier { get; }

    /// <summary>
    /// Gets the addresses of the common server.
    /// </summary>
    CommonServerConfig CommonServer { get; }
}
