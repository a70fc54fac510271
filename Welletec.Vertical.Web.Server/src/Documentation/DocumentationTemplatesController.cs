/*
 * Exposes report template objects of the tech data repository as POST endpoints, working with the
 * templates' metadata, stored document, attribute list and deletion. Read endpoints pass straight
 * through to the documentation manager's templates repository and map each result to a DTO. Write
 * endpoints follow a fixed order: load the object, check it is an instance of the template type,
 * refuse if it already sits in a checkout, then create a checkout, connect it, make the change,
 * and apply it, rejecting the checkout on failure. Failures of type LoodsmanClientException are
 * rethrown to the caller, while other exceptions become 500 ProblemDetails responses.
 */
using Welletec.Common.Web;
using Welletec.Common.Web.Swagger;
using Welletec.ComplexValues;
using Welletec.Vertical.Core;
using Welletec.Vertical.Core.Loodsman;
using Welletec.Vertical.Loodsman;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using LoodsmanClientResources = Welletec.Vertical.Core.Loodsman.Resources;

namespace Welletec.Vertical.Web.Server.Documentation;

[SwaggerTag("Documentation templates")]
[Route("/api/documentation/templates")]
[ApiController]
[Authorize]
internal class DocumentationTemplatesController : ControllerBase
{
   /// <summary>
   /// Репозиторий данных.
   /// </summary>
   private readonly ITechDataRepository _Repository;

   /// <summary>
   /// Название типа объекта "Шаблон ТД".
   /// </summary>
   [TechConstant]
   private readonly string _REPORTS_TEMPLATE_TYPE = "Шаблон ТД";

   /// <summary>
   /// Название атрибута объекта "Шаблон ТД", хранящего атрибуты шаблона.
   /// </summary>
   [TechConstant]
   private readonly string _REPORTS_TEMPLATE_ATTRIBUTES_ATTR = "Атрибуты шаблона ТД";

   /// <summary>
   /// Название типа объекта "Документ комплекта ТД".
   /// </summary>
   [TechConstant]
   private readonly string _REPORTS_REPORT_TYPE = "Документ комплекта ТД";

   /// <summary>
   /// Конструктор.
   /// </summary>
   /// <param name="repository">Репозиторий данных.</param>
   public DocumentationTemplatesController(ITechDataRepository repository)
   {
      // The repository is kept for the controller's lifetime and is the only source of data for
      // every endpoint, so a missing instance fails at construction rather than on the first
      // request.
      _Repository = repository ?? throw new ArgumentNullException(nameof(repository));
      // Passes this instance so the model's constants can fill the fields marked [TechConstant];
      // it runs after the field initializers, so any value it assigns replaces the literal
      // default.
      _Repository.Model.Constants.FillConstantFieldsValues(this);
   }

   /// <summary>
   /// Возвращает список объектов шаблонов.
   /// </summary>
   /// <param name="cancellationToken">Токен отмены.</param>
   /// <returns>Список объектов шаблонов.</returns>
   [HttpPost("get-all")]
   [Consumes("application/json")]
   [Produces("application/json")]
   [ProducesResponseType(200)]
   [ProducesResponseType(500, Type = typeof(ProblemDetails))]
   public async Task<ActionResult<List<TechReportTemplatesRepositoryEntryDto>>> GetReportTemplates(CancellationToken cancellationToken)
   {
      // The catch order matters in every endpoint: the LoodsmanClientException clause must come
      // before the general one, otherwise the general clause would catch it and turn it into a 500
      // response.
      try
      {
         var templates = await _Repository.DocumentationManager.TemplatesRepository.GetAll(cancellationToken);

         // Each repository entry is mapped with ToDto, and ToList materializes the result before
         // it is serialized into the response.
         return Ok(templates.Select(item => item.ToDto()).ToList());
      }
      catch (LoodsmanClientException)
      {
         // A bare throw keeps the original stack trace and lets the exception propagate past this
         // action unchanged.
         throw;
      }
      catch (Exception ex)
      {
         return Problem(ex.Message, statusCode: 500);
      }
   }

   /// <summary>
   /// Возвращает список объектов шаблонов вместе с именами их файлов.
   /// </summary>
   /// <param name="cancellationToken">Токен отмены.</param>
   /// <returns>Список объектов шаблонов вместе с именами их файлов.</returns>
   [HttpPost("get-all-with-files")]
   [Consumes("application/json")]
   [Produces("application/json")]
   [ProducesResponseType(200)]
   [ProducesResponseType(500, Type = typeof(ProblemDetails))]
   public async Task<ActionResult<List<TechReportTemplatesRepositoryEntryDtoEx>>> GetReportTemplatesWithFileNames(CancellationToken cancellationToken)
   {
      try
      {
         // The richer entries returned here map through their own ToDto to the extended DTO, which
         // also carries file names.
         var templates = await _Repository.DocumentationManager.TemplatesRepository.GetAllWithFileNames(cancellationToken);

         return Ok(templates.Select(item => item.ToDto()).ToList());
      }
      catch (LoodsmanClientException)
      {
         throw;
      }
      catch (Exception ex)
      {
         return Problem(ex.Message, statusCode: 500);
      }
   }

   /// <summary>
   /// Создает объект шаблона отчета.
   /// </summary>
   /// <param name="entryDto">DTO с данными для создания объекта.</param>
   /// <param name="cancellationToken">Токен отмены.</param>
   /// <returns>ID созданного шаблона.</returns>
   [HttpPost("create")]
   [Consumes("application/json")]
   [Produces("application/json")]
   [ProducesResponseType(200)]
   [ProducesResponseType(500, Type = typeof(ProblemDetails))]
   public async Task<ActionResult<int>> CreateReportTemplate([FromBody] TechReportTemplatesRepositoryEntryDto entryDto, CancellationToken cancellationToken)
   {
      // Declared outside the try block so both catch blocks can reach it; it stays null if Create
      // throws, and in that case the rollback is skipped.
      ITechCheckout? checkout = null;

      try
      {
         // This checkout is created without a target object, unlike the update and delete
         // endpoints, because the template does not exist yet.
         checkout = await _Repository.Checkouts.Create(cancellationToken);

         await checkout.Connect(cancellationToken);

         // The new object is added while the checkout is connected; if Add throws, ApplyChanges is
         // never reached and the catch blocks reject the checkout.
         int templateId = await _Repository.DocumentationManager.TemplatesRepository.Add(entryDto, cancellationToken);

         await checkout.ApplyChanges(cancellationToken);

         return Ok(templateId);
      }
      catch (LoodsmanClientException)
      {
         // The checkout is rolled back before rethrowing, so a failed creation leaves no
         // half-applied changes behind.
         if (checkout is not null)
         {
            // Rollback this retrieval
            await checkout.RejectChanges(cancellationToken);
         }

         throw;
      }
      catch (Exception ex)
      {
         if (checkout is not null)
         {
            // Rollback this retrieval
            await checkout.RejectChanges(cancellationToken);
         }

         return Problem(ex.Message, statusCode: 500);
      }
   }

   /// <summary>
   /// Возвращает шаблон отчета по параметрам поиска.
   /// </summary>
   /// <param name="request">DTO с параметрами поиска.</param>
   /// <param name="cancellationToken">Токен отмены.</param>
   /// <returns>Шаблон отчета по параметрам поиска.</returns>
   [HttpPost("find")]
   [Consumes("application/json")]
   [Produces("application/json")]
   [ProducesResponseType(200)]
   [ProducesResponseType(404, Type = typeof(ProblemDetails))]
   [ProducesResponseType(500, Type = typeof(ProblemDetails))]
   public async Task<ActionResult<TechReportTemplatesRepositoryEntryDto>> FindReportTemplate([FromBody] FindDocumentationTemplateRequestDto request, CancellationToken cancellationToken)
   {
      try
      {
         ITechReportTemplatesRepositoryEntry? template = null;

         // The key takes priority, and the name is only a fallback. For example, Key = 5 with no
         // match plus Name = "A" leads to GetByName("A"). With no key and a null or empty name,
         // neither lookup runs and the result is 404.
         if (request.Key.HasValue)
         {
            template = await _Repository.DocumentationManager.TemplatesRepository.GetByKey(request.Key.Value, cancellationToken);
         }

         if (template is null && !string.IsNullOrEmpty(request.Name))
         {
            template = await _Repository.DocumentationManager.TemplatesRepository.GetByName(request.Name, cancellationToken);
         }

         if (template is null)
         {
            // This covers both "nothing matched" and "nothing to search by", so both cases return
            // the same 404 message.
            return Problem(Resources.NotFoundReportTemplate, statusCode: 404);
         }

         return Ok(template.ToDto());
      }
      catch (LoodsmanClientException)
      {
         throw;
      }
      catch (Exception ex)
      {
         return Problem(ex.Message, statusCode: 500);
      }
   }

   /// <summary>
   /// Возвращает шаблон отчета по его ID.
   /// </summary>
   /// <param name="templateId">ID объекта шаблона отчета.</param>
   /// <param name="cancellationToken">Токен отмены.</param>
   /// <returns>Шаблон отчета по его ID.</returns>
   [HttpPost("get-by-id")]
   [Consumes("application/json")]
   [Produces("application/json")]
   [ProducesResponseType(200)]
   [ProducesResponseType(500, Type = typeof(ProblemDetails))]
   public async Task<ActionResult<TechReportTemplatesRepositoryEntryDto>> GetReportTemplateById([FromBody] int templateId, CancellationToken cancellationToken)
   {
      try
      {
         // The body is bound from a bare JSON number, such as 42, rather than from an object; a
         // null result from the repository becomes a 404 with the by-ID message.
         var template = await _Repository.DocumentationManager.TemplatesRepository.GetById(templateId, cancellationToken);

         if (template is null)
         {
            return Problem(Resources.NotFoundObjectById, statusCode: 404);
         }

         return Ok(template.ToDto());
      }
      catch (LoodsmanClientException)
      {
         throw;
      }
      catch (Exception ex)
      {
         return Problem(ex.Message, statusCode: 500);
      }
   }

   /// <summary>
   /// Возвращает документ из объекта шаблонов отчетов.
   /// </summary>
   /// <param name="id">ID объекта шаблона отчета.</param>
   /// <param name="cancellationToken">Токен отмены.</param>
   /// <returns>Документ из объекта шаблонов отчетов.</returns>
   [HttpPost("{id:int}/get-content")]
   [Consumes("application/json")]
   [Produces("application/json")]
   [ProducesResponseType(200)]
   [ProducesResponseType(500, Type = typeof(ProblemDetails))]
   public async Task<ActionResult> GetReportTemplateContent([FromRoute] int id, CancellationToken cancellationToken)
   {
      try
      {
         // The stored document comes back as raw bytes and is sent as a binary stream.
         var content = await _Repository.DocumentationManager.TemplatesRepository.GetDocument(id, cancellationToken);

         if (content is not null)
         {
            return new FileContentResult(content, "application/octet-stream");
         }

         // When the template has no document, the response is a 200 with an empty body rather than
         // a 404, so clients detect missing content by the empty response.
         return Ok();
      }
      catch (LoodsmanClientException)
      {
         throw;
      }
      catch (Exception ex)
      {
         return Problem(ex.Message, statusCode: 500);
      }
   }

   /// <summary>
   /// Возвращает архив с документами из объектов шаблонов отчетов.
   /// </summary>
   /// <param name="ids">ID объектов шаблонов отчетов.</param>
   /// <param name="cancellationToken">Токен отмены.</param>
   /// <returns>Архив с документами из объектов шаблонов отчетов.</returns>
   [HttpPost("get-contents")]
   [Consumes("application/json")]
   [Produces("application/zip")]
   [ProducesResponseType(200)]
   [ProducesResponseType(500, Type = typeof(ProblemDetails))]
   public async Task<ActionResult> GetReportTemplatesContents([FromBody] List<int> ids, CancellationToken cancellationToken)
   {
      try
      {
         // The listed templates' documents come back as a single archive byte array, which is
         // offered for download as templates.zip.
         var content = await _Repository.DocumentationManager.TemplatesRepository.GetDocuments(ids, cancellationToken);

         if (content is not null)
         {
            return new FileContentResult(content, "application/zip")
            {
               FileDownloadName = "templates.zip"
            };
         }

         // As with the single-document endpoint, a null archive yields an empty 200 response.
         return Ok();
      }
      catch (LoodsmanClientException)
      {
         throw;
      }
      catch (Exception ex)
      {
         return Problem(ex.Message, statusCode: 500);
      }
   }

   /// <summary>
   /// Обновляет документ в объекте шаблона отчета.
   /// </summary>
   /// <param name="id">ID объекта шаблона отчета.</param>
   /// <param name="content">Новый документ в объекте шаблона отчета.</param>
   /// <param name="cancellationToken">Токен отмены.</param>
   /// <returns>Результат работы контроллера.</returns>
   [HttpPost("{id:int}/update-content")]
   [Consumes("application/json")]
   [Produces("application/json")]
   [ProducesResponseType(200)]
   [ProducesResponseType(404, Type = typeof(ProblemDetails))]
   [ProducesResponseType(500, Type = typeof(ProblemDetails))]
   public async Task<ActionResult> UpdateReportTemplateContent([FromRoute] int id, [FromBody] byte[] content, CancellationToken cancellationToken)
   {
      // The lookup and checks run outside the try block, so an exception thrown here is not
      // converted into a ProblemDetails response and propagates directly.
      var template = await _Repository.Objects.GetById(id, cancellationToken);

      // A missing object and an object of another type are treated alike, so a valid ID of a
      // non-template object also gets 404.
      if (template is null || !template.IsInstanceOf(_REPORTS_TEMPLATE_TYPE))
      {
         return Problem(Resources.NotFoundReportTemplate, statusCode: 404);
      }

      // A positive CheckoutId means another checkout already holds the object; the request is
      // refused with that checkout's ID formatted into the message, and no new checkout is
      // created.
      if (template.CheckoutId > 0)
      {
         return Problem(string.Format(LoodsmanClientResources.ObjectIsAlreadyLockedInCheckout, template.CheckoutId), statusCode: 500);
      }

      ITechCheckout? checkout = null;

      try
      {
         // The checkout is bound to this template, so SetDocument changes the object inside it and
         // ApplyChanges commits the new document.
         checkout = await _Repository.Checkouts.Create(template, cancellationToken);

         await checkout.Connect(cancellationToken);

         await _Repository.DocumentationManager.TemplatesRepository.SetDocument(template, content, cancellationToken);

         await checkout.ApplyChanges(cancellationToken);

         return Ok();
      }
      catch (Exception ex)
      {
         // A single catch first rolls back, for any exception type, and only then decides whether
         // to rethrow or return 500.
         if (checkout is not null)
         {
            // Rollback this retrieval
            await checkout.RejectChanges(cancellationToken);
         }

         // Client exceptions are rethrown after the rollback, keeping the same propagation as the
         // other endpoints.
         if (ex is LoodsmanClientException)
         {
            throw;
         }

         return Problem(ex.Message, statusCode: 500);
      }
   }

   /// <summary>
   /// Возвращает атрибуты объекта-шаблона отчета.
   /// </summary>
   /// <param name="id">ID объекта шаблона отчета.</param>
   /// <param name="cancellationToken">Токен отмены.</param>
   /// <returns>Список атрибутов шаблона отчета.</returns>
   [HttpPost("{id:Int}/attributes/get-all")]
   [Consumes("application/json")]
   [Produces("application/json")]
   [ProducesResponseType(200)]
   [ProducesResponseType(500, Type = typeof(ProblemDetails))]
   public async Task<ActionResult<List<TechReportTemplateAttributeDto>>> GetReportTemplateAttributes([FromRoute] int id, CancellationToken cancellationToken)
   {
      try
      {
         var template = await _Repository.Objects.GetById(id, cancellationToken);

         if (template is null || !template.IsInstanceOf(_REPORTS_TEMPLATE_TYPE))
         {
            return Problem(Resources.NotFoundReportTemplate, statusCode: 404);
         }

         // The template's attribute list is stored as JSON text in a single attribute of the
         // template object.
         var attribute = await template.Attributes.GetByName(_REPORTS_TEMPLATE_ATTRIBUTES_ATTR, cancellationToken);

         if (attribute is null)
         {
            // The object exists but lacks the attribute, which gets its own 404 message, distinct
            // from a missing template.
            return Problem(Resources.ObjectAttributeNotFound, statusCode: 404);
         }

         // Only a text value is parsed; any other value type yields an empty list with status 200.
         if (attribute.Value is TextValue txt)
         {
            if (string.IsNullOrEmpty(txt.Value))
            {
               // An empty or null text becomes an empty list, which converts implicitly to a 200
               // result just like Ok.
               return new List<TechReportTemplateAttributeDto>();
            }

            // Deserialization uses default options, so property names must match exactly, and
            // malformed JSON throws into the general catch as a 500. For example, the text "[]"
            // gives an empty list, and "null" gives a null body.
            return Ok(JsonSerializer.Deserialize<List<TechReportTemplateAttributeDto>>(txt.Value));
         }

         return Ok(new List<TechReportTemplateAttributeDto>());
      }
      catch (LoodsmanClientException)
      {
         throw;
      }
      catch (Exception ex)
      {
         return Problem(ex.Message, statusCode: 500);
      }
   }

   /// <summary>
   /// Устанавливает атрибуты объекта-шаблона отчета.
   /// </summary>
   /// <param name="id">ID объекта шаблона отчета.</param>
   /// <param name="attributes">Новые атрибуты для объекта шаблона отчета.</param>
   /// <param name="cancellationToken">Токен отмены.</param>
   /// <returns>Результат работы контроллера.</returns>
   [HttpPost("{id:Int}/attributes/update")]
   [Consumes("application/json")]
   [Produces("application/json")]
   [ProducesResponseType(200)]
   [ProducesResponseType(500, Type = typeof(ProblemDetails))]
   public async Task<ActionResult> UpdateReportTemplateAttributes([FromRoute] int id, [FromBody] List<TechReportTemplateAttributeDto> attributes, CancellationToken cancellationToken)
   {
      // The same order of checks as in the other write endpoints: existence, type, then checkout
      // lock, all before any checkout is created.
      var template = await _Repository.Objects.GetById(id, cancellationToken);

      if (template is null || !template.IsInstanceOf(_REPORTS_TEMPLATE_TYPE))
      {
         return Problem(Resources.NotFoundReportTemplate, statusCode: 404);
      }

      if (template.CheckoutId > 0)
      {
         return Problem(string.Format(LoodsmanClientResources.ObjectIsAlreadyLockedInCheckout, template.CheckoutId), statusCode: 500);
      }

      ITechCheckout? checkout = null;

      try
      {
         checkout = await _Repository.Checkouts.Create(template, cancellationToken);

         // The attribute is fetched after Connect, so the value written below goes through the
         // connected checkout.
         await checkout.Connect(cancellationToken);

         var attribute = await template.Attributes.GetByName(_REPORTS_TEMPLATE_ATTRIBUTES_ATTR, cancellationToken);

         // The checkout already exists at this point, so it has to be rejected explicitly before
         // returning 404; otherwise it would stay open.
         if (attribute is null)
         {
            // Rollback this retrieval
            await checkout.RejectChanges(cancellationToken);

            return Problem(Resources.ObjectAttributeNotFound, statusCode: 404);
         }

         // Serializing with default options mirrors the default-option read in
         // GetReportTemplateAttributes, so a list written here reads back in the same shape. The
         // whole list replaces the previous value.
         await attribute.SetValue(new TextValue { Value = JsonSerializer.Serialize(attributes, JsonSerializerOptions.Default) }, cancellationToken);

         await checkout.ApplyChanges(cancellationToken);

         return Ok();
      }
      catch (Exception ex)
      {
         // Unlike the other write endpoints, client exceptions are not rethrown here; every
         // failure after the checks becomes a 500 once the checkout is rejected.
         if (checkout is not null)
         {
            // Rollback this retrieval
            await checkout.RejectChanges(cancellationToken);
         }

         return Problem(ex.Message, statusCode: 500);
      }
   }

   /// <summary>
   /// Обновляет параметры объекта-шаблона отчета.
   /// </summary>
   /// <param name="id">ID объекта шаблона отчета.</param>
   /// <param name="entryDto">DTO - объект с новыми параметрам для объекта шаблона отчета.</param>
   /// <param name="cancellationToken">Токен отмены.</param>
   /// <returns>Результат работы контроллера.</returns>
   [HttpPost("{id:int}/update")]
   [Consumes("application/json")]
   [Produces("application/json")]
   [ProducesResponseType(200)]
   [ProducesResponseType(404, Type = typeof(ProblemDetails))]
   [ProducesResponseType(500, Type = typeof(ProblemDetails))]
   public async Task<ActionResult> UpdateReportTemplate([FromRoute] int id, [FromBody] TechReportTemplatesRepositoryEntryDto entryDto, CancellationToken cancellationToken)
   {
      // Two try blocks split the work: the inner one only rolls back and rethrows, while the outer
      // one decides between propagating the error and returning 500.
      try
      {
         var template = await _Repository.Objects.GetById(id, cancellationToken);

         if (template is null || !template.IsInstanceOf(_REPORTS_TEMPLATE_TYPE))
         {
            return Problem(Resources.NotFoundReportTemplate, statusCode: 404);
         }

         if (template.CheckoutId > 0)
         {
            // The lock check happens before a checkout is created, so a refused request leaves
            // nothing to roll back.
            return Problem(string.Format(LoodsmanClientResources.ObjectIsAlreadyLockedInCheckout, template.CheckoutId), statusCode: 500);
         }

         ITechCheckout? checkout = null;

         try
         {
            checkout = await _Repository.Checkouts.Create(template, cancellationToken);

            await checkout.Connect(cancellationToken);

            // The DTO's values are written to the loaded template object inside the connected
            // checkout and only take effect at ApplyChanges.
            await _Repository.DocumentationManager.TemplatesRepository.Update(template, entryDto, cancellationToken);

            await checkout.ApplyChanges(cancellationToken);
         }
         catch (Exception)
         {
            if (checkout is not null)
            {
               // Rollback this retrieval
               await checkout.RejectChanges(cancellationToken);
            }

            // Rethrowing hands the exception to the outer catch blocks, so the rollback happens
            // before the error is classified.
            throw;
         }

         return Ok();
      }
      catch (LoodsmanClientException)
      {
         throw;
      }
      catch (Exception ex)
      {
         return Problem(ex.Message, statusCode: 500);
      }
   }

   /// <summary>
   /// Удаляет объект-шаблон отчета.
   /// </summary>
   /// <param name="id">ID объекта шаблона отчета.</param>
   /// <param name="cancellationToken">Токен отмены.</param>
   /// <returns>Результат работы контроллера.</returns>
   [HttpPost("{id:int}/delete")]
   [Consumes("application/json")]
   [Produces("application/json")]
   [ProducesResponseType(200)]
   [ProducesResponseType(404, Type = typeof(ProblemDetails))]
   [ProducesResponseType(500, Type = typeof(ProblemDetails))]
   public async Task<ActionResult> DeleteReportTemplate([FromRoute] int id, CancellationToken cancellationToken)
   {
      try
      {
         var template = await _Repository.Objects.GetById(id, cancellationToken);

         if (template is null || !template.IsInstanceOf(_REPORTS_TEMPLATE_TYPE))
         {
            return Problem(Resources.NotFoundReportTemplate, statusCode: 404);
         }

         // The permission check comes before the lock check; without delete rights the request
         // gets 400 even when the object is also locked.
         if (!_Repository.Objects.CanDelete(template))
         {
            return Problem(Resources.UserDontHavePermissionToDeleteObjectInCurrentState, statusCode: 400);
         }

         if (template.CheckoutId > 0)
         {
            return Problem(string.Format(LoodsmanClientResources.ObjectIsAlreadyLockedInCheckout, template.CheckoutId), statusCode: 500);
         }

         ITechCheckout? checkout = null;

         try
         {
            checkout = await _Repository.Checkouts.Create(template, cancellationToken);

            await checkout.Connect(cancellationToken);

            // The template is deleted by ID through the general object API inside its own
            // checkout, and the deletion is committed only by ApplyChanges.
            await _Repository.Objects.DeleteByIds(new List<int> { id }, cancellationToken);

            await checkout.ApplyChanges(cancellationToken);
         }
         catch (Exception)
         {
            if (checkout is not null)
            {
               // Rollback this retrieval
               await checkout.RejectChanges(cancellationToken);
            }

            // Whatever caused the failure, the checkout is rejected first, and the outer clauses
            // then choose between rethrowing and a 500 response.
            throw;
         }

         return Ok();
      }
      catch (LoodsmanClientException)
      {
         throw;
      }
      catch (Exception ex)
      {
         return Problem(ex.Message, statusCode: 500);
      }
   }

   /// <summary>
   /// Возвращает список объектов шаблонов для заданного пакета шаблонов.
   /// </summary>
   /// <param name="id">ID пакета шаблонов.</param>
   /// <param name="cancellationToken">Токен отмены.</param>
   /// <returns>Список объектов шаблонов.</returns>
   [HttpPost("packages/{id:int}/get-all-templates")]
   [Consumes("application/json")]
   [Produces("application/json")]
   [ProducesResponseType(200)]
   [ProducesResponseType(404, Type = typeof(ProblemDetails))]
   [ProducesResponseType(500, Type = typeof(ProblemDetails))]
   public async Task<ActionResult<List<TechReportTemplatesRepositoryEntryDto>>> GetTemplatesPackageItems([FromRoute] int id, CancellationToken cancellationToken)
   {
      try
      {
         // The entries are returned as the repository produced them, with no ToDto mapping as the
         // other list endpoints do.
         var templates = await _Repository.DocumentationManager.TemplatesRepository.GetTemplatesPackageItems(id, cancellationToken);

         return Ok(templates);
      }
      catch (LoodsmanClientException)
      {
         throw;
      }
      catch (NotFoundException nfex)
      {
         return Problem(nfex.Message, statusCode: 404);
      }
      catch (Exception ex)
      {
         return Problem(ex.Message, statusCode: 500);
      }
   }
}
