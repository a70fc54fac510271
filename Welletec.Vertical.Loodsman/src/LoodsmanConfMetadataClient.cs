using System.Globalization;
using System.Text;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Client for configuration metadata under the "ConfMetadata" segment.
/// </summary>
public class LoodsmanConfMetadataClient : LoodsmanClientBase
{
    public LoodsmanConfMetadataClient(string baseUrl, HttpClient httpClient) : base(UrlHelpers.Concat(baseUrl, "ConfMetadata"), httpClient)
    {
    }

    /// <summary>
    /// Returns the allowed links of the type with their settings (OnCreateCopy among them).
    /// </summary>
    public async Task<ICollection<GetAllTypeLinksOutputDto>> GetAllTypeLinksAsync(int typeId, CancellationToken cancellationToken)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(UrlHelpers.Concat(BaseUrl, "get-all-type-links?"));
        sb.Append(Uri.EscapeDataString("typeId")).Append('=').Append(Uri.EscapeDataString(ConvertToString(typeId, CultureInfo.InvariantCulture) ?? ""));
        return await HttpGetAsync<ICollection<GetAllTypeLinksOutputDto>>(sb.ToString(), cancellationToken);
    }
}
