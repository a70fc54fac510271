using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Welletec.Common.Web.Swagger;
using Welletec.Vertical.Web.Administration;
using Welletec.Vertical.Web.Server.Configuration;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Linq;

namespace Welletec.Vertical.Web.Server
{
	/// <summary>
	/// Контроллер по управлению действиями
	/// </summary>
	[Route("/api/administration")]
	[ApiController]
    [Authorize]
	[SwaggerTag("Administration")]
	class AdministrationActionsController : ControllerBase
	{
		/// <summary>
		/// Конструктор.
		/// </summary>
		public AdministrationActionsController(IServerConfig serverConfig, ActionsManager actionsManager)
		{
			// Both dependencies come from dependency injection. The actions manager is used across
			// requests, so state queries can see actions started by earlier requests.
			_ActionsManager = actionsManager;
			_ServerConfig = serverConfig;
		}

        /// <summary>
        /// Контроллер к списку доступных действий без получения дополнительных данных
        /// </summary>
        [HttpPost("get-actions")]
		[Consumes("application/json")]
		[Produces("application/json")]
		[ProducesResponseType(200, Type = typeof(IReadOnlyCollection<ActionDto>))]
		[ProducesResponseType(403)]
		[AuthorizeAdmin]
		public async Task<ActionResult<IReadOnlyCollection<ActionDto>>> GetActionsTypes()
		{
			// Action types are listed without creating an execution context, so no token or server
			// address is needed here.
			List<ActionDto> list = _ActionsManager.GetActions().Select(item => item.ToDto()).ToList();
			return Ok(list);
		}

		/// <summary>
		/// Предварительная проверка для действия
		/// </summary>
		[HttpPost("pre-check-action")]
		[Consumes("application/json")]
		[Produces("application/json")]
		[ProducesResponseType(200, Type = typeof(List<string>))]
		[ProducesResponseType(401)]
		[ProducesResponseType(403)]
		[AuthorizeAdmin]
		public async Task<ActionResult<List<string>>> PreCheckAction(AdministrationActionsRequestDto request, CancellationToken cancellationToken)
		{
			// The bearer token is passed on to the execution context. Only the "Bearer " prefix is
			// stripped, and a header without it is passed as it is.
			string token = HttpContext.GetAuthorization().Replace("Bearer ", string.Empty);
			string vrmWebUrl = _ServerConfig.CommonServer.LocalAddress;
			string? dataName = _ServerConfig.Identifier;
				
			ActionExecutionContext context;
			try
			{
				// A NotFoundException while building the context is reported as 401, not 404.
				context = await ActionExecutionContext.Create(dataName, token, vrmWebUrl, cancellationToken);
			}
			catch (NotFoundException ex)
			{
				return Problem(ex.Message, statusCode: StatusCodes.Status401Unauthorized);
			}

			// The pre-check result is returned directly as the response.
			return await _ActionsManager.PreCheck(context, request.ActionId, cancellationToken);
		}

		/// <summary>
		/// Запуск действия
		/// </summary>
		/// <param name="data">Данные для запуска действия</param>
		[HttpPost("start-action")]
		[Consumes("application/json")]
		[Produces("application/json")]
		[ProducesResponseType(204)]
		[ProducesResponseType(401)]
		[ProducesResponseType(403)]
		[AuthorizeAdmin]
		public async Task<ActionResult> Start([FromBody] AdministrationActionsRequestDto data, CancellationToken cancellationToken)
		{
			string token = HttpContext.GetAuthorization().Replace("Bearer ", string.Empty);
			string vrmWebUrl = _ServerConfig.CommonServer.LocalAddress;
			string? dataName = _ServerConfig.Identifier;

			ActionExecutionContext context;
			try
			{
				context = await ActionExecutionContext.Create(dataName, token, vrmWebUrl, cancellationToken);
			}
			catch (NotFoundException ex)
			{
				return Problem(ex.Message, statusCode: StatusCodes.Status401Unauthorized);
			}

			// Start is called without awaiting, and 200 with no body is returned at once. Progress
			// is polled through get-action-state.
			_ActionsManager.Start(context, data.ActionId);
			return Ok();
		}

		/// <summary>
		/// Остановка выполнения запущенного действия
		/// </summary>
		/// <param name="data">Данные, содержащие идентификатор действия, которое необходимо остановить</param>
		/// <returns>Статус 200, если действие успешно получило команду об останове. Статус 404, если не найдено действия с указанным идентификатором. Статус 403, если у текущей учетной записи недостаточно прав для управления выполнением действия</returns>
		[HttpPost("stop-action")]
		[Consumes("application/json")]
		[Produces("application/json")]
		[ProducesResponseType(200)]
		[ProducesResponseType(403)]
		[ProducesResponseType(404)]
		[AuthorizeAdmin]
		public ActionResult Stop([FromBody] AdministrationActionsRequestDto data)
		{
			// Stop is called without awaiting, and 200 is returned at once.
			_ActionsManager.Stop(data.ActionId);
			return Ok();
		}

		/// <summary>
		/// Получение текущего состояния и сообщений действия
		/// </summary>
		/// <param name="data">Данные, содержащие идентификатор действия, состояние которого необходимо получить</param>
		[HttpPost("get-action-state")]
		[Produces("application/json")]
		[ProducesResponseType(200)]
		[ProducesResponseType(403)]
		[ProducesResponseType(404)]
		[AuthorizeAdmin]
		public ActionResult<ActionStateDto> GetState([FromBody] AdministrationActionsRequestDto? data = null)
		{
			// A null body or missing id is passed on as null. If the manager returns no state, the
			// response is 200 with an empty body, not 404.
			return Ok(_ActionsManager.GetState(data?.ActionId)?.ToDto());
		}

		// data
		private readonly ActionsManager _ActionsManager;
		private readonly IServerConfig _ServerConfig;
	}
}
