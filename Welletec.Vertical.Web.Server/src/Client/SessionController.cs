/*
 * Exposes one stored boolean, whether the current objects configuration is in use, to authorized
 * clients through two JSON POST endpoints under /api/client/session. The getter reads the flag
 * from the injected repository's ObjectsConfigurations store and wraps it in a new
 * ObjectsConfigurationDto. The setter passes the posted DTO's flag to the same store.
 */
using System.Threading;
using System.Threading.Tasks;

using Welletec.Common.Web.Swagger;

using Welletec.Vertical.Core;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Welletec.Vertical.Web.Server.Client
{
    /// <summary>
    /// Session controller
    /// </summary>
    [Route("/api/client/session")]
    [ApiController]
    [Authorize]
    [SwaggerTag("Client session")]
    public class SessionController : ControllerBase
    {
        /// <summary>
        /// Injected repository that holds the flag; the controller keeps no state of its own
        /// between requests.
        /// </summary>
        private readonly ITechDataRepository _Repository;

        /// <inheritdoc cref="SessionController"/>
        public SessionController(ITechDataRepository repository)
        {
            _Repository = repository;
        }

        /// <summary>
        /// Get use groups changing variants
        /// </summary>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <response code="200">Groups changing variants</response>
        /// <returns>Groups changing variants</returns>
        [HttpPost("get-use-groups-changing-variants")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        public async Task<ActionResult<ObjectsConfigurationDto>> GetUseGroupsChangingVariants(CancellationToken cancellationToken)
        {
            // The request's cancellation token is passed on, so an aborted call can stop the
            // lookup.
            var useCurrentConfig = await _Repository.ObjectsConfigurations.GetUseCurrentConfiguration(cancellationToken);
            return Ok(new ObjectsConfigurationDto { IsUseCurrentConfig = useCurrentConfig });
        }

        /// <summary>
        /// Set use groups changing variants
        /// </summary>
        /// <param name="configuration">Groups changing variants</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>Groups changing variants</returns>
        [HttpPost("set-use-groups-changing-variants")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        public async Task<ActionResult> SetUseGroupsChangingVariants([FromBody] ObjectsConfigurationDto configuration, CancellationToken cancellationToken)
        {
            // With [ApiController], a body that fails model binding gets an automatic 400 before
            // this line runs.
            await _Repository.ObjectsConfigurations.SetUseCurrentConfiguration(configuration.IsUseCurrentConfig, cancellationToken);
            // Replies with an empty 200 and does not echo the stored value.
            return Ok();
        }
    }
}
