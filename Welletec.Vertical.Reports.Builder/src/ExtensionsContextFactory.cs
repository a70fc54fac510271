/*
 * Builds an ExtensionsContext from data left by an earlier build of the documents package. Create
 * reads and parses the previous essentials once. It then marks pages of reissued templates
 * inactive on that parsed object, serializes it, and adds template info and document designations
 * to the context. The page flags are changed in place, so reissue handling has to run before the
 * essentials are saved. A missing package, an empty attribute or unparseable data all give null
 * essentials, and the steps that use them then add nothing.
 */
using Welletec.Reports.Builder;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Welletec.ComplexValues;
using Welletec.Reports;
using Welletec.Vertical.Core;

namespace Welletec.Vertical.Reports.Builder
{
  internal class ExtensionsContextFactory
  {
    private readonly ReportBuilderContext _Context;
    private readonly ReportBuilderDataProvider _DataProvider;

    /// <summary>
    /// Both fields are marked as tech constants and are read by the methods below only after the
    /// constructor has passed this instance to FillConstantFieldsValues.
    /// </summary>
    [TechConstant] private readonly string _REPORTS_ESSENTIALS_ATTR = string.Empty;
    [TechConstant] private readonly string _REPORTS_ACTIVE_CHANGE_STATES = string.Empty;

    public ExtensionsContextFactory(ReportBuilderDataProvider dataProvider)
    {
      _DataProvider = dataProvider;
      _Context = dataProvider.Context;

      TechConstantEnumerationExtensions.FillConstantFieldsValues(_Context.Repository.Model.Constants, this);
    }

    public async Task<ExtensionsContext> Create(CancellationToken cancellationToken)
    {
      var extensionsContext = new ExtensionsContext();

      var previousEssentials = await GetPreviousEssentials(cancellationToken);
      // Must run before AddPreviousEssentials: it sets IsActive on the parsed pages, and the
      // serialized copy has to carry those changes.
      await ProvideReissuedPages(previousEssentials);

      await AddPreviousEssentials(extensionsContext, previousEssentials);
      await AddPreviousEssentialsTemplatesInfo(extensionsContext, previousEssentials, cancellationToken);
      await AddDocumentDesignations(extensionsContext);

      return extensionsContext;
    }

    private static async Task AddPreviousEssentials(ExtensionsContext extensionsContext, ComplectEssentials? previousEssentials)
    {
      if (previousEssentials is null)
        return;

      await using var stream = new MemoryStream();
      previousEssentials.Save(stream);
      extensionsContext.PreviousEssentialsData = stream.ToArray();
    }

    private async Task<byte[]> GetPreviousEssentialsData(CancellationToken cancellationToken)
    {
      if (_Context.DocumentsPackage is null)
        return Array.Empty<byte>();
      // The setting is a semicolon-separated list of state names; for example "A; B" becomes ["A",
      // "B"] after trimming, so spaces around separators do not matter.
      var activeStates = _REPORTS_ACTIVE_CHANGE_STATES.Split(';').Select(state => state.Trim()).ToList();
      // Если текущая версия пакетов в актуальном состоянии, то все равно берем прошлую версию
      if (activeStates.Contains(_Context.DocumentsPackage.State.Name))
      {
        var previousVersion = await _Context.DocumentsPackage.GetParentVersion(cancellationToken);
        // The parent counts only if it is outside the active states; when it is missing or also
        // active, there is no earlier build to reuse and empty data is returned.
        if (previousVersion is not null && !activeStates.Contains(previousVersion.State.Name))
          return await GetEssentialsData(previousVersion, cancellationToken);
        else
          return Array.Empty<byte>();
      }
      // A package that is not in any active state supplies its own stored essentials.
      return await GetEssentialsData(_Context.DocumentsPackage, cancellationToken);      
    }

    private async Task<byte[]> GetEssentialsData(ITechObject? documentsPackage, CancellationToken cancellationToken)
    {
      BinaryValue? value;
      // Succeeds only when the package exists and its attribute holds a non-empty BinaryValue; the
      // raw bytes are then returned as stored.
      if (documentsPackage is not null 
        && await documentsPackage.Attributes.GetByName(_REPORTS_ESSENTIALS_ATTR, cancellationToken) is { Value: BinaryValue { IsEmpty: false } } attr
        && (value = attr.Value as BinaryValue) is not null)
      {
        return value.Value;
      }
      return Array.Empty<byte>();
    }

    private async Task<ComplectEssentials?> GetPreviousEssentials(CancellationToken cancellationToken)
    {
      var data = await GetPreviousEssentialsData(cancellationToken);

      // Empty data means there is nothing to parse, and a parse failure is swallowed, so callers
      // see null in both cases.
      if (data is null || data.Length is 0)
        return null;

      try
      {
        using var stream = new MemoryStream(data);
        return ComplectEssentials.Parse(stream);
      }
      catch { return null; }
    }

    private Task ProvideReissuedPages(ComplectEssentials? previousEssentials)
    {
      if (previousEssentials is null)
        return Task.CompletedTask;

      foreach (var templateLink in _Context.Parameters.Templates)
      {
        if (templateLink.IsReissued)
        {
          // A page belongs to the template if either its id or its name matches; both are not
          // required.
          var essentialsPages = previousEssentials.Pages.Where(item => item.TemplateId == templateLink.Key || item.TemplateName == templateLink.Name).ToList();
          if (essentialsPages.Count is 0)
            continue;

          // With no listed operations, or when the first matched page is not operational, every
          // matched page is deactivated; only the first page is checked for that flag.
          if (templateLink.ReissuedOperations.Count == 0
              || !essentialsPages[0].IsOperational)
          {
            foreach (var pageEssentials in essentialsPages)
              pageEssentials.IsActive = false;
            continue;
          }

          // Otherwise only pages whose MainObjectId equals one of the converted operation ids are
          // deactivated, and pages for other operations stay active.
          foreach (var pageEssentials in templateLink.ReissuedOperations.Select(ReportBuilderIdConverter.ConvertLoodsmanIdToSourceId)
                     .SelectMany(sourceId => essentialsPages.Where(item => item.MainObjectId == sourceId)))
          {
            pageEssentials.IsActive = false;
          }
        }
      }
      // All the work is synchronous, so an already completed task is returned.
      return Task.CompletedTask;
    }

    private async Task AddDocumentDesignations(ExtensionsContext extensionsContext)
    {
      var list = _Context.Parameters.Designations.ToList();

      if (list.Count == 0)
        return;

      var name = _Context.DocumentsPackage?.Name ?? string.Empty;

      // A package name that parses as a GUID is not used as a designation; the complect
      // designation is left empty instead, as it is when there is no package.
      if (Guid.TryParse(name, out _))
      {
        name = string.Empty;
      }

      var complectDesignationData = new ComplectDesignationData()
      {
        Designation = name
      };
      
      foreach (var item in list)
      {
        // Each entry's family id is converted to a GUID before it is stored as the source object
        // id.
        var id = ReportBuilderIdConverter.ConvertLoodsmanIdToGuid(item.MainObjectFamilyId);
        var designationData = new DocumentDesignationData()
        {
          TemplateId = item.TemplateKey,
          TemplateName = item.TemplateName,
          SourceObjectId = id,
          Designation = item.DocumentDesignation,
          Type = string.Empty
        };
        complectDesignationData.DocumentsDesignations.Add(designationData);
      }

      await using var stream = new MemoryStream();
      complectDesignationData.Save(stream);
      extensionsContext.DocumentDesignations = stream.ToArray();
    }

    private async Task AddPreviousEssentialsTemplatesInfo(ExtensionsContext extensionsContext, ComplectEssentials? previousEssentials, CancellationToken cancellationToken)
    {
      if (previousEssentials is null)
        return;

      var processedTemplateIds = new HashSet<Guid>();
      var templatesLibrary = new TemplatesLibrary(_Context.Repository.DocumentationManager.TemplatesRepository);
      
      foreach (var page in previousEssentials.Pages)
      {
        // HashSet.Add returns false for an id already seen, so several pages of one template yield
        // a single TemplateInfo.
        if (!processedTemplateIds.Add(page.TemplateId))
          continue;
        
        var isFromRepository = false;
        // Templates already held by the data provider are tried first, by id or name; the library
        // is queried only when none matches.
        var template = _DataProvider.Templates.FirstOrDefault(item => item.Id == page.TemplateId || item.Description.Name.Equals(page.TemplateName));
        if (template is null)
        {
          try
          {
            template = await templatesLibrary.GetTemplate(page.TemplateId, page.TemplateName, cancellationToken);
          }
          catch
          {
            // A failed lookup is treated like a missing template, so its pages get no
            // TemplateInfo.
            template = null;
          }
          isFromRepository = true;
        }
        if (template is not null)
        {
          // IsMetaTemplate is true only for a BooleanAttribute holding true; a missing Type
          // attribute or value gives an empty string.
          var templateInfo = new TemplateInfo()
          {
            Id = page.TemplateId,
            Name = page.TemplateName,
            IsMetaTemplate = template.Description.Attributes["IsMetaTemplate"] is BooleanAttribute { Value: bool isMetaTemplate } && isMetaTemplate,
            Type =  template.Description.Attributes["Type"]?.Value?.ToString() ?? string.Empty,
          };
          extensionsContext.PreviousEssentialsTemplatesInfo.Add(templateInfo);
          // Only templates loaded here from the library are disposed; those taken from the data
          // provider are left to it.
          if (isFromRepository)
            template.Dispose();
        }
      }
    }
  }
}
