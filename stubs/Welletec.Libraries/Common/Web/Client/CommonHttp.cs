// Stand-in for the maker's outside common-server client library (namespace Welletec.Common.Web.Client):
// sends the clients' requests to the common server and reads its answers.
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

namespace Welletec.Common.Web.Client;

/// <summary>
/// The HTTP plumbing the common-server clients share. Requests go to the client's BaseAddress plus
/// "api/common/..." and carry the headers the HttpClient already has (e.g. the caller's authorization).
/// </summary>
internal static class CommonHttp
{
    /// <summary>
    /// The JSON form of the common server (web defaults: camelCase names).
    /// </summary>
    public static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

    /// <summary>
    /// Builds the absolute address of a path relative to the client's base address.
    /// </summary>
    public static Uri Address(HttpClient httpClient, string relative)
    {
        Uri baseAddress = httpClient.BaseAddress ?? throw new InvalidOperationException("The common server's address (HttpClient.BaseAddress) is not set.");
        return new Uri(baseAddress.AbsoluteUri.TrimEnd('/') + "/" + relative.TrimStart('/'));
    }

    /// <summary>
    /// Builds a query string from name/value pairs, skipping null values.
    /// </summary>
    public static string Query(params (string Name, string Value)[] parameters)
    {
        string[] parts = parameters.Where(item => item.Value != null)
            .Select(item => Uri.EscapeDataString(item.Name) + "=" + Uri.EscapeDataString(item.Value))
            .ToArray();
        return parts.Length == 0 ? string.Empty : "?" + string.Join("&", parts);
    }

    /// <summary>
    /// Sends a request; the answer is read by the caller.
    /// </summary>
    public static Task<HttpResponseMessage> SendAsync(HttpClient httpClient, HttpMethod method, string relative, object body, CancellationToken cancellationToken)
    {
        var request = new HttpRequestMessage(method, Address(httpClient, relative));
        if (body != null)
        {
            request.Content = JsonContent.Create(body, body.GetType(), options: Json);
        }

        return httpClient.SendAsync(request, cancellationToken);
    }

    /// <summary>
    /// Sends a request and reads the answer as T; a 404 answer gives default(T) when notFoundIsNull is
    /// set, any other failure throws.
    /// </summary>
    public static async Task<T> SendAsync<T>(HttpClient httpClient, HttpMethod method, string relative, object body, bool notFoundIsNull, CancellationToken cancellationToken)
    {
        using HttpResponseMessage response = await SendAsync(httpClient, method, relative, body, cancellationToken);
        if (notFoundIsNull && response.StatusCode == HttpStatusCode.NotFound)
        {
            return default;
        }

        await EnsureSuccessAsync(response, cancellationToken);
        if (response.StatusCode == HttpStatusCode.NoContent || typeof(T) == typeof(object))
        {
            return default;
        }

        return await response.Content.ReadFromJsonAsync<T>(Json, cancellationToken);
    }

    /// <summary>
    /// Throws HttpRequestException with the server's message (the "detail" or "title" of its JSON
    /// answer) unless the answer is a success.
    /// </summary>
    public static async Task EnsureSuccessAsync(HttpResponseMessage response, CancellationToken cancellationToken)
    {
        if (response.IsSuccessStatusCode)
        {
            return;
        }

        string message = await ReadErrorAsync(response, cancellationToken);
        throw new HttpRequestException(message, null, response.StatusCode);
    }

    /// <summary>
    /// Reads the message of a failed answer: its JSON "detail", "title", "errorDescription" or its text.
    /// </summary>
    public static async Task<string> ReadErrorAsync(HttpResponseMessage response, CancellationToken cancellationToken) =>
        ErrorMessage(await response.Content.ReadAsStringAsync(cancellationToken), response);

    /// <summary>
    /// The message of a failed answer whose body is the given text.
    /// </summary>
    public static string ErrorMessage(string text, HttpResponseMessage response)
    {
        try
        {
            using JsonDocument document = JsonDocument.Parse(text);
            foreach (string name in new[] { "detail", "title", "errorDescription" })
            {
                if (document.RootElement.ValueKind == JsonValueKind.Object
                    && document.RootElement.TryGetProperty(name, out JsonElement value)
                    && value.ValueKind == JsonValueKind.String
                    && !string.IsNullOrEmpty(value.GetString()))
                {
                    return value.GetString();
                }
            }
        }
        catch (JsonException)
        {
        }

        return string.IsNullOrWhiteSpace(text) ? $"{(int)response.StatusCode} {response.ReasonPhrase}" : text;
    }
}
