using System.Globalization;
using System.Text;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Client for access rights on object versions under the "ObjectPrivileges" segment. Its methods
/// carry no Async suffix, though both are asynchronous.
/// </summary>
public class LoodsmanObjectPrivilegesClient : LoodsmanClientBase
{
    public LoodsmanObjectPrivilegesClient(string baseUrl, HttpClient httpClient) : base(UrlHelpers.Concat(baseUrl, "ObjectPrivileges"), httpClient)
    {
    }

    /// <summary>
    /// Метод возвращает права субъектов на версии объектов.
    /// </summary>
    /// <param name="versionIds">Идентификаторы версий через запятую</param>
    /// <exception cref="LoodsmanClientException">Server return error</exception>
    public async Task<ICollection<GetInfoAboutVersionsPrivileges2OutputDto>> GetInfoAboutVersionsPrivileges2(string versionIds, CancellationToken cancellationToken)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(UrlHelpers.Concat(BaseUrl, "get-info-about-versions-privileges-2?"));
        sb.Append(Uri.EscapeDataString("versionIds") + "=").Append(Uri.EscapeDataString(ConvertToString(versionIds, CultureInfo.InvariantCulture) ?? ""));
        return await HttpGetAsync<ICollection<GetInfoAboutVersionsPrivileges2OutputDto>>(sb.ToString(), cancellationToken);
    }

    /// <summary>
    /// Метод назначает права субъектам на версии объектов.
    /// </summary>
    /// <param name="body">Body parameter</param>
    /// <exception cref="LoodsmanClientException">Server return error</exception>
    public async Task GrantRightsForObjects2(GrantRightsForObjects2InputDto body, CancellationToken cancellationToken)
    {
        await HttpPostAsync(UrlHelpers.Concat(BaseUrl, "grant-rights-for-objects-2"), body, cancellationToken);
    }
}
