namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Client for object search under the "ObjectSearch" segment.
/// </summary>
public class LoodsmanObjectSearchClient : LoodsmanClientBase
{
    public LoodsmanObjectSearchClient(string baseUrl, HttpClient httpClient) : base(UrlHelpers.Concat(baseUrl, "ObjectSearch"), httpClient)
    {
    }

    /// <summary>
    /// Метод возвращает объекты, найденные по XML-схеме поиска в заданном контексте.
    /// </summary>
    /// <param name="body">Body parameter</param>
    /// <exception cref="LoodsmanClientException">Server return error</exception>
    public async Task<ICollection<FindObjectsInContext2OutputDto>> FindObjectsInContext2Async(FindObjectsInContext2InputDto body, CancellationToken cancellationToken)
    {
        return await HttpPostAsync<ICollection<FindObjectsInContext2OutputDto>>(UrlHelpers.Concat(BaseUrl, "find-objects-in-context-2"), body, cancellationToken);
    }
}
