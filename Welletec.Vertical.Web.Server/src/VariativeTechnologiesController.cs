/*
 * Serves the HTTP endpoints for variative technologies: building variants of a prototype from DSE
 * objects, changing, excluding and restoring composition objects on a variant, reporting changed
 * objects and per-variant states, creating versions, and copying change-group and change-variant
 * edits from a prototype to its variants. The actions share one pattern. Each loads the objects
 * and links named in the route and body through the repository and checks them against the model
 * and the template state. When a check fails it answers 404 or 422 with a ProblemDetails body;
 * otherwise it hands the work to the repository's TemplateManager or ObjectsConfigurations and
 * maps the results to DTOs with the private ConvertDto overloads. The type, link and attribute
 * name fields are filled in the constructor and then read by the actions that check types and
 * links.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Welletec.Common.Web.Swagger;
using Welletec.Vertical.Core;
using Welletec.Vertical.Core.DataTransferObjects;
using Welletec.Vertical.Loodsman;
using Welletec.Vertical.Web.DataTransferObjects;
using Welletec.Vertical.Web.Server.DataTransferObjects;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Welletec.Vertical.Web.Server
{
    /// <summary>
    /// Вариативные технологии.
    /// </summary>
    [Route("/api/variative-technologies")]
    [ApiController]
    [Authorize]
    [SwaggerTag("Variative technologies")]
    internal class VariativeTechnologiesController : ControllerBase
    {
        /// <summary>
        /// The one repository every action goes through for objects, links, the type model,
        /// template operations and change configurations; it is set once in the constructor, and
        /// the constant fields are filled from its model right after.
        /// </summary>
        private readonly ITechDataRepository _Repository;
        // типы объектов (Константы)

        [TechConstant]
        private readonly string _COMMON_TECHNOLOGY_TYPE = string.Empty;
        // типы связей (Константы)

        [TechConstant]
        private readonly string _COMMON_TECHNOLOGY_PRODUCT_LINK_TYPE = string.Empty;

        /// <summary>
        /// Name of the link type that ties a prototype to its variants: CreateVariant requires the
        /// prototype's type to allow it on itself, and ChangeObject and ExcludeObject reject a
        /// technology that has no link of this type in either direction.
        /// </summary>
        [TechConstant]
        private readonly string _PROTOTYPE_VARIATIVE_LINK_TYPE = string.Empty;
        // Типы атрибутов (Константы)

        [TechConstant]
        private readonly string _PROTOTYPE_ORIGINAL_LINK_ATTR = string.Empty;
  
        /// <summary>
        /// Инициализирует экземпляр контроллера вариативных технологий.
        /// </summary>
        /// <param name="repository">Хранилище информации.</param>
        public VariativeTechnologiesController(ITechDataRepository repository)
        {
            _Repository = repository;
            // The [TechConstant] fields are readonly, so in C# nothing outside construction
            // assigns them; they are read by the actions only after this call has been handed the
            // controller. ASP.NET Core builds a controller for each request, so this runs once per
            // request.
            _Repository.Model.Constants.FillConstantFieldsValues(this);
        }

        /// <summary>Создает варианты прототипа на основе составов ДСЕ.</summary>
        /// <param name="context">Контекст запроса с информацией о текущем состоянии объекта и расширенном применении репозитория.</param>
        /// <param name="id">Идентификатор прототипа вариативной технологии.</param>
        /// <param name="data">Список составов, каждый из которых представляется с помощью объекта DTO CreateTechnologyVariantRequestDto.</param>
        /// <param name="cancellationToken">Токен отмены.</param>
        /// <returns>Cписок созданных вариантов.</returns>
        [HttpPost("prototypes/{id:int}/variants/create")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ProblemDetails), 404)]
        [ProducesResponseType(typeof(ProblemDetails), 422)]
        public async Task<ActionResult<IReadOnlyList<CreateTechnologyVariantResponseDto>>> CreateVariant([FromHeader(Name = "tech-data-context")] TechDataContextDto context, [FromRoute] int id, [FromBody] List<CreateTechnologyVariantRequestDto> data, CancellationToken cancellationToken)
        {
            // получение необходимых объектов

            var prototype = await _Repository.Objects.GetById(id, cancellationToken);

            // A missing prototype ends the request before any model lookup; the route id is the
            // prototype's object id.
            if (prototype == null)
            {
                return Problem(Resources.NotFoundObjectById, null, StatusCodes.Status404NotFound);
            }

            // Resolved here but checked per DSE only later, after the DSEs are loaded: the
            // prototype's type must be allowed to link directly to each DSE's type with this link
            // type.
            var dseLinkType = _Repository.Model.LinksTypes.GetByName(_COMMON_TECHNOLOGY_PRODUCT_LINK_TYPE);

            if (dseLinkType == null)
            {
                return Problem(string.Format(Resources.LinkIsMissingOrNotConfiguredInModel, _COMMON_TECHNOLOGY_PRODUCT_LINK_TYPE), null, StatusCodes.Status422UnprocessableEntity);
            }

            var prototypeVariativeLinkType = _Repository.Model.LinksTypes.GetByName(_PROTOTYPE_VARIATIVE_LINK_TYPE);

            if (prototypeVariativeLinkType == null)
            {
                return Problem(string.Format(Resources.LinkIsMissingOrNotConfiguredInModel, _PROTOTYPE_VARIATIVE_LINK_TYPE), null, StatusCodes.Status422UnprocessableEntity);
            }

            // The model must permit a Direct link of the variative type from the prototype's type
            // to that same type; an empty match list gives 422 before any DSE is loaded.
            if (_Repository.Model.ObjectsTypesLinks.Find(prototype.Type.Id, prototype.Type.Id, prototypeVariativeLinkType.Id, TechObjectsTypesLinkDirection.Direct).Count == 0)
            {
                return Problem(string.Format(Resources.LinkIsMissingOrNotConfiguredInModel, _PROTOTYPE_VARIATIVE_LINK_TYPE), null, StatusCodes.Status422UnprocessableEntity);
            }

            // получение ДСЕ

            var dses = await _Repository.Objects.GetByIds(data.Select(item => item.DseId), cancellationToken);

            // Every requested DseId has to appear among the loaded objects, compared by id with
            // null entries ignored. For example, a body with DseId 5 and 7 where only object 5
            // comes back fails with 404 and nothing is created. A null result from GetByIds also
            // ends here.
            if (dses == null || data.Exists(item => !dses.Select(dse => dse?.Id).Contains(item.DseId)))
            {
                return Problem(Resources.NotFoundDseById, null, StatusCodes.Status404NotFound);
            }

            // получение дочерних объектов прототипа
            var childrenObjects = await prototype.Links.GetAllByDirection(TechObjectsTypesLinkDirection.Direct, cancellationToken);

            // выбор ON_EZY-ссылок
            var onEZYLinks = childrenObjects.Where(item => IsExternal(item.Object2)).ToList();

            // проверка прототипа на изменяемость «Оригинальная ссылка» в ссылках ON_EZY
            foreach (var onEzyLink in onEZYLinks)
            {
                // Each external child link of the prototype must carry the original-link attribute
                // and allow writing it; this runs over all such links before any variant is
                // created.
                var attribute = await onEzyLink.Attributes.GetByName(_PROTOTYPE_ORIGINAL_LINK_ATTR, cancellationToken);
                if (attribute == null || attribute.IsReadOnly)
                {
                    // This failure throws InvalidOperationException instead of returning a
                    // ProblemDetails result, so the action ends without producing the list of
                    // variants.
                    throw new InvalidOperationException(string.Format(Resources.CantChangeAttributeLinkType, _PROTOTYPE_ORIGINAL_LINK_ATTR));
                }
            } 

            // ограничения по типу связей для ДСЕ

            var dsesErrors = dses.Where(dse => _Repository.Model.ObjectsTypesLinks.Find(prototype.Type.Id, dse.Type.Id, dseLinkType.Id, TechObjectsTypesLinkDirection.Direct)?.Count == 0);

            // dsesErrors is a lazy query, so the model lookup runs again for Any and for the name
            // list in the message. A null result from Find makes the comparison false, so that DSE
            // is not reported.
            if (dsesErrors.Any())
            {
                // The 422 detail names every DSE whose type the prototype's type may not link to,
                // one name per line, separated by commas.
                return Problem($"{string.Format(Resources.LinkIsMissingOrNotConfiguredInModel, _COMMON_TECHNOLOGY_PRODUCT_LINK_TYPE)} {"для следующих ДСЕ:"}\n{string.Join(",\n", dsesErrors.Select(dse => dse?.Name))}", null, StatusCodes.Status422UnprocessableEntity);
            }

            // создание вариантов

            var results = new List<CreateTechnologyVariantResponseDto>();

            // Variants are created in the order GetByIds returned the DSEs; null entries are
            // skipped and get no result entry.
            foreach (var dse in dses)
            {
                if (dse != null)
                {
                    var result = new CreateTechnologyVariantResponseDto();

                    // The result is added before creation is tried, so a DSE whose creation fails
                    // still has its entry, carrying the error text and no Object.
                    results.Add(result);

                    ITechObject? newVariant = null;

                    try
                    {
                        // Each DSE gets its own attempt; a failure is caught and recorded and the
                        // loop moves on, so variants already made for earlier DSEs remain and the
                        // response can mix successes and errors.
                        newVariant = await _Repository.TemplateManager.CreateVariativeTechnology(prototype, dse, cancellationToken);
                    }
                    catch (Exception ex)
                    {
                        // The exception text is the default message, replaced below only for a
                        // Loodsman client error.
                        var message = ex.Message;

                        if (ex is LoodsmanClientException loodsmanClientException)
                        {
                            // A Loodsman client error carries a JSON problem body; its "title" is
                            // shown in place of the exception text. When title is JSON null the
                            // raw response is used, as it is for a body that is not JSON. A body
                            // with no title throws out of this catch.
                            try
                            {
                                var response = JsonDocument.Parse(loodsmanClientException.Response).RootElement;
                                response = response.GetProperty("title");
                                message = response.GetString() ?? loodsmanClientException.Response;
                            }
                            catch (JsonException)
                            {
                                message = loodsmanClientException.Response;
                            }
                        }

                        // The message goes into this DSE's entry, and continue skips the
                        // assignment of Object.
                        result.ErrorsMessages.Add(message);

                        continue;
                    }

                    // ToDto is applied only on success; a null from CreateVariativeTechnology
                    // leaves Object null without an error message.
                    result.Object = newVariant?.ToDto();
                }
            }

            // The status is 200 even when every creation failed, so callers have to read
            // ErrorsMessages on each entry.
            return Ok(results);
        }

        /// <summary>Меняет объект на вариативной технологии.</summary>
        /// <param name="context">Контекст запроса с информацией о текущем состоянии объекта и расширенном применении репозитория.</param>
        /// <param name="id">Идентификатор объекта, на варианте которого выполняется смена объекта состава.</param>
        /// <param name="data">Описывает заменяемый объект состава.</param>
        /// <param name="cancellationToken">Токен отмены.</param>
        /// <returns>Описывает список замененных объектов состава.</returns>
        [HttpPost("variants/{id:int}/change-object")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ProblemDetails), 404)]
        [ProducesResponseType(typeof(ProblemDetails), 422)]
        public async Task<ActionResult<IReadOnlyList<ChangeObjectInTechnologyVariantResponseDto>>> ChangeObject([FromHeader(Name = "tech-data-context")] TechDataContextDto context, [FromRoute] int id, [FromBody] IdentifiableEntityRequestDto data, CancellationToken cancellationToken)
        {
            // получение необходимых объектов
            var technology = await _Repository.Objects.GetById(id, cancellationToken);

            // The route id is the variant technology; the link to change comes from the body.
            if (technology == null)
            {
                return Problem(Resources.NotFoundTechnologyById, null, StatusCodes.Status404NotFound);
            }

            // IsInstanceOf is checked against the technology type name from the constants, so an
            // object of another type gets 422 before its links are read.
            if (!technology.IsInstanceOf(_COMMON_TECHNOLOGY_TYPE))
            {
                return Problem(Resources.ThisObjectIsNotTechnology, null, StatusCodes.Status422UnprocessableEntity);
            }

            // A link of the prototype-variative type at either end is required; a technology with
            // none is rejected with TechnologyIsNotSingle.
            if (!await technology.Links.Any(_PROTOTYPE_VARIATIVE_LINK_TYPE, TechObjectsTypesLinkDirection.Any, cancellationToken))
            {
                return Problem(Resources.TechnologyIsNotSingle, null, StatusCodes.Status422UnprocessableEntity);
            }

            // data.Id is a link id, looked up among object links, not among objects.
            var link = await _Repository.ObjectsLinks.GetById(data.Id, cancellationToken);

            if (link == null)
            {
                return Problem(Resources.NotFoundLinkById, null, StatusCodes.Status404NotFound);
            }

            var isTemplated = await _Repository.TemplateManager.GetObjectTemplatedState(technology, link, cancellationToken);

            // Only the ObjectInChanged state is refused here; every other state goes on to the
            // change.
            if (isTemplated == TechObjectTemplatedStates.ObjectInChanged)
            {
                return Problem(Resources.ObjectIsAlreadyChanged, null, StatusCodes.Status422UnprocessableEntity);
            }

            List<ITechObjectsLink> result;

            try
            {
                // ToList materialises the returned links inside the try, so errors thrown while
                // they are enumerated are also mapped by the handlers below.
                result = (await _Repository.TemplateManager.ChangeObjectInVariativeTechnology(link, technology, cancellationToken)).ToList();
            }
            catch (NotFoundException ex)
            {
                // Only NotFoundException and UnprocessableEntityException become 404 and 422 with
                // their messages; any other exception leaves the action unhandled.
                return Problem(ex.Message, null, StatusCodes.Status404NotFound);
            }
            catch (UnprocessableEntityException ex)
            {
                return Problem(ex.Message, null, StatusCodes.Status422UnprocessableEntity);
            }

            // The method group picks the ConvertDto overload for a link, so each entry holds the
            // link id and the id of its child object.
            return Ok(result.Select(ConvertDto).ToList());
        }


        /// <summary>Исключает объект на вариантной технологии.</summary>
        /// <param name="context">Контекст запроса с информацией о текущем состоянии объекта и расширенном применении репозитория.</param>
        /// <param name="id">Идентификатор объекта, на варианте которого выполняется смена объекта состава.</param>
        /// <param name="data">Описывает заменяемый объект состава.</param>
        /// <param name="cancellationToken">Токен отмены.</param>
        /// <returns>Описывает список замененных объектов состава.</returns>
        [HttpPost("variants/{id:int}/exclude-object")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ProblemDetails), 404)]
        [ProducesResponseType(typeof(ProblemDetails), 422)]
        public async Task<ActionResult<IReadOnlyList<ChangeObjectInTechnologyVariantResponseDto>>> ExcludeObject([FromHeader(Name = "tech-data-context")] TechDataContextDto context, [FromRoute] int id, [FromBody] IdentifiableEntityRequestDto data, CancellationToken cancellationToken)
        {
            // получение необходимых объектов
            var technology = await _Repository.Objects.GetById(id, cancellationToken);

            // Runs the same checks as ChangeObject, except that the template state of the link is
            // not consulted here, so the changed state does not stop an exclusion at this level.
            if (technology == null)
            {
                return Problem(Resources.NotFoundTechnologyById, null, StatusCodes.Status404NotFound);
            }

            if (!technology.IsInstanceOf(_COMMON_TECHNOLOGY_TYPE))
            {
                return Problem(Resources.ThisObjectIsNotTechnology, null, StatusCodes.Status422UnprocessableEntity);
            }

            if (!await technology.Links.Any(_PROTOTYPE_VARIATIVE_LINK_TYPE, TechObjectsTypesLinkDirection.Any, cancellationToken))
            {
                return Problem(Resources.TechnologyIsNotSingle, null, StatusCodes.Status422UnprocessableEntity);
            }

            // As in ChangeObject, the body's id is a link id.
            var link = await _Repository.ObjectsLinks.GetById(data.Id, cancellationToken);

            if (link == null)
            {
                return Problem(Resources.NotFoundLinkById, null, StatusCodes.Status404NotFound);
            }

            List<ITechObjectsLink> result;
            try
            {
                // The exclusion is delegated whole; the returned links are materialised in the try
                // so their errors are mapped too.
                result = (await _Repository.TemplateManager.ExcludeObjectInVariativeTechnology(link, technology, cancellationToken)).ToList();
            }
            catch (NotFoundException ex)
            {
                // The same two exception types map to 404 and 422; others propagate.
                return Problem(ex.Message, null, StatusCodes.Status404NotFound);
            }
            catch (UnprocessableEntityException ex)
            {
                return Problem(ex.Message, null, StatusCodes.Status422UnprocessableEntity);
            }

            // Reuses the change-object response shape: link id plus child object id.
            return Ok(result.Select(ConvertDto).ToList());
        }

        /// <summary>
        /// Восстанавливает объект на вариативной технологии.
        /// </summary>
        /// <param name="context">Контекст запроса с информацией о текущем состоянии объекта и расширенном применении репозитория.</param>
        /// <param name="id">Идентификатор объекта, на варианте которого выполняется восстановление.</param>
        /// <param name="data">Описывает восстанавливаемый объект состава.</param>
        /// <param name="cancellationToken">Токен отмены.</param>
        /// <returns>Описывает список параметров объектов состава, которые восстанавливаются.</returns>
        [HttpPost("variants/{id:int}/restore-object")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ProblemDetails), 404)]
        [ProducesResponseType(typeof(ProblemDetails), 422)]
        public async Task<ActionResult<IReadOnlyList<TechObjectsLinkDto>>> RestoreObject([FromHeader(Name = "tech-data-context")] TechDataContextDto context, [FromRoute] int id, [FromBody] RestoreObjectRequestDto data, CancellationToken cancellationToken)
        {
            // Unlike the change and exclude actions, there is no type check here; the only gate on
            // the technology is its templated type.
            var technology = await _Repository.Objects.GetById(id, cancellationToken);

            if (technology == null)
            {
                return Problem(Resources.NotFoundTechnologyById, null, StatusCodes.Status404NotFound);
            }

            var templatedType = await _Repository.TemplateManager.GetTechnologyTemplatedType(technology, cancellationToken);
            // Only a Simple templated type may restore objects; Variative and any other type get
            // 422.
            if (templatedType != TechTemplatedType.Simple)
            {
                return Problem(Resources.TechnologyIsNotSingle, null, StatusCodes.Status422UnprocessableEntity);
            }

            // data.LinkId names the composition link to restore in this technology.
            var link = await _Repository.ObjectsLinks.GetById(data.LinkId, cancellationToken);
            if (link == null)
            {
                return Problem(Resources.NotFoundLinkById, null, StatusCodes.Status404NotFound);
            }

            try
            {
                // The flag is inverted: IsRestoreSingleObject true passes false to the template
                // manager, and false passes true.
                var links = await _Repository.TemplateManager.RestoreObjectInVariativeTechnology(link, technology, !data.IsRestoreSingleObject, cancellationToken);
                // A null list from the template manager is passed to Ok as null rather than as an
                // empty list.
                return Ok(links?.Select(restoreLink => restoreLink.ToDto()));
            }
            catch (Exception ex)
            {
                // Every exception, whatever its type, becomes 422 with the exception message as
                // detail.
                return Problem(ex.Message, null, StatusCodes.Status422UnprocessableEntity);
            }
        }

        /// <summary>
        /// Получение изменений.
        /// </summary>
        /// <param name="context">Контекст запроса с информацией о текущем состоянии объекта и расширенном применении репозитория.</param>
        /// <param name="id">Идентификатор объекта, на варианте которого производится смена объекта состава.</param>
        /// <param name="data">Описывает заменяемый объект состава.</param>
        /// <param name="cancellationToken">Токен отмены.</param>
        /// <returns>Описывает список изменений.</returns>
        [HttpPost("prototypes/{id:int}/get-changed-objects")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ProblemDetails), 404)]
        public async Task<ActionResult<IReadOnlyList<TechObjectsTreeItemDto>>> GetChangedObjects([FromHeader(Name = "tech-data-context")] TechDataContextDto context, [FromRoute] int id, [FromBody] IdentifiableEntityRequestDto data, CancellationToken cancellationToken)
        {
            // Both lookups run before either is checked; the prototype is used only to confirm it
            // exists.
            var prototype = await _Repository.Objects.GetById(id, cancellationToken);
            var link = await _Repository.ObjectsLinks.GetById(data.Id, cancellationToken);

            // Either lookup failing gives 404 with an empty detail, so the response does not say
            // which id was missing.
            if (prototype == null || link == null)
            {
                return Problem(string.Empty, null, 404);
            }

            // An external child object is answered from the ids of changed external links instead
            // of from GetChangedObjects.
            if (IsExternal(link.Object2))
            {
                var onExIds = await _Repository.TemplateManager.GetChangedExternalObjectsLinksId(link, cancellationToken);
                // A null id list yields an empty list, whose element type here is TechObjectDto.
                if (onExIds == null)
                {
                    return Ok(new List<TechObjectDto>());
                }

                // The ids are only counted: each element of the result is this same tree item,
                // built from the link's child object and carrying the link and the changed state.
                var treeItem = new TechObjectsTreeItemDto { SourceObject = link.Object2.ToDto() };
                return Ok(onExIds.Select(item =>
                {
                    treeItem.Link = link.ToDto();
                    treeItem.SourceObject.TemplatedState = (int)TechObjectTemplatedStates.ObjectInChanged;
                    return treeItem;
                }));
            }

            // For an ordinary child object the template manager lists the changed objects
            // directly.
            var result = await _Repository.TemplateManager.GetChangedObjects(link.Object2, cancellationToken);

            return Ok(result.Select(item =>
            {
                // A null entry becomes an empty TechObjectDto so that the state can be set on
                // SourceObject; every item is marked ObjectInChanged whatever the list held.
                var changedItem = new TechObjectsTreeItemDto { SourceObject = item?.ToDto() ?? new TechObjectDto() };
                changedItem.SourceObject.TemplatedState = (int)TechObjectTemplatedStates.ObjectInChanged;
                return changedItem;
            }));
        }

        /// <summary>
        /// Получает состояния объекта состава в вариантных технологиях.
        /// </summary>
        /// <param name="context">Контекст запроса с информацией о текущем состоянии объекта и расширенном применении репозитория.</param>
        /// <param name="id">Идентификатор прототипа вариативной технологии.</param>
        /// <param name="data">Содержит общие данные о ссылке на объект состава прототипа и вариантах технологии.</param>
        /// <param name="cancellationToken">Токен отмены.</param>
        /// <returns>Описывается состояние объекта состава в вариантной технологии.</returns>
        [HttpPost("prototypes/{id:int}/get-object-states-by-variants")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ProblemDetails), 404)]
        public async Task<ActionResult<IReadOnlyList<GetObjectStatesByVariantsResponseDto>>> GetObjectStatesByVariants([FromHeader(Name = "tech-data-context")] TechDataContextDto context, [FromRoute] int id, [FromBody] GetObjectStatesByVariantsRequestDto data, CancellationToken cancellationToken)
        {
            var prototype = await _Repository.Objects.GetById(id, cancellationToken);
            var link = await _Repository.ObjectsLinks.GetById(data.LinkId, cancellationToken);

            // Same 404 with an empty detail as GetChangedObjects when the prototype or the link is
            // missing.
            if (prototype == null || link == null)
            {
                return Problem(String.Empty, null, 404);
            }

            // Each returned state carries a variant id, an object id, a link id and a templated
            // state, which are copied into the response.
            var result = await _Repository.TemplateManager.GetObjectTemplatedStatesByVariants(link, data.VariantsIds, cancellationToken);
            // The objects are loaded only to read their CheckoutId for the response.
            var objects = await _Repository.Objects.GetByIds(result.Select(item => item.ObjectId).ToList(), cancellationToken);
            // Keyed by object id so each state finds its object in one lookup.
            var objectsDict = objects.ToDictionary(item => item.Id);
            // An object absent from the loaded set gives CheckoutId 0, the default of int; for
            // example, a state whose ObjectId was not returned reports checkout 0, the same value
            // CheckLockAnotherCheckoutAndReadonly treats as not checked out.
            return Ok(result.Select(item => ConvertDto(item, objectsDict.GetValueOrDefault(item.ObjectId)?.CheckoutId ?? default)).ToList());
        }

        /// <summary>
        /// Создает версию объекта (прототипа или ДСЕ) в вариативной технологии.
        /// </summary>
        /// <param name="context">Контекст запроса с информацией о текущем состоянии объекта и расширенном применении репозитория.</param>
        /// <param name="id">Идентификатор версии объекта (прототипа или ДСЕ) в вариативной технологии.</param>
        /// <param name="data">Содержит идентификаторы ссылки, по которой формируется версия, и прародительского объекта для создания объекта. Заполнение необходимо только при создании объектов, отличных от прототипа.</param>
        /// <param name="cancellationToken">Токен отмены.</param>
        /// <response code="200">Создана версия.</response>
        /// <response code="404">
        /// Объект не найден.
        /// В случае если по переданному идентификатору не найден объект, полученный при прохождении по переданным идентификаторам ссылок с начала вариантной технологии.
        /// </response>
        /// <response code="422">
        /// Неправильное состояние объекта. В случае если:
        /// тип объекта не является технологией или не является наследником соответствующего типа объекта;
        /// тип переданного объекта не является прототипом или ДСЕ;
        /// при проверке прохождения последовательности ссылок по маске типов объектов ссылок (выполняется только при указании связей) получено false;
        /// не указаны настройки создания версии где при изменяемом прототипе (указан объект прототипа), но не указаны настройки создания версии, в результате чего версия создана не была;
        /// а также при возникновении других исключений.
        /// </response>
        /// <returns>Объект <see cref="CreateVersionInVariativesResponseDto"/> с параметрами созданной версии.</returns>
        [HttpPost("{id:int}/create-version")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ProblemDetails), 404)]
        [ProducesResponseType(typeof(ProblemDetails), 422)]
        public async Task<ActionResult<CreateVersionInVariativesResponseDto>> CreateVersion([FromHeader(Name = "tech-data-context")] TechDataContextDto context, [FromRoute] int id, [FromBody] CreateVersionInVariativesRequestDto data, CancellationToken cancellationToken)
        {
            // The route id is the technology; data.ObjectId names the object to version, which may
            // be the technology itself.
            var technology = await _Repository.Objects.GetById(id, cancellationToken);

            if (technology == null)
            {
                return Problem(Resources.NotFoundTechnologyById, null, StatusCodes.Status404NotFound);
            }
            // The object must be a technology and its templated type Variative or Simple; anything
            // else is 422.
            if (!technology.IsInstanceOf(_COMMON_TECHNOLOGY_TYPE))
            {
                return Problem(Resources.ThisObjectIsNotTechnology, null, StatusCodes.Status422UnprocessableEntity);
            }

            var templatedType = await _Repository.TemplateManager.GetTechnologyTemplatedType(technology, cancellationToken);

            if (templatedType != TechTemplatedType.Variative && templatedType != TechTemplatedType.Simple)
            {
                return Problem(Resources.TechnologyIsNotPrototypeOrSingle, null, StatusCodes.Status422UnprocessableEntity);
            }

            // A root creation type not defined in RootVariativeVersionCreationType is treated as
            // absent: an undefined number becomes null, and for a prototype request that leads to
            // NotFoundVersionCreationSettings.
            var rootVersionCreationType = data.RootVersionCreationType != null && Enum.IsDefined(typeof(RootVariativeVersionCreationType), data.RootVersionCreationType) ? (RootVariativeVersionCreationType?)data.RootVersionCreationType : null;
            // ObjectHelper is used below for the version segment index and for loading the object
            // by id together with the parent link.
            var helper = new ObjectHelper(_Repository);

            ITechObjectsLink? parentLink = null;

            // The per-object creation type is filtered the same way; null is allowed and passed on
            // as is.
            var versionCreationType = data.VersionCreationType != null && Enum.IsDefined(typeof(VariativeVersionCreationType), data.VersionCreationType) ? (VariativeVersionCreationType?)data.VersionCreationType : null;
            // Versioning the prototype itself: the request's object is the technology, and the
            // technology is Variative.
            if (technology.Id == data.ObjectId && templatedType == TechTemplatedType.Variative)
            {
                // This path needs root creation settings; without them no version is made and 422
                // is returned.
                if (rootVersionCreationType == null)
                {
                    return Problem(Resources.NotFoundVersionCreationSettings, null, StatusCodes.Status422UnprocessableEntity);
                }   
                try
                {
                    // The segment index is worked out from the technology and the caller's default
                    // before any link is loaded.
                    var versionSegmentIndexToIncrease = await helper.DetermineVersionSegmentIndexToIncrease(technology, data.DefaultVersionSegmentIndex, cancellationToken);

                    // The parent link is optional here and is passed on even when the lookup finds
                    // nothing.
                    if (data.ParentLinkId != null)
                    {
                        parentLink = await _Repository.ObjectsLinks.GetById(data.ParentLinkId.Value, cancellationToken);
                    }

                    // The technology serves as both the technology and the versioned object, and
                    // no link sequence is passed.
                    var result = await _Repository.TemplateManager.CreateVersion(technology, templatedType, technology, parentLink, null, versionSegmentIndexToIncrease, rootVersionCreationType, versionCreationType, cancellationToken);

                    //для объектов, не равных прототипу, сбрасываем нумераторы
                    if (templatedType == TechTemplatedType.Variative && result.Prototype.Id != technology.Id)
                    {
                        // templatedType is already Variative on this path, so the clearing depends
                        // only on whether the prototype id changed; it runs before the response is
                        // built.
                        await result.Prototype.Numerators.SetNumerators(Array.Empty<ITechNumerator>(), cancellationToken);
                    }

                    return Ok(ConvertDto(result));
                }
                catch (Exception ex)
                {
                    // Any exception from this path, including the numerator reset, is reported as
                    // 422 with its message.
                    return Problem(ex.Message, null, StatusCodes.Status422UnprocessableEntity);
                }
            }

            // For the non-prototype path links starts empty rather than null, so CreateVersion
            // always gets a list here.
            List<ITechObjectsLink> links = new List<ITechObjectsLink>();
            if (data.LinksIds != null && data.LinksIds.Count > 0)
            {
                var resultedLinks = await _Repository.ObjectsLinks.GetByIds(data.LinksIds, cancellationToken);
                links = resultedLinks.ToList();
                var foundIds = new HashSet<int>(links.Select(item => item.Id));
                // Every requested link id must be found: for ids 3 and 4 where only link 3 exists,
                // the set holds {3} and the request fails with 404.
                if (!data.LinksIds.All(item => foundIds.Contains(item)))
                {
                    return Problem(Resources.NotFoundLinkById, null, StatusCodes.Status404NotFound);
                }

                // With a dynamic rule active (RuleId above zero), every link must have a dynamic
                // counterpart that satisfies the rule; a shorter list or any failing link is 422.
                if (_Repository.Context.DynamicModeSettings.RuleId > 0)
                {
                    var dynamicLinks = await _Repository.ObjectsDynamicLinks.GetDynamicLinks(links, cancellationToken);
                    if (dynamicLinks.Count() != links.Count || dynamicLinks.Any(item => !item.DynamicModeStatus.SatisfiesDynamicRule))
                    {
                        return Problem(Resources.IncorrectSequenceOfLinks, null, StatusCodes.Status422UnprocessableEntity);
                    }

                    // The dynamic links replace the plain ones, so the hierarchy check and
                    // CreateVersion see the dynamic versions.
                    links = dynamicLinks.Select(item => (ITechObjectsLink)item).ToList();
                }

                // The links must form a valid hierarchy by the batch-operation check, else 422.
                if (!_Repository.BatchOperations.IsHierarchyValid(links, false))
                {
                    return Problem(Resources.IncorrectSequenceOfLinks, null, StatusCodes.Status422UnprocessableEntity);
                }

                // A parent link named in the body and among the loaded links is taken from that
                // list, which may hold dynamic links by now.
                if (data.ParentLinkId != null && foundIds.Contains(data.ParentLinkId.Value))
                {
                    parentLink = links.FirstOrDefault(item => item.Id == data.ParentLinkId.Value);
                }

                // A parent link found in the sequence must be its first element; links[0] is the
                // first in the order the lookups returned.
                if (parentLink != null && parentLink.Id != links[0].Id)
                {
                    return Problem(Resources.ThisLinkNotApplyToObject, null, StatusCodes.Status422UnprocessableEntity);
                }
            }

            // A parent link outside the sequence, or with no sequence at all, is loaded on its
            // own; a failed lookup leaves it null and the object is then read by plain id.
            if (parentLink == null && data.ParentLinkId != null)
            {
                parentLink = await _Repository.ObjectsLinks.GetById(data.ParentLinkId.Value, cancellationToken);
            }

            ITechObject? obj;

            // With a parent link the object is resolved through it; without one it is read
            // directly by id.
            if (parentLink != null)
            {
                obj = await helper.GetObjectWithLinkById(data.ObjectId, parentLink, cancellationToken);
            }
            else
            {
                obj = await _Repository.Objects.GetById(data.ObjectId, cancellationToken);
            }

            // A missing object, by either route, is 404.
            if (obj == null)
            {
                return Problem(Resources.NotFoundObjectById, null, StatusCodes.Status404NotFound);
            }

            try
            {
                var versionSegmentIndexToIncrease = await helper.DetermineVersionSegmentIndexToIncrease(technology, data.DefaultVersionSegmentIndex, cancellationToken);
                // Here the object, the parent link and the possibly empty link sequence are all
                // passed, along with both creation types.
                var result = await _Repository.TemplateManager.CreateVersion(technology, templatedType, obj, parentLink, links, versionSegmentIndexToIncrease, rootVersionCreationType, versionCreationType, cancellationToken);
                return Ok(ConvertDto(result));
            }
            catch (Exception ex)
            {
                // Any exception from version creation is 422 with its message.
                return Problem(ex.Message, null, StatusCodes.Status422UnprocessableEntity);
            }
        }

        /// <summary>
        /// Обновляет списки параметров конфигурации объектов вариативных технологий.
        /// </summary>
        /// <param name="context">Контекст запроса с информацией о текущем состоянии объекта и расширенном применении репозитория.</param>
        /// <param name="id">Идентификатор объекта вариативной технологии.</param>
        /// <param name="request">Информация о запросе обновления параметров конфигурации.</param>
        /// <param name="cancellationToken">Токен отмены.</param>
        /// <returns>Описывается состояние объекта модели в варианте изделия.</returns>
        [HttpPost("prototypes/{id:int}/update-groups-changing-variants")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ProblemDetails), 404)]
        public async Task<ActionResult<List<UpdateVariativesGroupsChangingResponseDto>>> UpdateGroupsChangingVariants([FromHeader(Name = "tech-data-context")] TechDataContextDto context, [FromRoute] int id, [FromBody] UpdateObjectConfigurationRequestDto request, CancellationToken cancellationToken)
        {
            // Collects per-variant errors only; successful updates add nothing to it.
            var result = new List<UpdateVariativesGroupsChangingResponseDto>();

            // Validation throws InvalidDataException instead of returning a ProblemDetails, and it
            // runs before any lookup.
            ValidateUpdateObjectConfigurationRequest(request);

            var prototypeTechnology = await _Repository.Objects.GetById(id, cancellationToken);
     
            // A missing object and an object whose type does not derive from the technology type
            // both give 404.
            if (prototypeTechnology == null || !IsObjectTypeTechnology(prototypeTechnology.Type.Id))
            {
                return Problem(Resources.NotFoundTechnologyById, null, StatusCodes.Status404NotFound);
            }

            // With no variant technologies there is nothing to update, and the empty list is
            // returned with 200.
            var variativeTechnologies = await _Repository.TemplateManager.GetVariativeTechnologies(prototypeTechnology, cancellationToken);

            if (!variativeTechnologies.Any())
            {
                return result;
            }

            // Filled only when a link id is given; it maps changed object ids to their state so
            // that errors can be tagged with the variant id.
            var objectStatesDict = new Dictionary<int, TechObjectStatesByVariantsDto>();

            List<ITechObject> variativeObjects;
            List<TechObjectVariantInfoDto> prototypeObjectChangeVariants;
            // With a link id, the targets are the objects in the changed state in the variants,
            // and the source configuration is that of the prototype link's child object.
            if (request.LinkId != null)
            {
                var prototypeLink = await _Repository.ObjectsLinks.GetById(request.LinkId.Value, cancellationToken);
                if (prototypeLink == null)
                {
                    return Problem(Resources.NotFoundLinkById, null, StatusCodes.Status404NotFound);
                }

                var changeVariants = await _Repository.ObjectsConfigurations.GetChangeVariants(prototypeLink.Object2, cancellationToken);
                prototypeObjectChangeVariants = changeVariants.ToList();
                var states = await _Repository.TemplateManager.GetObjectTemplatedStatesByVariants(prototypeLink, variativeTechnologies.Select(item => item.Id).ToList(), cancellationToken);
                // Only the changed objects are targets, each its own variant's; the objects the variants share are left out of the map.
                objectStatesDict = states.Where(item => item.TemplatedState == TechObjectTemplatedStates.ObjectInChanged).ToDictionary(item => item.ObjectId);
                var modelObjects = await _Repository.Objects.GetByIds(states.Where(item => item.TemplatedState == TechObjectTemplatedStates.ObjectInChanged)
                    .Select(item => item.ObjectId).ToList(), cancellationToken);
                variativeObjects = modelObjects.ToList();
            }
            else
            {
                // Without a link id, the prototype technology's own change variants are the source
                // and each variant technology is a target.
                var changeVariants = await _Repository.ObjectsConfigurations.GetChangeVariants(prototypeTechnology, cancellationToken);
                prototypeObjectChangeVariants = changeVariants.ToList();
                variativeObjects = variativeTechnologies.ToList();
            }

            // No changed objects means no target: 200 with an empty list.
            if (!variativeObjects.Any())
            {
                return result;
            }

            // The three values below are used only by the TurnOnLinkForVariant and
            // TurnOffLinkForVariant cases.
            ITechObjectsLink? originalChangeVariantLink = null;
            IReadOnlyCollection<ITechObjectsLink> linksFromVariativeTechnologies = new List<ITechObjectsLink>();

            Dictionary<int, ITechObjectsLinkAttribute> originalLinkIdsAttributes = new ();

            if (request.RequestType == UpdateObjectConfigurationRequestType.TurnOnLinkForVariant || request.RequestType == UpdateObjectConfigurationRequestType.TurnOffLinkForVariant)
            {
                // ChangeVariantLink is read with the null-forgiving operator; validation requires
                // it for TurnOnLinkForVariant.
                originalChangeVariantLink = await _Repository.ObjectsLinks.GetById(request.ChangeVariantLink!.Value, cancellationToken);
                if (originalChangeVariantLink == null)
                {
                    return Problem(Resources.NotFoundLinkById, null, StatusCodes.Status404NotFound);
                }
                // The states of this link across the variants supply link ids; those links are
                // loaded and later matched to each target by their parent object and link type.
                var states = await _Repository.TemplateManager.GetObjectTemplatedStatesByVariants(originalChangeVariantLink, variativeTechnologies.Select(item => item.Id).ToList(), cancellationToken);
                linksFromVariativeTechnologies = await _Repository.ObjectsLinks.GetByIds(states.Select(item => item.LinkId).ToList(), cancellationToken);

                //делаем для ON_EZY
                if (IsExternal(originalChangeVariantLink.Object2))
                {
                    // For an external child object the match also needs the original-link
                    // attribute; its type must exist in the model, else 422.
                    ITechAttributeType? originalLinkIdAttributeType = _Repository.Model.AttributesTypes.GetByName(_PROTOTYPE_ORIGINAL_LINK_ATTR);
                    if (originalLinkIdAttributeType == null)
                    {
                        return Problem(string.Format(Resources.AttributeType_NotFound, _PROTOTYPE_ORIGINAL_LINK_ATTR), null, StatusCodes.Status422UnprocessableEntity);
                    }

                    // Attribute values are fetched in one batch for all variant links and keyed by
                    // link id; each DisplayValue is later compared with the original link's id as
                    // text.
                    var attrs = await _Repository.BatchOperations.GetLinksAttributesValues(linksFromVariativeTechnologies.ToList(),
                        originalLinkIdAttributeType, cancellationToken);
                    originalLinkIdsAttributes = attrs.ToDictionary(item => item.Link.Id);
                }
            }
            
            // Prototype change variants with the requested group name, grouped by group id; more
            // than one group means the prototype holds several groups of that name.
            var sourceSameNameGroups = prototypeObjectChangeVariants.Where(item => item.GroupChangeName == request.GroupName).GroupBy(item => item.ChangeGroupId).ToList();
            
            // Targets are processed one by one and each write happens at once, so a Problem
            // returned for a later target leaves the changes to earlier ones in place.
            foreach (var targetObject in variativeObjects)
            {
                // A target checked out by another checkout or read-only is skipped; an error entry
                // is added only in link mode, where the target's variant id is known.
                var isNotLockedCheckouts = CheckLockAnotherCheckoutAndReadonly(targetObject);

                if (isNotLockedCheckouts.Any())
                {
                    if (objectStatesDict.TryGetValue(targetObject.Id, out var state))
                    {
                        result.Add(new UpdateVariativesGroupsChangingResponseDto() { VariantId = state.VariantId, Errors = isNotLockedCheckouts });
                    }
                    continue;
                }

                // The target's own change variants are grouped by group id and kept only when the
                // first item's group name matches the request; for example, two groups both named
                // as requested give a count of 2, and most cases then skip the target.
                var targetObjectChangeVariants = await _Repository.ObjectsConfigurations.GetChangeVariants(targetObject, cancellationToken);

                var targetVariantGroups = targetObjectChangeVariants.GroupBy(item => item.ChangeGroupId)
                .Where(group => group.First().GroupChangeName == request.GroupName).ToList();

                // Request types without a case here make no change to the target.
                switch (request.RequestType)
                {
                    //Создание группы
                    case UpdateObjectConfigurationRequestType.CreateGroup:
                        {
                            // Creating a group copies the name and type from the first prototype
                            // item with that group name.
                            var sourceVariant = prototypeObjectChangeVariants.FirstOrDefault(item => item.GroupChangeName == request.GroupName);
                            if (sourceVariant == null)
                            {
                                // No status code is given, so the default one of the problem
                                // details factory applies; returning here also stops the loop for
                                // the remaining targets.
                                return Problem(Resources.NotFoundChangeVariant);
                            }

                            // A target that already has a group of that name is left alone, so
                            // repeated requests do not add duplicates.
                            if (targetObjectChangeVariants.Any(item => item.GroupChangeName == sourceVariant.GroupChangeName))
                            {
                                continue;
                            }

                            await _Repository.ObjectsConfigurations.AddChangeGroup(targetObject.Id, sourceVariant.GroupChangeType, sourceVariant.GroupChangeName, cancellationToken);
                            continue;
                        }
                   

                    //Создание варианта
                    case UpdateObjectConfigurationRequestType.CreateVariant:
                        {
                            // Either side having several groups of the name makes the target
                            // ambiguous, so it is skipped.
                            if (targetVariantGroups.Count > 1 || sourceSameNameGroups.Count > 1)
                            {
                                continue;
                            }

                            //проверим, есть ли вариант такой, добавляемый
                            var sourceVariant =  sourceSameNameGroups.FirstOrDefault()?.FirstOrDefault(item => item.VariantName == request.VariantName);
                            // The prototype must have the named variant in its single group of
                            // that name; otherwise the request ends with a Problem.
                            if (sourceVariant == null)
                            {
                                return Problem(Resources.NotFoundChangeVariant);
                            }
                            var currGroup = targetVariantGroups.FirstOrDefault();
                            // An existing variant of that name in the target's group is not added
                            // twice.
                            if (currGroup != null && currGroup.Any(item => item.VariantName == sourceVariant.VariantName))
                            {
                                continue;
                            }

                            // With no group on the target, the group key is null and
                            // AddVariantAsync creates the group first.
                            await AddVariantAsync(targetObject.Id, currGroup?.Key, sourceVariant, cancellationToken);
                            continue;
                        }
                    
                    //Переименование группы
                    case UpdateObjectConfigurationRequestType.UpdateGroup:
                        {
                            // Renaming needs exactly one group of the name on the target; the
                            // group keeps the type of its first item.
                            if (targetVariantGroups.Count != 1)
                            {
                                continue;
                            }

                            var currGroup = targetVariantGroups[0];
                            await _Repository.ObjectsConfigurations.UpdateChangeGroup(currGroup.Key, currGroup.First().GroupChangeType, request.NewGroupName!, cancellationToken);
                            continue;
                        }

                    case UpdateObjectConfigurationRequestType.UpdateVariant:
                        {
                            // Renaming a variant also needs exactly one group; UpdateVariantAsync
                            // then looks the variant up by its old name.
                            if (targetVariantGroups.Count != 1)
                            {
                                continue;
                            }

                            //Обновляем имя варианта
                            await UpdateVariantAsync(targetVariantGroups[0].ToList(), request.VariantName!, request.NewVariantName!, false, cancellationToken);
                            continue;
                        }

                    //Удаление группы
                    case UpdateObjectConfigurationRequestType.DeleteGroup:
                        {
                            // A group is deleted by id only when the name matches exactly one
                            // group on the target.
                            if (targetVariantGroups.Count != 1)
                            {
                                continue;
                            }

                            var variantGroup = targetVariantGroups[0];

                            await _Repository.ObjectsConfigurations.DeleteChangeGroup(variantGroup.Key, cancellationToken);
                            continue;
                        }
                    
                    //Удаление варианта 
                    case UpdateObjectConfigurationRequestType.DeleteVariant:
                        {
                            // Deletion reuses UpdateVariantAsync with the delete flag set, so the
                            // empty new name is never used.
                            if (targetVariantGroups.Count != 1)
                            {
                                continue;
                            }

                            await UpdateVariantAsync(targetVariantGroups[0].ToList(), request.VariantName!, string.Empty, true, cancellationToken);
                            continue;
                        }
                    case UpdateObjectConfigurationRequestType.SetDefaultVariant:
                        {
                            // Marking the default variant needs one group; SetDefaultVariantAsync
                            // matches the variant by name.
                            if (targetVariantGroups.Count != 1)
                            {
                                continue;
                            }

                            await SetDefaultVariantAsync(targetVariantGroups[0].ToList(), request.VariantName!, cancellationToken);
                            continue;
                        }

                    //Дополнение варианта скорректируем существующую группу, проставим только у тех объектов, у которых есть сопоставление в группах изменений
                    case UpdateObjectConfigurationRequestType.TurnOnLinkForVariant:
                    {
                        // Unlike the other variant cases, a target with no group of the name is
                        // accepted here; AddLinkToTargetVariant then creates the group and the
                        // variant.
                        if (targetVariantGroups.Count > 1)
                        {
                            continue;
                        }

                        // The prototype's variant with the requested group and variant names
                        // supplies the type, names and IsBasic for anything created on the target.
                        var targetVariant = prototypeObjectChangeVariants.FirstOrDefault(item => item.GroupChangeName == request.GroupName && item.VariantName == request.VariantName);

                        if (targetVariant == null)
                        {
                            return Problem(Resources.NotFoundChangeGroup);
                        }

                        int? addingLinkId;

                        // For an ordinary child object, the first variant link whose parent is the
                        // target and whose link type equals the original link's is taken.
                        if (!IsExternal(originalChangeVariantLink!.Object2))
                        {
                            addingLinkId = linksFromVariativeTechnologies?.FirstOrDefault(item =>
                                item.Object1.Id == targetObject.Id &&
                                item.ObjectsTypesLink.LinkType.Id == originalChangeVariantLink.ObjectsTypesLink.LinkType
                                    .Id)?.Id;
                        }
                        else
                        {
                            // For an external child object the link must also carry the
                            // original-link attribute with a DisplayValue equal to the original
                            // link id as text; for example, original link 42 matches only a
                            // variant link whose attribute shows 42.
                            addingLinkId = linksFromVariativeTechnologies?.FirstOrDefault(item =>
                                item.Object1.Id == targetObject.Id &&
                                item.ObjectsTypesLink.LinkType.Id == originalChangeVariantLink.ObjectsTypesLink.LinkType
                                    .Id && originalLinkIdsAttributes.TryGetValue(item.Id, out var chosenAttribute) &&
                                chosenAttribute.DisplayValue == originalChangeVariantLink.Id.ToString()
                            )?.Id;
                        }

                        // A target with no matching link is skipped without an error entry.
                        if (!addingLinkId.HasValue)
                        {
                            continue;
                        }

                        // The rows of the target's group are passed, or null when it has no such
                        // group.
                        await AddLinkToTargetVariant(targetObject.Id, targetVariantGroups.FirstOrDefault()?.ToList(), targetVariant,
                            addingLinkId.Value, cancellationToken);
                        continue;
                    }

                    case UpdateObjectConfigurationRequestType.TurnOffLinkForVariant:
                    {
                        // Only a target with at most one group of the name is handled, and with
                        // none there is nothing to remove.
                        if (targetVariantGroups.Count <= 1)
                        {
                            var targetVariantGroup = targetVariantGroups.FirstOrDefault();
                            if (targetVariantGroup != null)
                            {
                                int? deletionLink;

                                // The link is picked by the same two rules as in
                                // TurnOnLinkForVariant.
                                if (!IsExternal(originalChangeVariantLink!.Object2))
                                {
                                    deletionLink = linksFromVariativeTechnologies?.FirstOrDefault(item =>
                                        item.Object1.Id == targetObject.Id &&
                                        item.ObjectsTypesLink.LinkType.Id == originalChangeVariantLink.ObjectsTypesLink
                                            .LinkType.Id)?.Id;
                                }
                                else
                                {
                                    deletionLink = linksFromVariativeTechnologies?.FirstOrDefault(item =>
                                        item.Object1.Id == targetObject.Id &&
                                        item.ObjectsTypesLink.LinkType.Id == originalChangeVariantLink.ObjectsTypesLink
                                            .LinkType.Id && originalLinkIdsAttributes.TryGetValue(item.Id, out var chosenAttribute) &&
                                        chosenAttribute.DisplayValue == originalChangeVariantLink.Id.ToString()
                                    )?.Id;
                                }

                                // A missing link leaves the target unchanged.
                                if (deletionLink.HasValue)
                                {
                                    await DeleteLinkFromTargetVariant(targetVariantGroup.ToList(), request.VariantName!,
                                        deletionLink.Value, cancellationToken);
                                }
                            }
                        }

                        continue;
                    }
            
                }
            }

            // The response lists only error entries; a 200 with an empty list means no target
            // reported a lock or read-only error.
            return Ok(result);
        }

        /// <summary>
        /// Rejects a configuration request that lacks the names its request type needs by throwing
        /// InvalidDataException; it returns nothing when the request passes.
        /// </summary>
        private static void ValidateUpdateObjectConfigurationRequest(UpdateObjectConfigurationRequestDto request)
        {
            // Every request type needs a group name, since all cases select groups by it.
            if (string.IsNullOrEmpty(request.GroupName))
            {
                throw new InvalidDataException(Resources.NotFilledGroupName);
            }
            // The when guards pick the first case that matches, so UpdateVariant reports a missing
            // variant name before a missing new name; types without a case, such as CreateGroup
            // and DeleteGroup, need only the group name.
            switch (request.RequestType)
            {
                case UpdateObjectConfigurationRequestType.UpdateGroup when string.IsNullOrEmpty(request.NewGroupName):
                    throw new InvalidDataException(Resources.NotFilledGroupName);
                case UpdateObjectConfigurationRequestType.UpdateVariant when string.IsNullOrEmpty(request.VariantName):
                    throw new InvalidDataException(Resources.NotFilledVariantName);
                case UpdateObjectConfigurationRequestType.UpdateVariant when string.IsNullOrEmpty(request.NewVariantName):
                    throw new InvalidDataException(Resources.NotFilledVariantName);
                // These three labels share one throw.
                case UpdateObjectConfigurationRequestType.DeleteVariant when string.IsNullOrEmpty(request.VariantName):
                case UpdateObjectConfigurationRequestType.SetDefaultVariant when string.IsNullOrEmpty(request.VariantName):
                case UpdateObjectConfigurationRequestType.CreateVariant when string.IsNullOrEmpty(request.VariantName):
                    throw new InvalidDataException(Resources.NotFilledVariantName);
                // TurnOnLinkForVariant needs both the variant name and the link whose membership
                // is switched on.
                case UpdateObjectConfigurationRequestType.TurnOnLinkForVariant:
                {
                    if (string.IsNullOrEmpty(request.VariantName))
                    {
                        throw new InvalidDataException(Resources.NotFilledVariantName);
                    }

                    if (request.ChangeVariantLink == null)
                    {
                        throw new InvalidDataException(Resources.NotFilledChangeVariantLinkId);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Maps a link to its own id and the id of its child end, Object2.
        /// </summary>
        private static ChangeObjectInTechnologyVariantResponseDto ConvertDto(ITechObjectsLink from)
        {
            return new ChangeObjectInTechnologyVariantResponseDto { LinkId = from.Id, ObjectId = from.Object2.Id };
        }


        /// <summary>
        /// The checkout id is passed in separately because the state DTO does not carry it.
        /// </summary>
        private static GetObjectStatesByVariantsResponseDto ConvertDto(TechObjectStatesByVariantsDto from, int checkoutId)
        {
            return new GetObjectStatesByVariantsResponseDto 
            { 
                VariantId = from.VariantId, 
                TemplatedState = from.TemplatedState,
                LinkId = from.LinkId,
                CheckoutId = checkoutId,
            };
        }

        /// <summary>
        /// Null Links map to null LinkIds and a null InitialObject stays null; the three object
        /// lists are mapped element by element.
        /// </summary>
        private static CreateVersionInVariativesResponseDto ConvertDto(VariativeVersionCreationResult from)
        {
            return new CreateVersionInVariativesResponseDto
            {
                Prototype = from.Prototype.ToDto(),
                CreatedVariants = from.CreatedVariants.Select(item => item.ToDto()).ToList(),
                SkippedObjects = from.SkippedObjects.Select(item => item.ToDto()).ToList(),
                FailedObjects = from.FailedObjects.Select(item => item.ToDto()).ToList(),
                InitialObject = from.InitialObject?.ToDto(),
                LinkIds = from.Links?.Select(item => item.Id).ToList(),
                TargetObject = from.TargetObject.ToDto()
            };
        }

        /// <summary>
        /// An object counts as external only when its type binds to a category or an object, the
        /// association is to an object, and it has a non-empty ExternalId; any other combination
        /// gives false.
        /// </summary>
        private static bool IsExternal(ITechObject techObject)
        {
            if (techObject.Type.Binding.Type == TechObjectTypeBindingType.Category || techObject.Type.Binding.Type == TechObjectTypeBindingType.Object)
            {
                if (techObject.Type.Binding.AssociationType == TechObjectTypeBindingAssociationType.Object)
                {
                    return !string.IsNullOrEmpty(techObject.ExternalId);
                }
            }
            return false;
        }

        /// <summary>
        /// Adds the source variant's name and IsBasic to the target; with no group id it first
        /// creates a group copying the source's group type and name, then adds the variant under
        /// the new group's id.
        /// </summary>
        private async Task AddVariantAsync(int targetObjectId, int? groupId, TechObjectVariantInfoDto sourceVariant, CancellationToken cancellationToken)
        {
            if (groupId == null)
            {
                var newGroupId = await _Repository.ObjectsConfigurations.AddChangeGroup(targetObjectId, sourceVariant.GroupChangeType, sourceVariant.GroupChangeName, cancellationToken);
                await _Repository.ObjectsConfigurations.AddChangeVariant(newGroupId, sourceVariant.VariantName, sourceVariant.IsBasic, cancellationToken);
                return;
            }

            await _Repository.ObjectsConfigurations.AddChangeVariant(groupId.Value, sourceVariant.VariantName, sourceVariant.IsBasic, cancellationToken);
        }

        //delete -  удалять ли вариант
        private async Task UpdateVariantAsync(IReadOnlyCollection<TechObjectVariantInfoDto> groupItems, string variantName, string newVariantName, bool delete, CancellationToken cancellationToken)
        {
            // Rows are grouped by VariantId, and a variant is matched by the name on its first
            // row; zero or several matches do nothing.
            var variantGroups = groupItems.GroupBy(item => item.VariantId).Where(group => group.First().VariantName == variantName).ToList();
            if (variantGroups.Count != 1)
            {
                return;
            }

            // The matched variant's id is used both for deletion and for renaming.
            var variantToDelete = variantGroups[0].First();

            if (delete)
            {
                 await _Repository.ObjectsConfigurations.DeleteChangeVariant(variantToDelete.VariantId, cancellationToken);
                 return;
            }

            // Renaming keeps the variant's IsBasic value.
            await _Repository.ObjectsConfigurations.UpdateChangeVariant(variantToDelete.VariantId, newVariantName, variantToDelete.IsBasic, cancellationToken);
        }

        private async Task SetDefaultVariantAsync(IReadOnlyCollection<TechObjectVariantInfoDto> groupItems, string variantName, CancellationToken cancellationToken)
        {
            // Matches the variant by name the same way as UpdateVariantAsync and does nothing
            // unless exactly one matches.
            var variantGroups = groupItems.GroupBy(item => item.VariantId).Where(item => item.First().VariantName == variantName).ToList();
            if (variantGroups.Count != 1)
            {
                return;
            }

            var variantId = variantGroups[0].Key;
            var currVariant = variantGroups[0].First();
            // Only this variant is written, with its name unchanged and IsBasic set to true.
            await _Repository.ObjectsConfigurations.UpdateChangeVariant(variantId, currVariant.VariantName, true, cancellationToken);
        }

        /// <summary>
        /// Adds the link as a member of the named variant on the target, creating the group and the
        /// variant when needed; targetObjectVariants holds the rows of the target's matching group,
        /// or null when it has none.
        /// </summary>
        private async Task AddLinkToTargetVariant(int targetObjectId, IReadOnlyCollection<TechObjectVariantInfoDto>? targetObjectVariants, TechObjectVariantInfoDto creationVariant, int addingLinkId, CancellationToken cancellationToken)
        {
            if (targetObjectVariants == null)
            {
                // With no group: create the group, then the variant in it, then add the link, each
                // step using the id returned by the one before.
                var newGroupId = await _Repository.ObjectsConfigurations.AddChangeGroup(targetObjectId, creationVariant.GroupChangeType, creationVariant.GroupChangeName, cancellationToken);
                var newVariantId = await _Repository.ObjectsConfigurations.AddChangeVariant(newGroupId, creationVariant.VariantName, creationVariant.IsBasic, cancellationToken);
                await _Repository.ObjectsConfigurations.AddMemberToChangeVariant(addingLinkId, newVariantId, cancellationToken);
                return;
            }

            var targetTechOtherVariants = targetObjectVariants.GroupBy(item => item.VariantId).Where(group => group.First().VariantName == creationVariant.VariantName).ToList();
            
            // Several variants of that name make the target ambiguous, and nothing is changed.
            if (targetTechOtherVariants.Count > 1)
            {
                return;
            }
            
            //в варианте нет выбранного имени
            if (targetTechOtherVariants.Count == 0)
            {
                // The variant is added to the group of the first row, since all rows here come
                // from one group.
                var newVariantId = await _Repository.ObjectsConfigurations.AddChangeVariant(targetObjectVariants.First().ChangeGroupId, creationVariant.VariantName, creationVariant.IsBasic, cancellationToken);
                await _Repository.ObjectsConfigurations.AddMemberToChangeVariant(addingLinkId, newVariantId, cancellationToken);
                return;
            }

            var currVariant = targetTechOtherVariants[0];
            // A link already in the variant is not added again.
            if (currVariant.Any(item => item.LinkId == addingLinkId))
            {
                return;
            }
            await _Repository.ObjectsConfigurations.AddMemberToChangeVariant(addingLinkId, currVariant.Key, cancellationToken);
        }

        /// <summary>
        /// Removes the link from the variant of the given name only when exactly one variant
        /// matches and the link is among its rows.
        /// </summary>
        private async Task DeleteLinkFromTargetVariant(IReadOnlyCollection<TechObjectVariantInfoDto> targetObjectVariants, string variantName, int deletionLinkId, CancellationToken cancellationToken)
        {
            var variantGroups = targetObjectVariants.GroupBy(item => item.VariantId).Where(group => group.First().VariantName == variantName).ToList();
            
            if (variantGroups.Count != 1)
            {
                return;
            }

            var variant = variantGroups[0];

            // When no row holds the link it is not a member, so nothing is deleted.
            if (variant.All(item => item.LinkId != deletionLinkId))
            {
                return;
            }

            await _Repository.ObjectsConfigurations.DeleteMemberFromChangeVariant(deletionLinkId, variant.Key, cancellationToken);
        }

        private bool IsObjectTypeTechnology(int typeId)
        {
            // An unknown type id is not a technology type.
            var objectType = _Repository.Model.ObjectsTypes.GetById(typeId);

            if (objectType == null)
            {
                return false;
            }

            var technologyObjectType = _Repository.Model.ObjectsTypes.GetByName(_COMMON_TECHNOLOGY_TYPE);

            // The type must derive from the technology type, and a model without that type gives
            // false.
            return technologyObjectType != null && objectType.IsDerivedFrom(technologyObjectType);
        }

        /// <summary>
        /// Lists why a target cannot be edited; an empty list means it may be changed.
        /// </summary>
        private List<string> CheckLockAnotherCheckoutAndReadonly(ITechObject targetObject)
        {
            var errors = new List<string>();
            // CheckoutId 0 counts as not checked out; a non-zero id different from the request
            // context's checkout means another checkout holds the object. For example, object
            // checkout 7 with context 5 gives the lock error, and object checkout 0 gives none.
            if (targetObject.CheckoutId != 0 && targetObject.CheckoutId != _Repository.Context.CheckoutId)
            {
                errors.Add(Resources.ObjectLockedByAnotherCheckout);
            }

            // Read-only is checked on its own, so an object can get both messages.
            if (targetObject.IsReadOnly)
            {
                errors.Add(Resources.ObjectIsReadOnly);
            }

            return errors;
        }
    }
}
