using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Welletec.Vertical.Web.Server;

/// <summary>
/// Фильтр для авторизации администратора
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public class AuthorizeAdminAttribute : Attribute, IAsyncAuthorizationFilter
{
	/// <summary>
	/// Реализация интерфейса IAsyncAuthorizationFilter
	/// </summary>
	/// <param name="context"></param>
	/// <returns></returns>
	/// <exception cref="AccessDeniedException"></exception>
	public Task OnAuthorizationAsync(AuthorizationFilterContext context)
	{
		// если доступ к WEB-серверу получен по JWT-токену, то должен быть администраторский доступ,
		// а так же имя роли должно содержать guid прав доступа
		if (!context.HttpContext.User.HasAdministratorsRole())
		{
			// This filter denies access by throwing an exception instead of setting
			// context.Result, so whatever handles that exception decides the response.
			throw new AccessDeniedException(Welletec.Vertical.Web.Resources.ForCompleteOperationUserMustBeAdmin);
		}

		return Task.CompletedTask;
	}
}
