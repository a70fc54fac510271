using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.AspNetCore.WebUtilities;
using System.Text.Json;
using Welletec.Extensions;
using Welletec.Vertical.Core;
using Welletec.Vertical.Loodsman;

namespace Welletec.Vertical.Web.Server;

// посредник, обрабатывающий исключения (возвращает страницу с детальной информацией об ошибке)
internal class ErrorHandlerMiddleware
{
    private readonly RequestDelegate _Next;
    private readonly ProblemDetailsFactory _ProblemDetailsFactory;
    private readonly ILogger<ErrorHandlerMiddleware> _Logger;

    public ErrorHandlerMiddleware(RequestDelegate next, ProblemDetailsFactory problemDetailsFactory, ILogger<ErrorHandlerMiddleware> logger)
    {
        _Next = next;
        _ProblemDetailsFactory = problemDetailsFactory;
        _Logger = logger;
    }

    public async Task Invoke(HttpContext context)
    {
        try
        {
            await _Next(context);
        }
        catch (Exception ex)
        {
            _Logger.LogWarning(ex, "Перехвачено исключение:");

            // Once headers are sent the status cannot change, so the exception is rethrown
            // instead.
            if (context.Response.HasStarted)
            {
                throw;
            }


            var statusCode = 500;
            //дефолтная ошибка
            var message = string.Empty;
            // Order matters: ArgumentException and InvalidOperationException cases must stay after
            // any more specific subclasses listed here, or those cases would never be reached.
            switch (ex)
            {
                // в случае исключения вида UnauthorizedAccessException записываем код 401
                case UnauthorizedAccessException:
                    statusCode = 401;
                    break;
                // в случае исключения типа AccessDeniedException записываем ошибку 403
                case AccessDeniedException accessDeniedException:
                    statusCode = 403;
                    message = accessDeniedException.GetMessage();
                    break;
                // в случае e исключения типа Welletec.NotFoundException записываем ошибку 404
                case Welletec.NotFoundException:
                case KeyNotFoundException:
                    statusCode = 404;
                    break;
                // в случае исключения вида JsonException записываем ошибку 400
                case JsonException jsonEx:
                    statusCode = 400;
                    message = jsonEx.GetMessage();
                    break;
                // клиент Лоцмана. Нас интересет только тип ошибки
                case LoodsmanClientException lcx:
                    statusCode = 500;
                    // The Loodsman response body is expected to be JSON with a string "title"; a
                    // body that is not JSON is shown as it is.
                    try
                    {
                        var logProblemObj = JsonDocument.Parse(lcx.Response).RootElement;
                        logProblemObj = logProblemObj.GetProperty("title");
                        message = logProblemObj.GetString() ?? lcx.Response;
                    }
                    catch (JsonException)
                    {
                        message = lcx.Response;
                    }

                    break;
                // в случае неверно переданных аргументов в вызове операции записываем ошибку 400
                case ArgumentException argException:
                    statusCode = 400;
                    message = argException.GetMessage();
                    break;
                //в случае неверных параметров в сервисе записываем ошибку 500
                case InvalidOperationException operationEx:
                    statusCode = 500;
                    message = operationEx.GetMessage();
                    break;
                //исключения в базе данных
                case TechConstantException techEx:
                    statusCode = 500;
                    message = techEx.GetMessage();
                    break;
                case TechDataRepositoryException dataEx:
                    statusCode = 500;
                    message = dataEx.GetMessage();
                    break;
            }

            // текст сообщения из заголовка ответа
            if (string.IsNullOrEmpty(message))
            {
                // Example: 404 with no message gives the detail "Not Found".
                message = ReasonPhrases.GetReasonPhrase(statusCode);
            }
            var response = JsonSerializer.Serialize(_ProblemDetailsFactory.CreateProblemDetails(context, statusCode, detail: message));

            context.Response.StatusCode = statusCode;
            context.Response.ContentType = "application/problem+json; charset=utf-8";

            await context.Response.WriteAsync(response);
        }
    }
}
