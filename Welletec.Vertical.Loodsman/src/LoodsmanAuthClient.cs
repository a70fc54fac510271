namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Only the base URL is set up here, under the "Auth" segment. No endpoints are defined in this
/// class: callers send an HttpClient that already carries the authorization header.
/// </summary>
public class LoodsmanAuthClient : LoodsmanClientBase
{
    public LoodsmanAuthClient(string baseUrl, HttpClient httpClient) : base(UrlHelpers.Concat(baseUrl, "Auth"), httpClient)
    {
    }
}
