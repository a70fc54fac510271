using System.Globalization;
using System.Text;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Client for secondary views (viewable models) and 3D viewing sessions under the
/// "SecondaryView" segment.
/// </summary>
public class LoodsmanSecondaryViewClient : LoodsmanClientBase
{
    public LoodsmanSecondaryViewClient(string baseUrl, HttpClient httpClient) : base(UrlHelpers.Concat(baseUrl, "SecondaryView"), httpClient)
    {
    }

    /// <summary>
    /// Метод готовит файл вторичного представления версии; ответ читается как текст и отбрасывается.
    /// </summary>
    /// <param name="versionId">Идентификатор версии</param>
    /// <param name="regenerate">Построить файл заново, даже если он уже есть</param>
    /// <exception cref="LoodsmanClientException">Server return error</exception>
    public async Task FileAsync(int versionId, bool regenerate, CancellationToken cancellationToken)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(UrlHelpers.Concat(BaseUrl, "file?"));
        sb.Append(Uri.EscapeDataString("versionId") + "=").Append(Uri.EscapeDataString(ConvertToString(versionId, CultureInfo.InvariantCulture) ?? "")).Append('&');
        sb.Append(Uri.EscapeDataString("regenerate") + "=").Append(Uri.EscapeDataString(ConvertToString(regenerate, CultureInfo.InvariantCulture) ?? ""));
        await HttpGetAsync<string>(sb.ToString(), cancellationToken);
    }

    /// <summary>
    /// Метод создаёт или обновляет сеанс просмотра с заданным набором моделей.
    /// </summary>
    /// <param name="body">Body parameter</param>
    /// <exception cref="LoodsmanClientException">Server return error</exception>
    public async Task UpdateC3dSessionAsync(C3dSessionInputDto body, CancellationToken cancellationToken)
    {
        await HttpPostAsync(UrlHelpers.Concat(BaseUrl, "update-c3d-session"), body, cancellationToken);
    }

    /// <summary>
    /// Метод закрывает сеанс просмотра.
    /// </summary>
    /// <param name="body">Body parameter</param>
    /// <exception cref="LoodsmanClientException">Server return error</exception>
    public async Task DeleteC3dSessionAsync(C3dSessionInputDto body, CancellationToken cancellationToken)
    {
        // The DTO travels as the body of a DELETE request rather than in the query string.
        await HttpDeleteAsync(UrlHelpers.Concat(BaseUrl, "delete-c3d-session"), body, cancellationToken);
    }
}
