/*
 * Forwards requests whose path starts with a configured prefix to another base address, and
 * returns the upstream status, headers and body to the caller. Any other request goes on to the
 * next middleware. Invoke builds the target URI. CreateTargetMessage copies the body, headers and
 * method into a new request. Once the upstream headers arrive, the status and headers are set
 * before the body is written, because writing the body sends the headers.
 */
using System.Net.Http;

namespace Welletec.Vertical.Web.Server;

// посредник, обрабатывающий запросы к обратному прокси-серверу
public class ReverseProxyMiddleware
{
    /// <summary>
    /// One static client serves every instance and request, so connections are reused instead of
    /// opening sockets per request.
    /// </summary>
    private static readonly HttpClient _HttpClient = new HttpClient();

    private readonly RequestDelegate _Next;
    private readonly string _Pattern;
    private readonly string _RedirectTo;

    public ReverseProxyMiddleware(RequestDelegate next, string pattern, string redirectTo)
    {
        _Next = next;
        _Pattern = pattern;
        _RedirectTo = redirectTo;
    }

    public async Task Invoke(HttpContext context)
    {
        //проверяем, что путь запроса соответствует префиксу запросов для обратного прокси-сервера
        if (!context.Request.Path.StartsWithSegments(_Pattern, out var remainingPath))
        {
            await _Next(context);
            return;
        }
        // получаем uri конечного сервера
        var targetUri = new Uri(_RedirectTo + remainingPath + context.Request.QueryString);
        using var targetRequestMessage = CreateTargetMessage(context, targetUri);

        // ResponseHeadersRead returns as soon as the headers arrive. RequestAborted cancels the
        // upstream call if the client disconnects.
        using var responseMessage=await _HttpClient.SendAsync(targetRequestMessage, HttpCompletionOption.ResponseHeadersRead, context.RequestAborted);
        //копируем заголовки и данные ответа сервера в ответ клиенту
        context.Response.StatusCode = (int)responseMessage.StatusCode;
        CopyFromTargetResponseHeaders(context, responseMessage);
        await ProcessResponseContent(context, responseMessage);
    }

    //перекладываем контент ответа к клиенту
    private static async Task ProcessResponseContent(HttpContext context, HttpResponseMessage responseMessage)
    {
        // The whole upstream body is buffered in memory before anything is written to the client.
        var content = await responseMessage.Content.ReadAsByteArrayAsync();
        await context.Response.Body.WriteAsync(content);
    }

    private static HttpRequestMessage CreateTargetMessage(HttpContext context, Uri targetUri)
    {
        var requestMessage = new HttpRequestMessage();
        CopyFromOriginalRequestContentAndHeaders(context, requestMessage);
        requestMessage.RequestUri = targetUri;
        // Replaces any Host header copied from the original request with the target's host name.
        requestMessage.Headers.Host = targetUri.Host;
        requestMessage.Method = GetHttpMethod(context.Request.Method);
        return requestMessage;
    }

    //копируем заголовки и тело запроса
    private static void CopyFromOriginalRequestContentAndHeaders(HttpContext context, HttpRequestMessage requestMessage)
    {
        string requestMethod = context.Request.Method;
        // A body is attached only for methods other than GET, HEAD, DELETE and TRACE.
        // StreamContent reads straight from the incoming request stream.
        if (!HttpMethods.IsGet(requestMethod) &&
          !HttpMethods.IsHead(requestMethod) &&
          !HttpMethods.IsDelete(requestMethod) &&
          !HttpMethods.IsTrace(requestMethod))
        {
            requestMessage.Content=new StreamContent (context.Request.Body);  
        }

        // Headers go onto the request first; those that belong to the content go onto the content, if any.
        foreach (var header in context.Request.Headers)
        {
            // Request header collections reject content headers such as Content-Type, so those
            // fall through to the content. For body-less methods Content is null and they are
            // dropped.
            if (!requestMessage.Headers.TryAddWithoutValidation(header.Key, header.Value.ToArray()))
            {
                requestMessage.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value.ToArray());
            }
        }
    }

    private static void CopyFromTargetResponseHeaders(HttpContext context, HttpResponseMessage responseMessage)
    {
        foreach (var header in responseMessage.Headers)
        {
            // The indexer overwrites, so if the same name appears again in the content headers,
            // the later value wins.
            context.Response.Headers[header.Key] = header.Value.ToArray();
        }

        foreach (var header in responseMessage.Content.Headers)
        {
            context.Response.Headers[header.Key] = header.Value.ToArray();
        }
        //в противном случае - ошибка при передаче на клиенте
        context.Response.Headers.Remove("transfer-encoding");
    }


    /// <summary>
    /// Known methods map to the shared HttpMethod instances. Anything else, for example PATCH,
    /// becomes a new HttpMethod with the same text.
    /// </summary>
    private static HttpMethod GetHttpMethod(string method)
    {
        if (HttpMethods.IsDelete(method)) { return HttpMethod.Delete; }
        if (HttpMethods.IsGet(method)) { return HttpMethod.Get; }
        if (HttpMethods.IsHead(method)) { return HttpMethod.Head; }
        if (HttpMethods.IsOptions(method)) { return HttpMethod.Options; }
        if (HttpMethods.IsPost(method)) { return HttpMethod.Post; }
        if (HttpMethods.IsPut(method)) { return HttpMethod.Put; }
        if (HttpMethods.IsTrace(method)) { return HttpMethod.Trace; }
        return new HttpMethod(method);
    }
}
