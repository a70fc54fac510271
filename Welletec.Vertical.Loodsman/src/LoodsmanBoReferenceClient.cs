using System.Globalization;
using System.Text;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Client for objects bound to external business objects under the "BoReference" segment.
/// </summary>
public class LoodsmanBoReferenceClient : LoodsmanClientBase
{
    public LoodsmanBoReferenceClient(string baseUrl, HttpClient httpClient) : base(UrlHelpers.Concat(baseUrl, "BoReference"), httpClient)
    {
    }

    /// <summary>
    /// Метод возвращает XML-описание внешнего бизнес-объекта версии; результат приходит JSON-строкой.
    /// </summary>
    /// <param name="typeName">Имя типа</param>
    /// <param name="location">Идентификатор бизнес-объекта во внешней системе</param>
    /// <param name="versionId">Идентификатор версии</param>
    /// <exception cref="LoodsmanClientException">Server return error</exception>
    public async Task<string> PreviewBoObjectForVersionAsync(string typeName, string location, int versionId, CancellationToken cancellationToken)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(UrlHelpers.Concat(BaseUrl, "preview-bo-object-for-version?"));
        sb.Append(Uri.EscapeDataString("typeName") + "=").Append(Uri.EscapeDataString(ConvertToString(typeName, CultureInfo.InvariantCulture) ?? "")).Append('&');
        sb.Append(Uri.EscapeDataString("location") + "=").Append(Uri.EscapeDataString(ConvertToString(location, CultureInfo.InvariantCulture) ?? "")).Append('&');
        sb.Append(Uri.EscapeDataString("versionId") + "=").Append(Uri.EscapeDataString(ConvertToString(versionId, CultureInfo.InvariantCulture) ?? ""));
        return await HttpGetAsync<string>(sb.ToString(), cancellationToken);
    }
}
