namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Thrown by the clients when the server answers with a non-success status; Message and Response
/// both hold the raw response body (usually a problem-details JSON with "title" and "detail").
/// </summary>
public class LoodsmanClientException : Exception
{
    public LoodsmanClientException(string message, int statusCode, string response) : base(message)
    {
        StatusCode = statusCode;
        Response = response;
    }

    /// <summary>
    /// HTTP status code of the response.
    /// </summary>
    public int StatusCode { get; }

    /// <summary>
    /// Raw response body.
    /// </summary>
    public string Response { get; }
}
