/*
 * Imports a report template file into the tech-data repository, either as a new template entry or
 * over an existing one. Both public methods read the whole file into memory, parse it as a
 * Document that must carry TemplateData, and build a repository entry from its description
 * attributes. They reject a key already held by a different entry, write the entry, and then pass
 * the raw bytes and the template attributes, serialized as JSON, to SaveContent. SaveContent
 * stores the bytes, fills the attributes field if it exists, and moves the object into the
 * approved state if that state exists. Only AddTemplate undoes its write when saving content
 * fails.
 */
namespace Welletec.Vertical.Web.Administration.Helpers;

using System.Text.Json;
using Welletec.ComplexValues;
using Welletec.Vertical.Core;
using Welletec.Reports;
using Welletec.Reports.Environment;
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

internal class ReportTemplatesUpdater
{
    private readonly ITechDataRepository _Repository;

    /// <summary>
    /// Field initializers run before the constructor body, so these names are already set when
    /// FillConstantFieldsValues receives this instance.
    /// </summary>
    [TechConstant]
    private readonly string _REPORTS_APPROVED_TO_USE_STATE = "Разрешено к применению";
    [TechConstant]
    private readonly string _REPORTS_TEMPLATE_ATTRIBUTES_ATTR = "Атрибуты шаблона ТД";

    public ReportTemplatesUpdater(ITechDataRepository repository)
    {
        _Repository = repository ?? throw new ArgumentNullException(nameof(repository));

        // This is called only after _Repository is assigned, because it is reached through the
        // repository model.
        _Repository.Model.Constants.FillConstantFieldsValues(this);
    }

    /// <summary>
    /// The metadata is written with Update before SaveContent runs, so if saving content throws,
    /// the new metadata stays in place.
    /// </summary>
    public async Task UpdateTemplate(int templateEntryId, string templatePath, CancellationToken cancellationToken)
    {
        var content = await File.ReadAllBytesAsync(templatePath, cancellationToken);
        var stream = new MemoryStream(content);

        try
        {
            // The same byte array is parsed here and later stored unchanged, so the stored
            // document is exactly the file read.
            var template = Document.Load(stream);

            if (template.TemplateData is null)
            {
                throw new InvalidOperationException(Resources.ReportTemplateExpected);
            }

            var templateObject = await _Repository.Objects.GetById(templateEntryId, cancellationToken);

            if (templateObject is null)
            {
                throw new InvalidOperationException(Resources.ObjectNotFoundById);
            }

            var templateEntry = CreateTemplateEntryDto(template);
            var templateAttributes = SerializeTemplateAttributes(template);

            var templateWithSameKey = await _Repository.DocumentationManager.TemplatesRepository.GetByKey(templateEntry.Key, cancellationToken);

            // A matching key is allowed when it belongs to the entry being updated. For example,
            // updating entry 7 with a key that entry 7 already holds passes, but the same key on
            // entry 9 throws.
            if (templateWithSameKey is not null && templateWithSameKey.Id != templateEntryId)
            {
                throw new InvalidOperationException(string.Format(Resources.Report_Template_Key_NotUnique, templateWithSameKey.Name, templateEntry.Key));
            }

            await _Repository.DocumentationManager.TemplatesRepository.Update(templateObject, templateEntry, cancellationToken);

            await SaveContent(templateObject, templateAttributes, content, cancellationToken);
        }
        finally
        {
            stream?.Dispose();
        }
    }

    public async Task AddTemplate(string templatePath, CancellationToken cancellationToken)
    {
        var content = await File.ReadAllBytesAsync(templatePath, cancellationToken);
        var stream = new MemoryStream(content);

        try
        {
            var template = Document.Load(stream);

            if (template.TemplateData is null)
            {
                throw new InvalidOperationException(Resources.ReportTemplateExpected);
            }

            var templateEntry = CreateTemplateEntryDto(template);
            var templateAttributes = SerializeTemplateAttributes(template);

            var templateWithSameKey = await _Repository.DocumentationManager.TemplatesRepository.GetByKey(templateEntry.Key, cancellationToken);

            // For a new template, any existing holder of the key is a conflict.
            if (templateWithSameKey is not null)
            {
                throw new InvalidOperationException(string.Format(Resources.Report_Template_Key_NotUnique, templateWithSameKey.Name, templateEntry.Key));
            }

            // Add returns an id that is then used to fetch the object, so entry id and object id
            // are the same number.
            var templateEntryId = await _Repository.DocumentationManager.TemplatesRepository.Add(templateEntry, cancellationToken);

            try
            {
                var templateObject = await _Repository.Objects.GetById(templateEntryId, cancellationToken);

                if (templateObject is null)
                {
                    throw new InvalidOperationException(Resources.ObjectNotFoundById);
                }

                await SaveContent(templateObject, templateAttributes, content, cancellationToken);
            }
            catch (Exception)
            {
                // Deletes the entry that was just added, so a failed content save or lookup leaves
                // no partly created template, then rethrows the original error.
                await _Repository.Objects.DeleteByIds(new List<int>(1) { templateEntryId }, cancellationToken);

                throw;
            }
        }
        finally
        {
            stream?.Dispose();
        }
    }

    private TechReportTemplatesRepositoryEntryDto CreateTemplateEntryDto(Document template)
    {
        // A name starting with an underscore marks the template as not applicable. For example,
        // "_Draft" gives false and "Act" gives true. An empty name gives true.
        var templateEntry = new TechReportTemplatesRepositoryEntryDto
        {
            Key = template.Id,
            Name = template.Description.Name,
            Standard = template.Description.Attributes["Standard"]?.Value?.ToString() ?? string.Empty,
            Form = template.Description.Attributes["Form"]?.Value?.ToString() ?? string.Empty,
            Caption = template.Description.Attributes["Caption"]?.Value?.ToString() ?? string.Empty,
            Code = template.Description.Attributes["Code"]?.Value?.ToString() ?? string.Empty,
            IsApplicable = !(template.Description.Name.Length > 0 && template.Description.Name[0] == '_'),
        };

        var isOperational = template.Description.Attributes["IsOperational"]?.Value;
        // IsOperational is set only when the attribute value is a real bool. A missing value or a
        // string such as "true" leaves the DTO default.
        if (isOperational is bool isOperationalBool)
        {
            templateEntry.IsOperational = isOperationalBool;
        }

        return templateEntry;
    }

    /// <summary>
    /// The raw content is always stored. The attribute text and the approved state are applied only
    /// when present, so missing model items are skipped silently.
    /// </summary>
    private async Task SaveContent(ITechObject templateObject, string templateAttributes, byte[] templateContent, CancellationToken cancellationToken)
    {
        if (templateObject is null)
        {
            throw new InvalidOperationException(Resources.ReportTemplateDocumentNotCreated);
        }
        //Сохранение содержимого шаблона
        await _Repository.DocumentationManager.TemplatesRepository.SetDocument(templateObject, templateContent, cancellationToken);
        //Сохранение атрибутов шаблона
        if (!string.IsNullOrEmpty(templateAttributes))
        {
            // If the object has no attribute with this name, the serialized attributes are dropped
            // without an error.
            var attributesAttr = await templateObject.Attributes.GetByName(_REPORTS_TEMPLATE_ATTRIBUTES_ATTR, cancellationToken);
            if (attributesAttr is not null)
            {
                await attributesAttr.SetValue(new TextValue() { Value = templateAttributes }, cancellationToken);
            }
        }
        //Одобрение шаблона отчета к использованию
        var approvedToUseState = _Repository.Model.StatesTypes.GetByName(_REPORTS_APPROVED_TO_USE_STATE);
        // The state change comes last, after the content and attributes are written.
        if (approvedToUseState is not null)
        {
            await templateObject.ChangeState(approvedToUseState, cancellationToken);
        }
    }

    /// <summary>
    /// Produces the JSON text that SaveContent writes into the template attributes field, or an
    /// empty string to skip that write.
    /// </summary>
    private string SerializeTemplateAttributes(Document template)
    {
        // This covers both a null TemplateData and an empty attribute list, so both give an empty
        // string.
        if (template.TemplateData?.Attributes.Any() != true)
        {
            return string.Empty;
        }
        // Only attributes with primitive value types are kept. If all are filtered out, the result
        // is "[]", which is not empty, so SaveContent still writes it.
        var filteredAttributes = template.TemplateData.Attributes
            .Where(templateAttribute => templateAttribute.ValueType.IsPrimitiveType());
        var attributes = filteredAttributes
            .Select(TechReportTemplateAttributeDto.Create)
            .ToList();
        return JsonSerializer.Serialize(attributes);
    }
}
