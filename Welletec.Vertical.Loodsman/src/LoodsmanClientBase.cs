using System.Globalization;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Base of the web-API clients: sends JSON requests to URLs relative to the HttpClient's
/// BaseAddress and throws LoodsmanClientException on any non-success status.
/// </summary>
public abstract class LoodsmanClientBase
{
    /// <summary>
    /// camelCase names unless a DTO says otherwise, case-insensitive reading, numbers also from
    /// strings.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);

    private readonly HttpClient _httpClient;

    protected LoodsmanClientBase(string baseUrl, HttpClient httpClient)
    {
        BaseUrl = baseUrl;
        _httpClient = httpClient;
    }

    /// <summary>
    /// Relative URL of the client's area, e.g. "api/v5/Metadata".
    /// </summary>
    protected string BaseUrl { get; }

    protected Task<T> HttpGetAsync<T>(string url, CancellationToken cancellationToken)
    {
        return SendAsync<T>(HttpMethod.Get, url, null, cancellationToken);
    }

    protected Task<T> HttpPostAsync<T>(string url, object body, CancellationToken cancellationToken)
    {
        return SendAsync<T>(HttpMethod.Post, url, CreateJsonContent(body), cancellationToken);
    }

    protected Task HttpPostAsync(string url, object body, CancellationToken cancellationToken)
    {
        return SendAsync(HttpMethod.Post, url, CreateJsonContent(body), cancellationToken);
    }

    protected Task<T> HttpPutAsync<T>(string url, object body, CancellationToken cancellationToken)
    {
        return SendAsync<T>(HttpMethod.Put, url, CreateJsonContent(body), cancellationToken);
    }

    protected Task HttpPutAsync(string url, object body, CancellationToken cancellationToken)
    {
        return SendAsync(HttpMethod.Put, url, CreateJsonContent(body), cancellationToken);
    }

    /// <summary>
    /// DELETE that carries its parameters as a JSON body.
    /// </summary>
    protected Task HttpDeleteAsync(string url, object body, CancellationToken cancellationToken)
    {
        return SendAsync(HttpMethod.Delete, url, CreateJsonContent(body), cancellationToken);
    }

    protected Task HttpPostFormAsync(string url, MultipartFormDataContent content, CancellationToken cancellationToken)
    {
        return SendAsync(HttpMethod.Post, url, content, cancellationToken);
    }

    /// <summary>
    /// Text of a query or form value: bools as "true"/"false", DateTimeOffset round-trip ("o"),
    /// other formattable values with the given provider; null gives an empty string.
    /// </summary>
    protected static string ConvertToString(object? value, IFormatProvider cultureInfo)
    {
        return value switch
        {
            null => string.Empty,
            bool flag => flag ? "true" : "false",
            DateTimeOffset dateTimeOffset => dateTimeOffset.ToString("o", cultureInfo),
            IFormattable formattable => formattable.ToString(null, cultureInfo),
            _ => Convert.ToString(value, cultureInfo) ?? string.Empty
        };
    }

    /// <summary>
    /// A string body is sent as it is; anything else is serialized to JSON.
    /// </summary>
    private static HttpContent CreateJsonContent(object body)
    {
        string json = body as string ?? JsonSerializer.Serialize(body, body?.GetType() ?? typeof(object), JsonOptions);
        return new StringContent(json, Encoding.UTF8, "application/json");
    }

    private async Task SendAsync(HttpMethod method, string url, HttpContent? content, CancellationToken cancellationToken)
    {
        using HttpResponseMessage response = await SendRequestAsync(method, url, content, cancellationToken);
        await ReadBodyAsync(response, cancellationToken);
    }

    /// <summary>
    /// An empty 2xx body gives default(T); a string result that is not JSON is returned as sent.
    /// </summary>
    private async Task<T> SendAsync<T>(HttpMethod method, string url, HttpContent? content, CancellationToken cancellationToken)
    {
        using HttpResponseMessage response = await SendRequestAsync(method, url, content, cancellationToken);
        string body = await ReadBodyAsync(response, cancellationToken);
        if (string.IsNullOrWhiteSpace(body))
        {
            return default!;
        }
        string? mediaType = response.Content.Headers.ContentType?.MediaType;
        if (typeof(T) == typeof(string) && mediaType != null && !mediaType.Contains("json", StringComparison.OrdinalIgnoreCase))
        {
            return (T)(object)body;
        }
        return JsonSerializer.Deserialize<T>(body, JsonOptions)!;
    }

    private async Task<HttpResponseMessage> SendRequestAsync(HttpMethod method, string url, HttpContent? content, CancellationToken cancellationToken)
    {
        using var request = new HttpRequestMessage(method, new Uri(url, UriKind.RelativeOrAbsolute)) { Content = content };
        request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        return await _httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken);
    }

    /// <summary>
    /// Reads the body; on a non-success status the raw body goes into the exception.
    /// </summary>
    private static async Task<string> ReadBodyAsync(HttpResponseMessage response, CancellationToken cancellationToken)
    {
        string body = await response.Content.ReadAsStringAsync(cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            throw new LoodsmanClientException(body, (int)response.StatusCode, body);
        }
        return body;
    }
}
