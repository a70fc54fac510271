namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Client for posts, units and users of the organisational structure under the "OrgStructure"
/// segment. Lookups by single sign-on ids send the ids as a JSON body, so they use POST.
/// </summary>
public class LoodsmanOrgStructureClient : LoodsmanClientBase
{
    public LoodsmanOrgStructureClient(string baseUrl, HttpClient httpClient) : base(UrlHelpers.Concat(baseUrl, "OrgStructure"), httpClient)
    {
    }

    /// <summary>
    /// Метод возвращает список всех должностей.
    /// </summary>
    /// <exception cref="LoodsmanClientException">Server return error</exception>
    public async Task<ICollection<PostDto>> PostsAsync(CancellationToken cancellationToken)
    {
        return await HttpGetAsync<ICollection<PostDto>>(UrlHelpers.Concat(BaseUrl, "posts"), cancellationToken);
    }

    /// <summary>
    /// Метод возвращает список всех подразделений.
    /// </summary>
    /// <exception cref="LoodsmanClientException">Server return error</exception>
    public async Task<ICollection<UnitDto>> UnitsAsync(CancellationToken cancellationToken)
    {
        return await HttpGetAsync<ICollection<UnitDto>>(UrlHelpers.Concat(BaseUrl, "units"), cancellationToken);
    }

    /// <summary>
    /// Метод возвращает пользователей по идентификаторам службы единого входа; ненайденные не возвращаются.
    /// </summary>
    /// <param name="body">Body parameter</param>
    /// <exception cref="LoodsmanClientException">Server return error</exception>
    public async Task<ICollection<UserDto>> UsersBySsoGuidsAsync(GetObjectsBySsoRequestDto body, CancellationToken cancellationToken)
    {
        return await HttpPostAsync<ICollection<UserDto>>(UrlHelpers.Concat(BaseUrl, "users-by-sso-guids"), body, cancellationToken);
    }

    /// <summary>
    /// Метод возвращает должности по идентификаторам службы единого входа; ненайденные не возвращаются.
    /// </summary>
    /// <param name="body">Body parameter</param>
    /// <exception cref="LoodsmanClientException">Server return error</exception>
    public async Task<ICollection<PostDto>> PostsBySsoGuidsAsync(GetObjectsBySsoRequestDto body, CancellationToken cancellationToken)
    {
        return await HttpPostAsync<ICollection<PostDto>>(UrlHelpers.Concat(BaseUrl, "posts-by-sso-guids"), body, cancellationToken);
    }

    /// <summary>
    /// Метод возвращает подразделения по идентификаторам службы единого входа; ненайденные не возвращаются.
    /// </summary>
    /// <param name="body">Body parameter</param>
    /// <exception cref="LoodsmanClientException">Server return error</exception>
    public async Task<ICollection<UnitDto>> UnitsBySsoGuidsAsync(GetObjectsBySsoRequestDto body, CancellationToken cancellationToken)
    {
        return await HttpPostAsync<ICollection<UnitDto>>(UrlHelpers.Concat(BaseUrl, "units-by-sso-guids"), body, cancellationToken);
    }
}
