/*
 * Exposes HTTP endpoints that read and change entries of an object link. Each action walks the
 * same chain through the injected repository: it loads the link by id, then the entry or entries
 * within it, then the attribute, and answers 404 with a problem message at the first level that is
 * missing. Updates parse the JSON value according to the attribute's declared value type before
 * writing it. Deleting entries can also remove the parent link.
 */
using System.Linq;
using System.Net.Mime;
using Welletec.Common.Web.Swagger;
using Welletec.ComplexValues;
using Welletec.Vertical.Core;
using Welletec.Vertical.Web.Server.Controllers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Welletec.Vertical.Web.Server;

/// <summary>
/// Контроллер для работы с записями линков.
/// </summary>
[Route("/api")]
[ApiController]
[Authorize]
[SwaggerTag("Links entries")]
internal class LinksEntriesController : ControllerBase
{
    /// <summary>
    /// Root of every lookup; the actions reach links, entries and attributes only through this
    /// repository, never directly.
    /// </summary>
    private readonly ITechDataRepository _Repository;

    /// <summary>
    /// Инициализирует новый экземпляр класса <see cref="LinksEntriesController" />.
    /// </summary>
    /// <param name="repository">Репозиторий собекта.</param>
    public LinksEntriesController(ITechDataRepository repository)
    {
        _Repository = repository;
    }

    /// <summary>
    /// Получает значения всех атрибутов записи.
    /// </summary>
    /// <param name="context">Контекст.</param>
    /// <param name="linkId">Идентификатор линка.</param>
    /// <param name="linkEntryId">Идентификатор записи линка.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <response code="200">Запрос выполнен.</response>
    /// <response code="404">Не найден линк.</response>
    [HttpPost("links/{linkId:int}/entries/{linkEntryId:int}/attributes/get-all")]
    [Consumes(MediaTypeNames.Application.Json)]
    [Produces(MediaTypeNames.Application.Json)]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
    public async Task<ActionResult<IReadOnlyList<TechObjectsLinkEntryAttributeDto>>> GetLinkEntryAttributes(
        [FromHeader(Name = TechDataContextHelper.HeaderName)] TechDataContextDto? context,
        [FromRoute] int linkId,
        [FromRoute] int linkEntryId,
        CancellationToken cancellationToken)
    {
        // The link must be resolved first, because its entry collection is the only way to reach
        // the entry.
        var link = await _Repository.ObjectsLinks.GetById(linkId, cancellationToken);
        if (link is null)
        {
            return Problem(Resources.NotFoundLinkById, statusCode: StatusCodes.Status404NotFound);
        }

        // The entry is looked up within this link only, so an entry id that belongs to a different
        // link yields 404 here.
        var linkEntry = await link.Entries.GetById(linkEntryId, cancellationToken);
        if (linkEntry is null)
        {
            return Problem(Resources.NotFoundLinkEntryById, statusCode: StatusCodes.Status404NotFound);
        }

        var linkEntryAttributes = await linkEntry.Attributes.GetAll(cancellationToken);
        // Each domain attribute is projected to its DTO; the Select is deferred, so mapping runs
        // when the response body is serialized.
        return Ok(linkEntryAttributes.Select(item => item.ToDto()));
    }

    /// <summary>
    /// Обновляет значение атрибута линка по названию.
    /// </summary>
    /// <param name="context">Контекст.</param>
    /// <param name="linkId">Идентификатор линка.</param>
    /// <param name="linkEntryId">Идентификатор записи линка.</param>
    /// <param name="attributeDescription">Атрибут с новым значением.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Возвращает HTTP-ответ без содержимого, указывающий, что операция выполнена успешно.</returns>
    /// <response code="204">Атрибут объекта успешно установлен в базе данных.</response>
    /// <response code="404">Не найдены линк/запись линка/атрибут.</response>
    /// <response code="422">Валидация не пройдена. Подробнее в сообщении об ошибке.</response>
    [HttpPost("links/{linkId:int}/entries/{linkEntryId:int}/attributes/update-by-name")]
    [Consumes(MediaTypeNames.Application.Json)]
    [Produces(MediaTypeNames.Application.Json)]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status422UnprocessableEntity)]
    public async Task<ActionResult> UpdateLinkEntryAttributeByName(
        [FromHeader(Name = TechDataContextHelper.HeaderName)] TechDataContextDto? context,
        [FromRoute] int linkId,
        [FromRoute] int linkEntryId,
        [FromBody] UpdateLinkEntryAttributeRequestDto attributeDescription,
        CancellationToken cancellationToken)
    {
        var link = await _Repository.ObjectsLinks.GetById(linkId, cancellationToken);
        if (link is null)
        {
            return Problem(Resources.NotFoundLinkById, statusCode: StatusCodes.Status404NotFound);
        }

        var linkEntry = await link.Entries.GetById(linkEntryId, cancellationToken);
        if (linkEntry is null)
        {
            return Problem(Resources.NotFoundLinkEntryById, statusCode: StatusCodes.Status404NotFound);
        }

        // The attribute is found by the name in the request body rather than by id; an unknown
        // name gives 404 before any parsing.
        var linkAttribute = await linkEntry.Attributes.GetByName(attributeDescription.Name, cancellationToken);
        if (linkAttribute is null)
        {
            return Problem(Resources.NotFoundLinkEntryAttribute, statusCode: StatusCodes.Status404NotFound);
        }

        // The target value type comes from the attribute's type definition, so the same JSON can
        // be accepted for one attribute and rejected for another.
        var valueType = linkAttribute.ObjectsTypesLinkAttribute.AttributeType.ValueType;
        ComplexValue complexValue;
        try
        {
            // Any exception thrown while building the value from JSON is reported as 422 with a
            // generic format message; the original exception text is not returned.
            complexValue = ComplexValueFactory.CreateFromJson(valueType, attributeDescription.Value);
        }
        catch
        {
            return Problem(Welletec.Resources.DataFormatNotSupported, statusCode: StatusCodes.Status422UnprocessableEntity);
        }

        try
        {
            // A value that parses as empty clears the stored value instead of storing an empty
            // one.
            if (complexValue.IsEmpty)
            {
                await linkAttribute.ClearValue(cancellationToken);
                return NoContent();
            }

            await linkAttribute.SetValue(complexValue, cancellationToken);
            return NoContent();
        }
        catch (Exception ex)
        {
            // Failures from clearing or setting the value, for example domain validation, are
            // returned as 422 with the exception's own message as the detail.
            return Problem(ex.Message, statusCode: StatusCodes.Status422UnprocessableEntity);
        }
    }

    /// <summary>
    /// Удаляет записи линка по идентификаторам.
    /// </summary>
    /// <param name="context">Контекст.</param>
    /// <param name="linkId">Идентификатор линка.</param>
    /// <param name="data">Идентификаторы записей линка.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <response code="204">Запрос выполнен.</response>
    /// <response code="404">Не найдены линк/записи линка.</response>
    [HttpPost("links/{linkId:int}/entries/delete-by-ids")]
    [Consumes(MediaTypeNames.Application.Json)]
    [Produces(MediaTypeNames.Application.Json)]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
    public async Task<ActionResult> DeleteLinkEntriesByIds(
       [FromHeader(Name = TechDataContextHelper.HeaderName)] TechDataContextDto? context,
       [FromRoute] int linkId,
       [FromBody] IdentifiableEntitiesListRequestDto data,
       CancellationToken cancellationToken)
    {
        var link = await _Repository.ObjectsLinks.GetById(linkId, cancellationToken);
        if (link is null)
        {
            return Problem(Resources.NotFoundLinkById, statusCode: StatusCodes.Status404NotFound);
        }

        // Only entries of this link that match the requested ids are returned, so ids of entries
        // in other links count as missing.
        var entries = await link.Entries.GetByIds(data.Ids, cancellationToken);

        var existingIds = new HashSet<int>(entries.Select(item => item.Id));
        // All requested ids must exist, otherwise nothing is deleted. Example: ids [3, 5] with
        // only entry 3 found gives the set {3}, which is not a superset, so the response is 404.
        // An empty result is rejected as 404 as well.
        if (!entries.Any() || !existingIds.IsSupersetOf(data.Ids))
        {
            return Problem(Resources.NotFoundLinkEntryById, statusCode: StatusCodes.Status404NotFound);
        }

        // The ids passed for deletion come from the loaded entries, not from the request body.
        await link.Entries.DeleteByIds(entries.Select(item => item.Id).ToList(), cancellationToken);

        // The remaining entries are read after the deletion so the check below sees the link's
        // current state.
        var allEntries = await link.Entries.GetAll(cancellationToken);
        // This is true when no remaining entry has type TechLink, including when no entries remain
        // at all, since All on an empty sequence returns true.
        var allTechEntries = allEntries.All(item => item.Type != TechObjectsLinkEntryType.TechLink);
        if (allTechEntries)
        {
            // The link itself is deleted, so a later request for this link id gets 404.
            await _Repository.ObjectsLinks.DeleteById(link.Id, cancellationToken);
        }

        return NoContent();
    }
}
