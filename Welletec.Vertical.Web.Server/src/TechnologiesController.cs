/*
 * Exposes HTTP endpoints over technology objects held in an ITechDataRepository. The endpoints
 * list technologies, fetch one technology, build a templated part's variants, fill or unlink a
 * structure from a template, renumber linked children and collect a technology's operations. Type
 * and link-type names come from the [TechConstant] fields, which are filled once from the model's
 * constants in the constructor. Most endpoints map objects to DTOs through the private
 * GetTechnologies or ConvertDto helpers. Per-object display names and renumbering run as
 * thread-pool tasks, and a SemaphoreSlim sized by Globals.BatchSize limits how many run at once.
 */
namespace Welletec.Vertical.Web.Server;

using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using Welletec.Common.Web.Swagger;
using Welletec.Vertical.Core;
using Welletec.Vertical.Web.Server.DataTransferObjects;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

/// <summary>
/// Технологии
/// </summary>
[Route("/api")]
[ApiController]
[Authorize]
[SwaggerTag("Technologies")]
class TechnologiesController : ControllerBase
{
  private readonly ITechDataRepository _Repository;
  /// <summary>
  /// These readonly fields start as empty strings, and the constructor replaces them with type and
  /// link-type names from the model's constants; the lookups below match objects and links against
  /// them by name.
  /// </summary>
  [TechConstant]
  private readonly string _COMMON_TECHNOLOGY_TYPE = string.Empty;
  [TechConstant]
  private readonly string _COMMON_WORKSHOP_TYPE = string.Empty;
  [TechConstant]
  private readonly string _PROTOTYPE_VARIATIVE_LINK_TYPE = string.Empty;
  [TechConstant]
  private readonly string _TEMPLATE_LINK_TYPE = string.Empty;
  [TechConstant]
  private readonly string _TEMPLATE_OPER_LINK_TYPE = string.Empty;
  [TechConstant]
  private readonly string _COMMON_OPERATION_TYPE = string.Empty;
  [TechConstant]
  private readonly string _COMMON_GROUP_OPERATION_TYPE = string.Empty;
  [TechConstant]
  private readonly string _COMMON_TECHNOLOGY_OPER_LINK_TYPE = string.Empty;
  [TechConstant]
  private readonly string _COMMON_TECHNOLOGY_WORKSHOP_LINK_TYPE = string.Empty;

  /// <summary>
  /// Конструктор
  /// </summary>
  /// <param name="repository">Репозиторий данных</param>
  public TechnologiesController(ITechDataRepository repository)
  {
    _Repository = repository; 
    // This call is passed this controller so the model's constants can fill the [TechConstant]
    // fields; if it does not run, every type-name lookup below compares against empty strings.
    _Repository.Model.Constants.FillConstantFieldsValues(this);
  }

  /// <summary>
  /// Получить данные технологий
  /// </summary>
  /// <param name="data">Условия выборки</param>
  /// <returns>Данные технологий</returns>
  /// <response code="200">OK</response>
  [HttpPost("technologies/get-all")]
  [Consumes("application/json")]
  [Produces("application/json")]
  [ProducesResponseType(StatusCodes.Status200OK)]
  public async Task<ActionResult<IReadOnlyList<TechnologyDto>>> GetTechnologies(
    [FromBody] GetTechnologiesRequestDto data,
    CancellationToken cancellationToken)
  {
    // The base technology type is found by exact name; without it there is nothing to query, so an
    // empty list is returned with 200 rather than an error.
    ITechObjectType? type = _Repository.Model.ObjectsTypes.FirstOrDefault(item => item.Name == _COMMON_TECHNOLOGY_TYPE);

    if (type is null)
      return Ok(Enumerable.Empty<TechnologyDto>());

    // The type list holds the base type plus only the types whose BaseId is that type's Id, so
    // types two levels down are not included in the query.
    List<ITechObjectType> types = [type, .. _Repository.Model.ObjectsTypes.Where(item => item.BaseId == type.Id)];
    IReadOnlyList<ITechObject>? technologies = await _Repository.Objects.GetAllByTypes(
      types, data.FilterName, cancellationToken);

    List<ITechObject>? objects = technologies?.ToList();

    // A null result from the repository and an empty one both produce an empty 200 list, so the
    // DTO builder is never called with no objects.
    if (objects is null or { Count: 0 })
      return Ok(new List<TechnologyDto>());

    List<TechnologyDto> dtos = await GetTechnologies(objects, cancellationToken);

    return Ok(dtos);
  }

  /// <summary>
  /// Получить данные технологии
  /// </summary>
  /// <param name="data">Условия выборки</param>
  /// <returns>Данные технологии</returns>
  /// <response code="200">OK</response>
  /// <response code="400">Переданные данные невалидны</response>
  /// <response code="404">Сущность не найдена</response>
  [HttpPost("technologies/get-by-id")]
  [Consumes("application/json")]
  [Produces("application/json")]
  [ProducesResponseType(StatusCodes.Status200OK)]
  [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status400BadRequest)]
  [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
  public async Task<ActionResult<TechnologyDto>> GetTechnology(
    [FromBody] IdentifiableEntityRequestDto data,
    CancellationToken cancellationToken)
  {
    // Id 0 is answered with 404 without touching the repository.
    if (data.Id == 0)
      return Problem(string.Empty, null, StatusCodes.Status404NotFound);

    ITechObject? technology = await _Repository.Objects.GetById(data.Id, cancellationToken);

    if (technology is null)
      return Problem(string.Empty, null, StatusCodes.Status404NotFound);

    // An object that exists but is not an instance of the technology type gives 400, not 404.
    if (!technology.IsInstanceOf(_COMMON_TECHNOLOGY_TYPE))
      return Problem(Resources.ThisObjectIsNotTechnology, null, StatusCodes.Status400BadRequest);

    string? displayName;
    // The shared builder is used even for one object so TemplatedType and ConnectedTechnologies
    // are computed the same way as in the list endpoint; with a single input, dtos[0] is that
    // object's DTO.
    List<TechnologyDto> dtos = await GetTechnologies([technology], cancellationToken);
    TechnologyDto dto = dtos[0];

    // In dynamic mode (RuleId above zero), the object is looked up by type name and name to find
    // the version the current rule selects.
    if (_Repository.Context.DynamicModeSettings.RuleId > 0)
    {
      ITechObjectDynamicModeStatus dynamicStatus = await _Repository.ObjectsDynamicLinks.GetObjectDynamicStatus(technology.Type.Name, technology.Name, cancellationToken);

      if (dynamicStatus?.SatisfiesDynamicRule == true)
      {
        // When the rule is satisfied, the response describes the first listed version instead of
        // the requested object; if VersionIds is empty, FirstOrDefault yields 0 and the lookup can
        // return null.
        technology = await _Repository.Objects.GetById(dynamicStatus.VersionIds.FirstOrDefault(), cancellationToken);

        if (technology is not null)
        {
          dtos = await GetTechnologies([technology], cancellationToken);
          dto = dtos[0]; 
        }  
      }

      // The dynamic status is attached even when the rule is not satisfied, so the caller can see
      // why the requested object itself was returned.
      if (dynamicStatus is not null)
        dto.DynamicStatus = dynamicStatus.ToDto();
    }

    // This catches the case where the rule-selected version was not found; the DTO built earlier
    // is then discarded and 404 is returned.
    if (technology is null)
      return Problem(string.Empty, null, StatusCodes.Status404NotFound);

    if (dto.TemplatedType == TechTemplatedType.BaseTechnology)
    {
      IReadOnlyList<ITechObjectsLink> links = await technology.Links.Find(
      _PROTOTYPE_VARIATIVE_LINK_TYPE, TechObjectsTypesLinkDirection.Any, cancellationToken);

      // The check applies only with two or more prototype-variative links. It passes when every
      // link's Object1 is one of the versions of the first link's Object1. Example: links from
      // objects 10 and 11, where 11 is a version of 10, pass; links from 10 and an unrelated 20
      // give 400.
      if (links.Count() > 1)
      {
        ITechObject? by = links.FirstOrDefault()?.Object1;

        if (by is not null)
        {
          IReadOnlyList<ITechObject> allObjectsVersions = await by.GetAllVersions(cancellationToken);

          if (links.All(link => allObjectsVersions.Any(version => version.Id == link.Object1.Id)) is false)
            return Problem(Resources.SingleTechnologyLinksSeveralTemplatedTechnologies, null, StatusCodes.Status400BadRequest);
        }
      }
    }

    // When the template link type is configured, ConnectedTechnologies is rebuilt from this
    // object's outgoing template links. Only targets that are technologies are kept, so links to
    // other kinds of objects are dropped.
    if (string.IsNullOrEmpty(_TEMPLATE_LINK_TYPE) is false)
    {
      IReadOnlyList<ITechObjectsLink> linksToTemplates = await technology.Links.Find(
      _TEMPLATE_LINK_TYPE, TechObjectsTypesLinkDirection.Outgoing, cancellationToken);

      dto.ConnectedTechnologies = linksToTemplates.Any()
      ? [.. linksToTemplates.Where(item => item.Object2.IsInstanceOf(_COMMON_TECHNOLOGY_TYPE)).Select(item => item.Object2.Id)]
      : [];
    }
    // The checkout date is looked up only when CheckoutId is positive; a missing checkout leaves
    // CheckoutDate null.
    if (technology.CheckoutId > 0)
    {
      ITechCheckout? checkout = await _Repository.Checkouts.GetById(technology.CheckoutId, cancellationToken);
      dto.CheckoutDate = checkout?.CreationDate;
    }
    // The string form of the object replaces the stored DisplayName only when it is non-empty.
    displayName = await technology.ToStringAsync();
    if (string.IsNullOrEmpty(displayName) is false)
      dto.DisplayName = displayName;

    return dto;
  }

  /// <summary>
  /// Построить состав шаблонной составной части
  /// </summary>
  /// <param name="id">Идентификатор составной части</param>
  /// <returns>Данные технологий</returns>
  /// <response code="200">OK</response>
  /// <response code="400">Переданные данные невалидны</response>
  /// <response code="404">Сущность не найдена</response>
  [HttpPost("technologies/{id:int}/get-templated-parts")]
  [Consumes("application/json")]
  [Produces("application/json")]
  [ProducesResponseType(StatusCodes.Status200OK)]
  [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status400BadRequest)]
  [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
  public async Task<ActionResult<IReadOnlyList<TechnologyDto>>> GetTechnologyTemplatedParts(
    [FromRoute] int id,
    CancellationToken cancellationToken)
  {
    // This list is returned as an empty 200 response when the object is not templated or no
    // prototype is found.
    List<TechnologyDto> dtos = [];
    if (id == 0)
      return Problem(string.Empty, null, StatusCodes.Status404NotFound);

    ITechObject? technology = await _Repository.Objects.GetById(id, cancellationToken);

    if (technology is null)
      return Problem(string.Empty, null, StatusCodes.Status404NotFound);

    if (technology.IsInstanceOf(_COMMON_TECHNOLOGY_TYPE) is false)
      return Problem(Resources.ThisObjectIsNotTechnology, null, StatusCodes.Status400BadRequest);

    List<TechnologyDto> prototypeDtos = await GetTechnologies([technology], cancellationToken);
    // A technology whose templated type is None has no parts, so the result is an empty list
    // rather than an error.
    if (prototypeDtos[0].TemplatedType == TechTemplatedType.None)
      return dtos;

    ITechObject? root = technology;
    // For a base technology, the parts are built from its prototype; the requested object is only
    // the entry point.
    if (prototypeDtos[0].TemplatedType == TechTemplatedType.BaseTechnology)
    {
      root = await _Repository.TemplateManager.GetPrototypeTechnology(technology, cancellationToken);
      if(root is null)
        return dtos;
    }

    // ConvertDto is used here instead of GetTechnologies, so the root DTO gets no TemplatedType or
    // ConnectedTechnologies from the template manager; TemplatedType is set explicitly below.
    TechnologyDto dto = ConvertDto(root);

    if (_Repository.Context.DynamicModeSettings.RuleId > 0)
    {
      ITechObjectDynamicModeStatus dynamicStatus = await _Repository.ObjectsDynamicLinks.GetObjectDynamicStatus(root.Type.Name, root.Name, cancellationToken);
      dto.DynamicStatus = dynamicStatus.ToDto();
      // The version string lists every version the dynamic status knows, sorted and comma-joined;
      // for example, versions 3, 1 and 2 give "1,2,3".
      dto.Version = string.Join(',', dynamicStatus.Versions.Order());
    }

    dto.TemplatedType = TechTemplatedType.SingleVersion;
    var displayName = root.ToStringAsync();
    if (string.IsNullOrEmpty(displayName.Result) is false)
      dto.DisplayName = displayName.Result;

    // The root is always the first element, and variants follow in the order their links are
    // returned.
    dtos.Add(dto);

    // Variants are listed only when the root satisfies the dynamic rule; otherwise the response
    // holds just the root.
    if (dto.DynamicStatus.SatisfiesDynamicRule is false)
      return dtos;

    var linksToVariants = await GetSinglesTechnologiesLinks(root, cancellationToken);
    var tasks = new List<Task>();

    // Here the semaphore is awaited inside each task, so every task is created at once but at most
    // BatchSize bodies run together; the continuation releases the slot whether the body succeeded
    // or failed.
    var semaphore = new SemaphoreSlim(Globals.BatchSize, Globals.BatchSize);
    foreach (var single in linksToVariants)
    {
      // Each variant DTO is added to the list synchronously, so the order is fixed before the
      // concurrent tasks fill in display names and dynamic status.
      var singleDto = ConvertDto(single.Object2);
      singleDto.TemplatedType = TechTemplatedType.BaseTechnology;
      // LinkId records which prototype-variative link produced this variant.
      singleDto.LinkId = single.Id;
      tasks.Add(Task.Run(async () =>
      {
        await semaphore.WaitAsync();

        var singleDisplayName = await single.Object2.ToStringAsync();
        if (string.IsNullOrEmpty(singleDisplayName) is false)
          singleDto.DisplayName = singleDisplayName;
        AddDynamicStatus(single, singleDto);
      }, cancellationToken).ContinueWith(t => { semaphore.Release(); return t; }).Unwrap());

      dtos.Add(singleDto);
    }

    await Task.WhenAll(tasks);
    return dtos;
  }

  /// <summary>
  /// Заполнить состав технологии по шаблону
  /// </summary>
  /// <param name="id">Идентификатор целевой технологии</param>
  /// <param name="data">Параметры для выборки</param>
  /// <returns>Данные технологий</returns>
  /// <response code="200">OK</response>
  /// <response code="400">Переданные данные невалидны</response>
  /// <response code="404">Сущность не найдена</response>
  /// <response code="422">Ошибка выполнения операции</response>
  [HttpPost("technologies/{id:int}/fill-structure-by-template")]
  [Consumes("application/json")]
  [Produces("application/json")]
  [ProducesResponseType(StatusCodes.Status200OK)]
  [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status400BadRequest)]
  [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
  [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status422UnprocessableEntity)]
  public async Task<ActionResult<FillStructureByTemplateResponseDto>> FillStructureByTemplate(
    [FromRoute] int id,
    [FromBody] IdentifiableEntityRequestDto data,
    CancellationToken cancellationToken)
  {
    try
    {
      // A template equal to the target is rejected with 422 before any repository call.
      if (id == data.Id)
        return Problem(Resources.TemplateEqualsToTarget, null, StatusCodes.Status422UnprocessableEntity);

      // Both objects are loaded in one call and then picked out by Id, so the order of the
      // returned list does not matter.
      var objects = await _Repository.Objects.GetByIds([id, data.Id], cancellationToken);

      var targetRoot = objects.FirstOrDefault(obj => obj?.Id == id);
      if (targetRoot is null)
        return Problem(Resources.NotFoundObjectById, null, StatusCodes.Status404NotFound);

      var templateRoot = objects.FirstOrDefault(obj => obj?.Id == data.Id);
      if (templateRoot is null)
        return Problem(Resources.NotFoundObjectById, null, StatusCodes.Status404NotFound);

      FillScructureByTemplateHelper helper = new(_Repository);
      try
      {
        // Both roots are validated concurrently; any exception from either validation becomes a
        // 422 carrying its message, before any copying starts.
        await Task.WhenAll(helper.ValidateTemplateRoot(templateRoot, cancellationToken), helper.ValidateTargetRoot(targetRoot, cancellationToken));
      }
      catch (Exception ex)
      {
        return Problem(ex.Message, null, StatusCodes.Status422UnprocessableEntity);
      }

      var result = new FillStructureByTemplateResponseDto();

      // Null copy results are skipped. Descriptions from every result are merged into one list,
      // and a link DTO is added only for results that carry a link.
      foreach (var objectCopyResult in await helper.FillStructureByTemplate(targetRoot, templateRoot, cancellationToken))
      {
        if (objectCopyResult is null)
          continue;

        result.Descriptions.AddRange(objectCopyResult.Descriptions);

        if (objectCopyResult.Link is not null)
          result.Links.Add(objectCopyResult.Link.ToDto());
      }

      return Ok(result);
    }
    catch (Exception ex)
    {

      // Any other exception during loading or copying is reported as 422 with its message instead
      // of propagating.
      return Problem(ex.Message, null, StatusCodes.Status422UnprocessableEntity);
    }
  }

  /// <summary>
  /// Удаляет связь объекта с шаблоном
  /// </summary>
  /// <param name="data">Параметры для выборки</param>
  /// <returns>Данные технологий</returns>
  /// <response code="200">OK</response>
  /// <response code="400">Переданные данные невалидны</response>
  /// <response code="404">Сущность не найдена</response>
  /// <response code="422">Ошибка выполнения операции</response>
  [HttpPost("technologies/{id:int}/unlink-from-template")]
  [ProducesResponseType(StatusCodes.Status200OK)]
  [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status400BadRequest)]
  [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
  [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status422UnprocessableEntity)]
  public async Task<ActionResult<IReadOnlyList<DeleteObjectResponseDto>>> UnlinkFromTemplate(
    [FromRoute, Required] int id,
    [FromBody] UnlinkFromTemplateRequestDto data,
    CancellationToken cancellationToken)
  {
    var obj = await _Repository.Objects.GetById(id, cancellationToken);

    if (obj is null)
      return Problem(Resources.NotFoundObjectById, null, StatusCodes.Status404NotFound);

    // Both workshops and technologies can be unlinked; anything else gives 422.
    if (obj.IsInstanceOfAny([_COMMON_WORKSHOP_TYPE, _COMMON_TECHNOLOGY_TYPE]) is false)
      return Problem(Resources.ObjectIsNotTechnology, null, StatusCodes.Status422UnprocessableEntity);

    var objLinks = await obj.Links.Find(_TEMPLATE_LINK_TYPE, TechObjectsTypesLinkDirection.Outgoing, cancellationToken);

    // An object with no outgoing template link was not created from a template, so there is
    // nothing to unlink.
    if (objLinks.Any() is false)
      return Problem(Resources.ObjectNotCreatedByTechnology, null, StatusCodes.Status422UnprocessableEntity);


    List<int> linksIds = [];
    List<int> technologiesIds = [];
    List<ITechObjectsLink> technologyOperationsLinks = [];
    ITechObjectType? operationType = _Repository.Model.ObjectsTypes.GetByName(_COMMON_OPERATION_TYPE);
    // These are the object's own operations, reached through the technology-operation link type.
    var operations = await obj.Repository.ObjectsStaticLinks.Find(
      obj, _COMMON_TECHNOLOGY_OPER_LINK_TYPE, _COMMON_OPERATION_TYPE, TechObjectsTypesLinkDirection.Outgoing, cancellationToken);

    var operationObjects = operations.Select(item => item.Object2).ToList();

    var templateOperationLinks = await _Repository.ObjectsLinks.Find(operationObjects, _TEMPLATE_OPER_LINK_TYPE, TechObjectsTypesLinkDirection.Outgoing, cancellationToken);

    // Only template-operation links whose target is the operation type, or a type derived from it,
    // are kept; when the operation type is missing from the model, none are kept, and only the
    // object's template links are removed.
    templateOperationLinks = operationType is not null
    ? [.. templateOperationLinks.Where(item => item.Object2.Type.IsDerivedFrom(operationType) || item.Object2.Type.Id == operationType.Id)]
    : [];

    foreach (var operationsObjectsLink in templateOperationLinks)
    {
      linksIds.Add(operationsObjectsLink.Id);

      if (data.DeleteObjects)
      {
        // When objects are to be deleted, the technology-to-operation link whose target is this
        // template link's source operation is collected, so the operation is deleted through that
        // link.
        var technologyOperationLink = operations.FirstOrDefault(item => item.Object2.Id == operationsObjectsLink.Object1.Id);

        if (technologyOperationLink is not null)
        {
          technologyOperationsLinks.Add(technologyOperationLink);
        }
      }
    }
    // These are Ids of the object's own template links, which are removed last.
    technologiesIds.AddRange(objLinks.Select(link => link.Id));

    var result = new List<DeleteObjectResponseDto>();
    // The operation-level template links are deleted first, then the operations (if requested),
    // then the object's template links.
    if (linksIds.Any())
    {
      await _Repository.ObjectsLinks.DeleteByIds(linksIds, cancellationToken);
    }

    if (data.DeleteObjects && technologyOperationsLinks.Any())
    {
      // Deletion is recursive, and its per-object results are the only content of the response;
      // without DeleteObjects the response is an empty list.
      var deleteResult = await _Repository.Objects.Delete(technologyOperationsLinks, recursive: true, cancellationToken);
      result = [.. deleteResult.Select(item => new DeleteObjectResponseDto()
      {
        Object = item.Object,
        WasDelete = item.WasDelete,
        ErrorsMessages = item.ErrorsMessages
      })];
    }

    if (technologiesIds.Any())
    {
      await _Repository.ObjectsLinks.DeleteByIds(technologiesIds, cancellationToken);
    }

    return Ok(result);
  }

  /// <summary>
  /// Перенумерация дочерних объектов, связанных ссылками с родителем.
  /// По очереди для каждого объекта беретсся набор номераторов.
  /// </summary>
  /// <param name="context">Контекст данных</param>
  /// <param name="id">Идентификатор объекта</param>
  /// <param name="dataList">Данные для выборки</param>
  /// <returns>Данные о номераторах объектов и имеющихся связей по параметрам</returns>
  /// <response code="200">OK</response>
  /// <response code="204">Нет данных</response>
  /// <response code="422">Ошибка выполнения операции</response>
  [HttpPost("technologies/{id:int}/renumerate-children-by-types")]
  [Consumes("application/json")]
  [Produces("application/json")]
  [ProducesResponseType(StatusCodes.Status200OK)]
  [ProducesResponseType(StatusCodes.Status204NoContent)]
  [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
  [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status422UnprocessableEntity)]
  public async Task<ActionResult> RenumerateChildrenByTypes(
    [FromHeader(Name = "tech-data-context")] TechDataContextDto context,
    [FromRoute] int id,
    [FromBody] List<RenumerateChildObjectsRequestDto> dataList,
    CancellationToken cancellationToken)
  {
    ITechObject? technology = await _Repository.Objects.GetById(id, cancellationToken);
    if (technology is null)
      return Problem(Resources.NotFoundTechnologyById, null, StatusCodes.Status404NotFound);

    // A missing technology is reported before an empty request body, so an unknown id gives 404
    // even with no data.
    if (dataList is null || dataList.Count == 0)
      return NoContent();

    // The technology itself is added to its linked children, so it can also be a parent for a
    // numerator.
    IReadOnlyList<ITechObject> allChildrens = await _Repository.BatchOperations.GetAllLinkedChildren(technology.Id, true, cancellationToken);
    List<ITechObject> allObjects = [.. allChildrens, technology];

    var allErrors = new ConcurrentBag<string>();

    // Request items are handled one at a time, and each item's tasks are awaited before the next
    // item starts. Items with no numerator id, or an id unknown to the model, are skipped
    // silently.
    foreach (RenumerateChildObjectsRequestDto data in dataList)
    {
      if (data is null || data.NumeratorId is null)
        continue;

      var numerator = _Repository.Model.Numerators.GetById(data.NumeratorId.Value);

      if (numerator is null)
        continue;

      // Parents are objects whose type is the numerator's parent type or a type derived directly
      // from it.
      List<ITechObject> parentObjects = [.. allObjects.Where(item => item.Type.Id == numerator.Parent.Id || item.Type.BaseId == numerator.Parent.Id)];

      // Only the first parameter's first link type is used to find children, so a numerator with
      // no parameters or no link types is skipped.
      if (parentObjects.Any() is false || numerator.Parameters.Any() is false || numerator.Parameters[0].LinkTypes.Any() is false)
        continue;

      var links = await _Repository.ObjectsLinks.Find(parentObjects, numerator.Parameters[0].LinkTypes[0].Name, TechObjectsTypesLinkDirection.Outgoing, cancellationToken);

      // Links are grouped once by parent Id, so each task reads its own parent's links without
      // another query.
      var linksByParentId = links
      .GroupBy(link => link.Object1.Id)
      .ToDictionary(
          item => item.Key,
          item => item.ToList()
      );

      List<ITechNumerator> numerators = [numerator];
      var tasks = new List<Task>(parentObjects.Count);
      var semaphore = new SemaphoreSlim(Globals.BatchSize, Globals.BatchSize);

      foreach (var parentObject in parentObjects)
      {
        // The slot is taken before each task is created, so the loop itself waits whenever
        // BatchSize renumberings are in flight; the continuation releases it after the task
        // finishes.
        await semaphore.WaitAsync(cancellationToken);

        tasks.Add(Task.Run(async () =>
        {
          List<ITechObjectsLink> currentLinks = linksByParentId.TryGetValue(parentObject.Id, out var value) ? value : [];

          if (currentLinks.Count == 0)
          {
            return;
          }

          // Links are sorted using the request's filter before renumbering, so the filter decides
          // the order numbers are given out in.
          List<ITechObjectsLink> linksToRenumerate = _Repository.BatchOperations.SortLinks(currentLinks, data.Filter);

          try
          {
            await _Repository.BatchOperations.RenumerateLinks(linksToRenumerate, numerators, cancellationToken);
          }
          catch (Exception ex)
          {
            // A failed parent does not stop the others; messages are collected and returned
            // together as a 422 once every item has been processed.
            allErrors.Add(ex.Message);
          }
        }, cancellationToken).ContinueWith(_ => semaphore.Release()));
      }

      await Task.WhenAll(tasks);
    }
    if (allErrors.IsEmpty is false)
      return Problem(string.Join(Environment.NewLine, allErrors), null, StatusCodes.Status422UnprocessableEntity);

    return Ok();
  }

  /// <summary>
  /// Получить все операции технологии
  /// </summary>
  /// <returns>Идентификаторы и имена операций</returns>
  /// <response code="200">OK</response>
  /// <response code="404">Исходная технология не найдена</response>
  [HttpPost("technologies/{id:int}/get-all-operations")]
  [Consumes("application/json")]
  [Produces("application/json")]
  [ProducesResponseType(StatusCodes.Status200OK)]
  [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
  public async Task<ActionResult<IReadOnlyList<TechObjectDto>>> GetOperations(
    [FromHeader(Name = "tech-data-context")] TechDataContextDto context,
    [FromRoute] int id,
    CancellationToken cancellationToken)
  {
    ITechObject? technology = await _Repository.Objects.GetById(id, cancellationToken);

    if (technology is null)
    {
      return Problem(Resources.NotFoundTechnologyById, null, StatusCodes.Status404NotFound);
    }

    // The type priorities are a tie-breaker when collecting operations: group operations first
    // (0), then operations (1), then workshops (2).
    var typesPriority = GetObjectsTypesPriorityToCollectOperation();

    IReadOnlyList<ITechObject> collectResult = await CollectChildrenOperations(technology, typesPriority, cancellationToken);

    var semaphore = new SemaphoreSlim(Globals.BatchSize, Globals.BatchSize);
    var tasks = new List<Task>();

    var result = new List<TechObjectDto>(collectResult.Count);

    foreach (var operation in collectResult)
    {
      // DTOs are added in collection order before their display names are filled, so the response
      // keeps the operation order while names are fetched concurrently.
      var dto = operation.ToDto();
      result.Add(dto);

      await semaphore.WaitAsync(cancellationToken);
      tasks.Add(Task.Run(async () =>
      {
        var displayName = await operation.ToStringAsync();
        if (!string.IsNullOrEmpty(displayName))
          dto.DisplayName = displayName;
      }).ContinueWith(t => { semaphore.Release(); return t; }).Unwrap());
    }
    
    await Task.WhenAll(tasks);
    
    return Ok(result);
  }

  /// <summary>
  /// Walks outgoing technology-operation and technology-workshop links depth first and returns
  /// operations in a fixed order. Workshops and group operations are descended into recursively;
  /// operations are returned themselves; any other child is ignored.
  /// </summary>
  private async Task<IReadOnlyList<ITechObject>> CollectChildrenOperations(ITechObject parent, Dictionary<int, int> typesPriority, CancellationToken cancellationToken)
  {
    List<ITechObject> result = [];

    var links = (await parent.Links.GetAllByDirection(TechObjectsTypesLinkDirection.Outgoing, cancellationToken)).Where(item 
      => item.IsInstanceOfAny([_COMMON_TECHNOLOGY_OPER_LINK_TYPE, _COMMON_TECHNOLOGY_WORKSHOP_LINK_TYPE])).ToList();

    if (links.Any() is false)
      return result;

    // ToDictionary throws if two links share an Id. With distinct Ids, every link has an entry, so
    // the int.MaxValue fallback in the sort below only applies to non-positive orders.
    var orderDictionary = links.ToDictionary(item => item.Id, item => item.Order);

    // Links with a positive Order come first in ascending order, and zero or negative orders go
    // last. Ties are broken by type priority and then by link Id. Example: A (order 2, operation),
    // B (order 0, workshop) and C (order 0, group operation) sort as A, C, B.
    var sortedLinks = links.OrderBy(link => orderDictionary.TryGetValue(link.Id, out var order)
          ? (order > 0 ? order : int.MaxValue)
          : int.MaxValue)
      .ThenBy(link => typesPriority.TryGetValue(link.Object2.Type.Id, out var priority) ? priority : int.MaxValue)
      .ThenBy(link => link.Id);

    foreach (var child in sortedLinks.Select(link => link.Object2))
    {
      if (child.IsInstanceOf(_COMMON_WORKSHOP_TYPE) || child.IsInstanceOf(_COMMON_GROUP_OPERATION_TYPE))
      {
        result.AddRange(await CollectChildrenOperations(child, typesPriority, cancellationToken));
      }
      else if (child.IsInstanceOf(_COMMON_OPERATION_TYPE))
      {
        result.Add(child);
      }
    }

    return result.AsReadOnly();
  }

  /// <summary>
  /// Maps type Ids to collection priority: group operation 0, operation 1, workshop 2. Each base
  /// type found by name is added together with the types whose BaseId is that type. Dictionary.Add
  /// throws if the same type Id would be added twice.
  /// </summary>
  private Dictionary<int, int> GetObjectsTypesPriorityToCollectOperation()
  {
    Dictionary<int, int> typesToCollect = [];

    var types = _Repository.Model.ObjectsTypes;
    var objectType = types.GetByName(_COMMON_GROUP_OPERATION_TYPE);

    if (objectType is not null)
    {
      typesToCollect.Add(objectType.Id, 0);

      foreach (var dervicedObjectType in types.Where(item => item.BaseId == objectType.Id))
        typesToCollect.Add(dervicedObjectType.Id, 0);
    }

    objectType = types.GetByName(_COMMON_OPERATION_TYPE);

    if (objectType is not null)
    {
      typesToCollect.Add(objectType.Id, 1);

      foreach (var dervicedObjectType in types.Where(item => item.BaseId == objectType.Id))
        typesToCollect.Add(dervicedObjectType.Id, 1);
    }

    objectType = types.GetByName(_COMMON_WORKSHOP_TYPE);

    if (objectType is not null)
    {
      typesToCollect.Add(objectType.Id, 2);

      foreach (var dervicedObjectType in types.Where(item => item.BaseId == objectType.Id))
        typesToCollect.Add(dervicedObjectType.Id, 2);
    }

    return typesToCollect;
  }

  /// <summary>
  /// In dynamic mode, variants come from the rule-aware dynamic links; otherwise they are the
  /// technology's static outgoing prototype-variative links.
  /// </summary>
  private async Task<IReadOnlyList<ITechObjectsLink>> GetSinglesTechnologiesLinks(ITechObject technology, CancellationToken cancellationToken)
  {
    IReadOnlyList<ITechObjectsLink> linksToVariants;
    if (_Repository.Context.DynamicModeSettings.RuleId > 0)
    {
      linksToVariants = await _Repository.ObjectsDynamicLinks.GetDynamicLinks(technology, [_PROTOTYPE_VARIATIVE_LINK_TYPE], [], TechObjectsTypesLinkDirection.Outgoing, cancellationToken);
    }
    else
    {
      linksToVariants = await technology.Links.Find(_PROTOTYPE_VARIATIVE_LINK_TYPE, TechObjectsTypesLinkDirection.Outgoing, cancellationToken);
    }

    return linksToVariants;
  }

  /// <summary>
  /// Builds technology DTOs for a batch. Templated types and template links are fetched once for
  /// the whole list, and each object then gets its own task. Empty input returns at once, which
  /// keeps the batch calls from running with no objects.
  /// </summary>
  private async Task<List<TechnologyDto>> GetTechnologies(List<ITechObject> objects, CancellationToken cancellationToken)
  {
    ConcurrentBag<TechnologyDto> dtos = [];

    if (objects.Count == 0)
      return dtos.ToList();

    var templatedTypes = await _Repository.TemplateManager.GetTechnologiesTemplatedTypes(objects, cancellationToken);
    var linkToTemplates = await _Repository.ObjectsLinks.Find(objects, _TEMPLATE_LINK_TYPE, TechObjectsTypesLinkDirection.Outgoing, cancellationToken);
    var tasks = new List<Task>();
    var semaphore = new SemaphoreSlim(Globals.BatchSize, Globals.BatchSize);
    foreach (var technology in objects)
    {
      // The semaphore is awaited before each task starts, which limits both in-flight tasks and
      // the loop to BatchSize at a time.
      await semaphore.WaitAsync();

      tasks.Add(Task.Run(async () =>
      {
        TechnologyDto dto = new()
        {
          Id = technology.Id,
          DisplayName = technology.DisplayName,
          Name = technology.Name,
          TypeId = technology.Type.Id,
          StateId = technology.State?.Id ?? 0,
          AccessLevel = (int)technology.AccessLevel,
          CheckoutId = technology.CheckoutId,
          IsReadOnly = technology.IsReadOnly,
          Version = technology.Version,
          TemplatedType = templatedTypes[objects.IndexOf(technology)],
          ConnectedTechnologies = [.. linkToTemplates
          .Where(item => item.Object1.Id == technology.Id && item.Object2.IsInstanceOf(
            _COMMON_TECHNOLOGY_TYPE))
          .Select(item => item.Object2.Id)]
        };

        // The DTO is added before its display name is resolved; both writes happen within this
        // task, which WhenAll awaits before the list is returned.
        dtos.Add(dto);

        var displayName = await technology.ToStringAsync();

        if (string.IsNullOrEmpty(displayName) is false)
          dto.DisplayName = displayName;
      }, cancellationToken).ContinueWith(t => { semaphore.Release(); return t; }).Unwrap());
    }

    await Task.WhenAll(tasks);
    return dtos.ToList();
  }

  /// <summary>
  /// A plain mapping of the shared fields; it leaves TemplatedType, ConnectedTechnologies and
  /// DynamicStatus unset for the caller to fill.
  /// </summary>
  private TechnologyDto ConvertDto(ITechObject from) =>
   new()
   {
     Id = from.Id,
     DisplayName = from.DisplayName,
     Name = from.Name,
     TypeId = from.Type.Id,
     StateId = from.State?.Id ?? 0,
     AccessLevel = (int)from.AccessLevel,
     CheckoutId = from.CheckoutId,
     Version = from.Version,
     IsReadOnly = from.IsReadOnly
   };

  void AddDynamicStatus(ITechObjectsLink link, TechnologyDto dto)
  {
    // Status is copied only in dynamic mode and only when the link is a dynamic link; otherwise
    // the DTO's DynamicStatus is left unchanged.
    if (_Repository.Context.DynamicModeSettings.RuleId > 0 && link is ITechObjectsDynamicLink dynamicLink)
      dto.DynamicStatus = dynamicLink.DynamicModeStatus.ToDto();
  }
}
