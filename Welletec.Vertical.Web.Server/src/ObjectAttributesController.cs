/*
 * Serves authenticated POST endpoints that read and change the attributes of one object, chosen by
 * the route id, through the injected repository. Each endpoint first loads that object and answers
 * 404 if it is not found. The update paths share one sequence: find the attribute, reject
 * read-only or lock-marked attributes, parse the new value, then write it either through the
 * template manager, when the context technology is a prototype, or directly on the attribute. The
 * three string fields are filled by the constructor and drive every operation and technology type
 * check.
 */
using Welletec.Common.Linq;
using Welletec.Common.Web.Swagger;
using Welletec.ComplexValues;
using Welletec.Vertical.Core;
using Welletec.Vertical.Core.StaticUtilities;
using Welletec.Vertical.Loodsman;
using Welletec.Vertical.Web.Server.Services;
using Welletec.Vertical.Web.Server.Usings;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Welletec.Vertical.Web.Server;

/// <summary>
/// Контроллер для взаимодействия с коллекцией атрибутов объекта.
/// Доступен для аутентифицированных пользователей.
/// </summary>
[Route("/api/objects/{id:int}/attributes")]
[ApiController]
[Authorize]
[SwaggerTag("Object attributes")]
public class ObjectAttributesController : ControllerBase
{
    /// <summary>
    /// Single access point for objects, links, the type model, the request context and the template
    /// manager; every endpoint goes through it.
    /// </summary>
    private readonly ITechDataRepository _Repository;

    /// <summary>
    /// Starts as an empty string and gets its value only through the constructor's constants call;
    /// the technology checks compare against it.
    /// </summary>
    [TechConstant]
    private readonly string _COMMON_TECHNOLOGY_TYPE = string.Empty;

    /// <summary>
    /// The update endpoints test this for empty before looking up links, but FillExternalData
    /// passes it to the link search without that test.
    /// </summary>
    [TechConstant]
    private readonly string _TEMPLATE_OPER_LINK_TYPE = string.Empty;

    [TechConstant]
    private readonly string _COMMON_OPERATION_TYPE = string.Empty;

    /// <summary>
    /// Receives the repository by injection and then reads the model constants, so the fields below
    /// are set before any action runs.
    /// </summary>
    public ObjectAttributesController(ITechDataRepository repository)
    {
        _Repository = repository;

        // Needs _Repository assigned on the line above, because it reaches the model through it;
        // it is given this instance so the [TechConstant] fields can receive their values.
        _Repository.Model.Constants.FillConstantFieldsValues(this);
    }

    /// <summary>
    /// Возвращает атрибуты объекта с указанным иден-тификатором.
    /// </summary>
    /// <param name="id">Иден-тификатор объекта.</param>
    /// <returns>Список атрибутов объекта.</returns>
    [HttpPost("get-all")]
    [Consumes("application/json")]
    [Produces("application/json")]
    [ProducesResponseType(200)]
    [ProducesResponseType(typeof(ProblemDetails), 404)]
    public async Task<ActionResult<IReadOnlyList<TechObjectAttributeDto>>> GetAll([FromRoute] int id, CancellationToken cancellationToken)
    {
        // A null result means no object with this id, which becomes a 404 problem with an empty
        // detail.
        var obj = await _Repository.Objects.GetById(id, cancellationToken);
        if (obj == null)
        {
            return Problem(string.Empty, statusCode: 404);
        }

        var attrs = await obj.Attributes.GetAll(cancellationToken);

        // Converts each attribute to its DTO and builds the list before returning it.
        return Ok(attrs.Select(item => item.ToDto()).ToList());
    }


    /// <summary>
    /// Возвращает атрибуты объекта с указанными именами.
    /// </summary>
    /// <param name="id">Иден-тификатор объекта.</param>
    /// <param name="data">Список имен атрибутов.</param>
    /// <returns>Список атрибутов объекта.</returns>
    [HttpPost("get-by-names")]
    [Consumes("application/json")]
    [Produces("application/json")]
    [ProducesResponseType(200)]
    [ProducesResponseType(typeof(ProblemDetails), 404)]
    public async Task<ActionResult<IReadOnlyList<TechObjectAttributeDto>>> GetByNames([FromRoute] int id, [FromBody] GetObjectAttributesByNamesRequestDto data, CancellationToken cancellationToken)
    {
        var obj = await _Repository.Objects.GetById(id, cancellationToken);
        if (obj == null)
        {
            return Problem(string.Empty, statusCode: 404);
        }

        // The requested names are passed on unchanged; GetByNames decides what happens with names
        // the object does not have.
        var attrs = await obj.Attributes.GetByNames(data.AttributesNames, cancellationToken);

        return Ok(attrs.Select(item => item.ToDto()).ToList());
    }

    /// <summary>
    /// Меняет значение атрибута объекта.
    /// </summary>
    /// <param name="context">Информация о контексте, в котором происходит работа.</param>
    /// <param name="id">Иден-тификатор объекта.</param>
    /// <param name="attributeDescription">Данные об изменении атрибута объекта.</param>
    [HttpPost("update-by-name")]
    [Consumes("application/json")]
    [Produces("application/json")]
    [ProducesResponseType(204)]
    [ProducesResponseType(typeof(ProblemDetails), 404)]
    [ProducesResponseType(typeof(ProblemDetails), 422)]
    public async Task<ActionResult> UpdateByName([FromHeader(Name = "tech-data-context")] TechDataContextDto context, [FromRoute] int id, [FromBody] UpdateObjectAttributeRequestDto attributeDescription, CancellationToken cancellationToken)
    {
        var obj = await _Repository.Objects.GetById(id, cancellationToken);
        if (obj == null)
        {
            return Problem(string.Empty, statusCode: 404);
        }

        // When the named attribute is the type's key attribute, the request renames the object
        // instead of writing an attribute value.
        if (obj.Type.KeyAttributeName == attributeDescription.Name)//изменить имя объекта
        {
            // The parsed value is cast to StringValue, so an empty JSON string counts as empty and
            // is rejected below.
            var val = (StringValue)StringValue.FromJson(attributeDescription.Value); //чтоб можно было записывать пустую строку как null
            if (val.IsEmpty)
            {
                // No status code is given here, so ASP.NET Core fills in 500 for this problem.
                return Problem(Resources.NoKeyAttributeValue);
            }

            await obj.ChangeName(val.Value, cancellationToken);

            return NoContent();
        }
        else
        {
            // A name the object lacks gives null, which is answered with 404.
            var attr = await obj.Attributes.GetByName(attributeDescription.Name, cancellationToken);
            if (attr == null)
            {
                return Problem(Resources.ObjectAttributeNotFound, statusCode: 404);
            }

            // Read-only attributes are refused with 422, and the message includes the attribute
            // type's name.
            if (attr.IsReadOnly)
            {
                return Problem(string.Format(Resources.CantChangeAttributeType, attr.ObjectTypeAttribute.AttributeType.Name), statusCode: 422);
            }

            // Lock check: for an operation object, find the static links of the template link type
            // in This direction where this object is the first side and the second side is also an
            // operation.
            var isObjectUseTemlate = obj.IsInstanceOf(_COMMON_OPERATION_TYPE);

            if (isObjectUseTemlate && !string.IsNullOrEmpty(_TEMPLATE_OPER_LINK_TYPE))
            {
                var links = await _Repository.ObjectsStaticLinks.Find(obj, _TEMPLATE_OPER_LINK_TYPE, string.Empty, TechObjectsTypesLinkDirection.This, cancellationToken);
                var usesId = links.Where(usesLink => usesLink.Object1.Id == obj.Id && usesLink.Object2.IsInstanceOf(_COMMON_OPERATION_TYPE)).Select(usesLink => usesLink.Object2.Id).ToList();

                // Only whether any such link exists matters; the collected ids are not used in any
                // other way.
                if (usesId.Any())
                {
                    // With at least one such link, an attribute carrying the ttpOperLinkLock
                    // marker cannot be changed, and the request gets 422.
                    if (attr.ObjectTypeAttribute.Markers.Contains("ttpOperLinkLock"))
                    {
                        return Problem(Resources.ObjectAttributeChangeRestrictedByModelSettings, statusCode: 422);
                    }
                }
            }

            // The attribute type's value type decides how the JSON value is parsed.
            ComplexValueType valueType = attr.ObjectTypeAttribute.AttributeType.ValueType;
            ComplexValue newComplexValue;
            try
            {
                // Any exception while parsing the JSON becomes a 422 "format not supported"
                // problem, and nothing is written.
                newComplexValue = ComplexValueFactory.CreateFromJson(valueType, attributeDescription.Value);
            }
            catch
            {
                return Problem(Welletec.Resources.DataFormatNotSupported, statusCode: 422);
            }

            //специальный случай для свойств прототипа - путаницы с объектом не должно быть
            TechTemplatedType whatObject = TechTemplatedType.Nontemplated;
            // The check uses the context's type id, not the routed object. A missing context
            // object, or one that is not a technology instance, throws InvalidOperationException
            // instead of returning a problem result.
            ITechObject? technology = null;
            if (IsObjectTypeTechnology())
            {
                technology = await _Repository.Objects.GetById(_Repository.Context.ObjectId, cancellationToken) ?? throw new InvalidOperationException(Resources.NotFoundTechnologyById);
                if (!technology.IsInstanceOf(_COMMON_TECHNOLOGY_TYPE))
                {
                    throw new InvalidOperationException(Resources.ThisObjectIsNotTechnology);
                }
                whatObject = await _Repository.TemplateManager.GetTechnologyTemplatedType(technology, cancellationToken);
            }

            // whatObject leaves Nontemplated only inside the branch above, where technology is
            // assigned, so the null-forgiving operator holds here.
            if (whatObject == TechTemplatedType.Prototype)
            {
                await _Repository.TemplateManager.UpdateAttributeInPrototypeTechnology(technology!, attr, newComplexValue, cancellationToken);
            }
            else
            {
                // Empty values clear the attribute, except for tables, which are always set. For
                // example, an empty JSON string on a string attribute clears it, but an empty
                // table is stored as a value.
                if ((valueType != ComplexValueType.Table) && newComplexValue.IsEmpty)
                {
                    await attr.ClearValue(cancellationToken);
                    return NoContent();
                }
                await attr.SetValue(newComplexValue, cancellationToken);
            }

            return NoContent();
        }
    }


    /// <summary>
    /// Заполняет указанные атрибуты внешними данными.
    /// </summary>
    /// <param name="context">Информация о контексте, в котором происходит работа.</param>
    /// <param name="id">Иден-тификатор объекта.</param>
    /// <param name="data">Данные для заполнения.</param>
    [HttpPost("fill-external-data")]
    [Consumes("application/json")]
    [Produces("application/json")]
    [ProducesResponseType(200)]
    [ProducesResponseType(typeof(ProblemDetails), 404)]
    public async Task<ActionResult<List<FillExternalObjectAttributesResponseDto>>> FillExternalData([FromHeader(Name = "tech-data-context")] TechDataContextDto context, [FromRoute] int id, [FromBody] FillExternalAttributesRequestDto data, CancellationToken cancellationToken)
    {
        // The context object is loaded first, because the variant filter below depends on its
        // template type.
        var technology = await _Repository.Objects.GetById(_Repository.Context.ObjectId, cancellationToken);
        if (technology == null)
        {
            return Problem(Resources.NotFoundObjectById, statusCode: 404);
        }

        ITechObject? obj;
        // When the route id equals the context object id, the loaded object is reused and no
        // second lookup is made.
        if (_Repository.Context.ObjectId == id)
        {
            obj = technology;
        }
        else
        {
            obj = await _Repository.Objects.GetById(id, cancellationToken);
            if (obj == null)
            {
                return Problem(Resources.NotFoundObjectById, statusCode: 404);
            }
        }

        // Only bound attributes can be filled. With names given, the bound attributes among them
        // are kept. For example, names A and B, where B is NotBound, leave only A. With an empty
        // list, every bound attribute of the type is used.
        var attributesTypes = data.Names.Any()
            ? obj.Type.Attributes.Where(item => data.Names.Contains(item.AttributeType.Name) && item.Binding.Type != TechAttributeTypeBindingType.NotBound).ToList()
            : obj.Type.Attributes.Where(item => item.Binding.Type != TechAttributeTypeBindingType.NotBound).ToList();

        // An operation-derived object that has template links to operations loses every attribute
        // marked ttpOperLinkLock from the list.
        var commonOperationType = _Repository.Model.ObjectsTypes.GetByName(_COMMON_OPERATION_TYPE);
        if (commonOperationType != null && obj.Type.IsDerivedFrom(commonOperationType) && attributesTypes.Any())
        {
            var links = await obj.Links.Find(_TEMPLATE_OPER_LINK_TYPE, TechObjectsTypesLinkDirection.This, _COMMON_OPERATION_TYPE, cancellationToken);
            if (links.Any())
            {
                attributesTypes = attributesTypes.Where(item => item.Markers.All(mark => (mark.Type.Name != "ttpOperLinkLock"))).ToList();
            }
        }

        // When the context technology is a Variant, only attributes whose variant options allow
        // change are kept.
        var commonTechnologyType = _Repository.Model.ObjectsTypes.GetByName(_COMMON_TECHNOLOGY_TYPE);
        if (commonTechnologyType != null && technology.Type.IsDerivedFrom(commonTechnologyType) && attributesTypes.Any())
        {
            var whatObject = await _Repository.TemplateManager.GetTechnologyTemplatedType(technology, cancellationToken);
            if (whatObject == TechTemplatedType.Variant)
            {
                attributesTypes = attributesTypes.Where(item => item.VariativeTechnologyOptions.Variant.CanChange).ToList();
            }
        }

        // If filtering leaves no attribute, the request gets 404 and nothing is filled.
        if (!attributesTypes.Any())
        {
            return Problem(Resources.ObjectDoesNotContainsExternalAttributes, statusCode: 404);
        }

        // The remaining names and the request Location go to the object; each per-attribute result
        // is mapped through ConvertDto.
        var results = await obj.Attributes.FillExternalData(attributesTypes.Select(item => item.AttributeType.Name).ToList(), data.Location, cancellationToken);
        return Ok(results.Select(ConvertDto));
    }


    /// <summary>
    /// Возвращает бинарные данные атрибута объекта.
    /// </summary>
    /// <param name="id">Иден-тификатор объекта.</param>
    /// <param name="request">Тело запроса.</param>
    /// <returns>Бинарные данные атрибута.</returns>
    [HttpPost("get-binary-content-by-name")]
    [Consumes("application/json")]
    [Produces("application/octet-stream")]
    [ProducesResponseType(200)]
    [ProducesResponseType(typeof(ProblemDetails), 404)]
    public async Task<IActionResult> GetBinaryValueByName([FromRoute] int id, [FromBody] GetTechAttributeBinaryValueRequestDto request, CancellationToken cancellationToken)
    {
        var obj = await _Repository.Objects.GetById(id, cancellationToken);
        if (obj == null)
        {
            return Problem(Resources.NotFoundObjectById, statusCode: 404);
        }

        var attrs = await obj.Attributes.GetByName(request.Name, cancellationToken);
        if (attrs == null)
        {
            return Problem(Resources.NotFoundObjectAttribute, statusCode: 404);
        }

        // Only a BinaryValue is sent back as an octet-stream file; any other kind of value gives
        // 422.
        if (attrs.Value is BinaryValue bvalue)
        {
            return File(bvalue.Value, "application/octet-stream");
        }

        return Problem(Welletec.Resources.DataFormatNotSupported, statusCode: 422);
    }

    /// <summary>
    /// Устанавливает бинарные данные атрибута объекта.
    /// </summary>
    /// <param name="id">Иден-тификатор объекта.</param>
    /// <param name="data">Бинарные данные.</param>
    [HttpPost("set-binary-content-by-name")]
    [Consumes("multipart/form-data")]
    [Produces("application/json")]
    [ProducesResponseType(204)]
    [ProducesResponseType(typeof(ProblemDetails), 404)]
    [ProducesResponseType(typeof(ValidationProblemDetails), 422)]
    public async Task<ActionResult> SetAttributeBinaryContent([FromRoute] int id, [FromForm] SetTechAttributeBinaryValueDto data, CancellationToken cancellationToken)
    {
        var obj = await _Repository.Objects.GetById(id, cancellationToken);
        if (obj == null)
        {
            return Problem(string.Empty, statusCode: 404);
        }

        var attr = await obj.Attributes.GetByName(data.Name, cancellationToken);
        if (attr == null)
        {
            return Problem(Resources.ObjectAttributeNotFound, statusCode: 404);
        }

        // This early return comes before the type and read-only checks, so an empty write to such
        // an attribute succeeds even when the attribute is not binary or is read-only.
        if ((attr.Id == -1) && (data.Data == null))
        {
            return NoContent();  //Возврат, если пустое значение записывается в атрибут без значения
        }

        ComplexValueType valueType = attr.ObjectTypeAttribute.AttributeType.ValueType;
        // Only attributes of the Binary value type are accepted here.
        if (valueType != ComplexValueType.Binary)
        {
            return Problem(Welletec.Resources.DataFormatNotSupported, statusCode: 422);
        }

        if (attr.IsReadOnly)
        {
            return Problem(string.Format(Resources.CantChangeAttributeType, attr.ObjectTypeAttribute.AttributeType.Name), statusCode: 422);
        }

        // Same lock check as in UpdateByName: a template-linked operation cannot change an
        // attribute marked ttpOperLinkLock.
        var isObjectUseTemlate = obj.IsInstanceOf(_COMMON_OPERATION_TYPE);

        if (isObjectUseTemlate && !string.IsNullOrEmpty(_TEMPLATE_OPER_LINK_TYPE))
        {
            var links = await _Repository.ObjectsStaticLinks.Find(obj, _TEMPLATE_OPER_LINK_TYPE, string.Empty, TechObjectsTypesLinkDirection.This, cancellationToken);
            var usesId = links.Where(usesLink => usesLink.Object1.Id == obj.Id && usesLink.Object2.IsInstanceOf(_COMMON_OPERATION_TYPE)).Select(usesLink => usesLink.Object2.Id).ToList();

            if (usesId.Any())
            {
                if (attr.ObjectTypeAttribute.Markers.Contains("ttpOperLinkLock"))
                {
                    return Problem(Resources.ObjectAttributeChangeRestrictedByModelSettings, statusCode: 422);
                }
            }
        }

        // The value starts as the type's default. The upload is read fully into memory only when
        // data is present, and a failed cast or copy gives 422.
        ComplexValue newComplexValue = ComplexValueFactory.CreateByType(valueType);
        try
        {
            if (data.Data != null)
            {
                BinaryValue bin = (BinaryValue)newComplexValue;
                using var ms = new MemoryStream();
                await data.Data.CopyToAsync(ms, cancellationToken);
                bin.Value = ms.ToArray();

                newComplexValue = bin;
            }
        }
        catch
        {
            return Problem(Welletec.Resources.DataFormatNotSupported, statusCode: 422);
        }

        //специальный случай для свойств прототипа - путаницы с объектом не должно быть
        TechTemplatedType whatObject = TechTemplatedType.Nontemplated;
        ITechObject? technology = null;
        if (IsObjectTypeTechnology())
        {
            technology = await _Repository.Objects.GetById(_Repository.Context.ObjectId, cancellationToken) ?? throw new InvalidOperationException(Resources.NotFoundTechnologyById);
            if (!technology.IsInstanceOf(_COMMON_TECHNOLOGY_TYPE))
            {
                throw new InvalidOperationException(Resources.ThisObjectIsNotTechnology);
            }
            whatObject = await _Repository.TemplateManager.GetTechnologyTemplatedType(technology, cancellationToken);
        }

        // In the prototype case, a missing upload still passes the default value built above to
        // the template manager.
        if (whatObject == TechTemplatedType.Prototype)
        {
            await _Repository.TemplateManager.UpdateAttributeInPrototypeTechnology(technology!, attr, newComplexValue, cancellationToken);
        }
        else
        {
            // Outside prototypes, a missing upload clears the attribute instead of storing an
            // empty binary value.
            if (data.Data == null)
            {
                await attr.ClearValue(cancellationToken);
                return NoContent();
            }
            await attr.SetValue(newComplexValue, cancellationToken);
        }

        return NoContent();

    }

    /// <summary>
    /// Returns false when the context type id is unknown or the model has no type with the
    /// technology constant's name; otherwise it tests derivation.
    /// </summary>
    private bool IsObjectTypeTechnology()
    {
        var objType = _Repository.Model.ObjectsTypes.GetById(_Repository.Context.TypeId);
        if (objType == null)
        {
            return false;
        }
        var type = _Repository.Model.ObjectsTypes.GetByName(_COMMON_TECHNOLOGY_TYPE);
        return type != null && objType.IsDerivedFrom(type);
    }
    /// <summary>
    /// Copies the attribute (as a DTO), the error message and the filled flag into the response
    /// shape.
    /// </summary>
    private FillExternalObjectAttributesResponseDto ConvertDto(TechObjectAttributeFillExternalDataResultDto from)
    {
        return new FillExternalObjectAttributesResponseDto()
        {
            Attribute = from.Attribute.ToDto(),
            ErrorMessage = from.ErrorMessage,
            WasFilled = from.WasFilled
        };
    }
}
