using Welletec.Vertical.Web.Server.Configuration;

using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;

using System;
using System.Linq;
using System.Threading.Tasks;

namespace Welletec.Vertical.Web.Server
{
    /// <summary>
    /// Класс, описывающий события JWT токена. 
    /// </summary>
    internal class JwtTokenEvents : JwtBearerEvents
    {
        /// <summary>
        /// Срабатывает после успешной проверки достоверности, срока действия и корректности формата токена. 
        /// Используется для проверки наличия набора продуктов клиента. 
        /// </summary>
        public override async Task TokenValidated(TokenValidatedContext context)
        {
            // The pkid claim carries the products kit id and must be a Guid, otherwise the token
            // is rejected.
            string? pkidClaimValue = context.Principal?.Claims.FirstOrDefault(item => item.Type == "pkid")?.Value;
            if (string.IsNullOrEmpty(pkidClaimValue))
            {
                context.Fail(new ProductsKitValidationException(Resources.ProductsKitIdNotSpecified));
                return;
            }

            if (!Guid.TryParse(pkidClaimValue, out Guid pkid))
            {
                context.Fail(new ProductsKitValidationException(Resources.ProductsKitIdHasInvalidFormat));
                return;
            }

            ProductsKitsManager productsKitsManager = context.HttpContext.RequestServices.GetRequiredService<ProductsKitsManager>();

            string? pktsClaimValue = context.Principal?.Claims.FirstOrDefault(item => item.Type == "pkts")?.Value;
            // When the pkts claim holds Unix milliseconds, the kit data is refreshed up to that
            // time before the lookup.
            if (!string.IsNullOrEmpty(pktsClaimValue) && long.TryParse(pktsClaimValue, out long pkts))
            {
                // если токен содержит информацию о версии набора продуктов, обновляем модель данных для получения актуальной версии из базы
                await productsKitsManager.UpdateAsync(DateTimeOffset.FromUnixTimeMilliseconds(pkts));
            }

            // ищем в модели данных набор продуктов с комбинацией номера и версии, указанных в токене
            ProductsKit? productsKit = productsKitsManager.GetProductsKit(pkid);
            if (productsKit == null)
            {
                context.Fail(new ProductsKitValidationException(Resources.ProductsKitNotFound));
                return;
            }

            // добавляем информацию о найденном наборе продуктов в общий контекст
            context.HttpContext.Items.Add("productsKit", productsKit);

            // проверяем, что найденный набор продуктов содержит информацию о сервере
            var verticalProduct = productsKit.GetProduct(Globals.VerticalId);
            // The kit must describe the Vertical product and its web server, otherwise the token
            // is rejected.
            if (verticalProduct is not { WebServer: not null })
            {
                context.Fail(new ProductsKitValidationException(Resources.ProductsKitDoesNotContainServerDescription));
                return;
            }

            // получаем конфигурацию сервера
            IServerConfig serverConfig = context.HttpContext.RequestServices.GetRequiredService<IServerConfig>();

            // сравниваем идентификатор сервера из настроек приложения и из найденного в модели набора продуктов
            if (serverConfig.Identifier != verticalProduct.WebServer.Identifier)
            {
                context.Fail(new ProductsKitValidationException(Resources.ServerIdentifierDoesNotMatchTheIdentifierFromCurrentProductsKit));
                return;
            }

            await base.TokenValidated(context);
        }

        /// <summary>
        /// Срабатывает при невыполнении предварительного условия для доступа к методам, требующим подтверждения аутентификации.
        /// </summary>
        public override Task Challenge(JwtBearerChallengeContext context)
        {
            // HandleResponse stops the default challenge, so only the problem details written
            // below are sent.
            context.HandleResponse();

            var httpContext = context.HttpContext;
            var routeData = httpContext.GetRouteData();
            var actionContext = new ActionContext(httpContext, routeData, new ActionDescriptor());
            ProblemDetailsFactory problemDetailsFactory = httpContext.RequestServices.GetRequiredService<ProblemDetailsFactory>();

            int status;
            ProblemDetails problemDetails;
            // Kit failures get 403 with their message; every other failure gets 401.
            if (context.AuthenticateFailure is ProductsKitValidationException)
            {
                // не выполнено полученное из токена условие для наборов продуктов
                status = StatusCodes.Status403Forbidden;
                problemDetails = problemDetailsFactory.CreateProblemDetails(httpContext, status, "invalid_products_kit", detail: context.AuthenticateFailure.Message);

            }
            else
            {
                // нет подтверждения аутентификации (авторизации)
                status = StatusCodes.Status401Unauthorized;
                problemDetails = problemDetailsFactory.CreateProblemDetails(httpContext, status, Resources.AuthorizationRequred);
            }

            var objectResult = new ObjectResult(problemDetails)
            {
                StatusCode = status,
            };

            return objectResult.ExecuteResultAsync(actionContext);
        }
    }
}
