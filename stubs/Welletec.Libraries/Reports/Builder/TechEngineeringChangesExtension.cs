// Stand-in for the maker's outside report engine (namespace Welletec.Reports.Builder): the build
// extension that keeps track of the pages of a package from release to release.

using System.Security.Cryptography;
using System.Text;

namespace Welletec.Reports.Builder;

/// <summary>
/// The extensions of a build.
/// </summary>
public class ReportBuilderExtensions
{
    public TechEngineeringChangesExtension TechEngineeringChangesExtension { get; } = new();
}

/// <summary>
/// Gives the built pages their essentials: a page made again from the same template page and object
/// as an active page of the last release keeps that page's id and is Unchanged or Changed (by its
/// content); any other page is New. Also gives documents their designations.
/// </summary>
public class TechEngineeringChangesExtension
{
    private readonly List<PageEssentials> _Pages = [];
    private ComplectEssentials _PreviousEssentials;
    private ComplectDesignationData _Designations;

    /// <summary>
    /// The essentials of the pages built so far.
    /// </summary>
    public ComplectEssentials GatherEssentials() => new() { Pages = [.. _Pages] };

    internal string ComplectDesignation => _Designations?.Designation ?? string.Empty;

    internal void Initialize(ExtensionsContext context)
    {
        _Pages.Clear();
        _PreviousEssentials = context?.PreviousEssentialsData is { Length: > 0 } essentials
            ? ComplectEssentials.Parse(new MemoryStream(essentials))
            : null;
        _Designations = context?.DocumentDesignations is { Length: > 0 } designations
            ? ComplectDesignationData.Parse(new MemoryStream(designations))
            : null;
    }

    /// <summary>
    /// The designation given to the document of the template for the object, or null.
    /// </summary>
    internal string GetDesignation(Document template, string sourceId)
    {
        var objectId = ReportBuilderIdConverter.ConvertLoodsmanIdToGuid(ReportBuilderIdConverter.ConvertSourceIdToLoodsmanId(sourceId));
        return _Designations?.DocumentsDesignations.FirstOrDefault(item =>
            (item.TemplateId == template.Id || item.TemplateName == template.Description.Name) && item.SourceObjectId == objectId)?.Designation;
    }

    /// <summary>
    /// Records a numbered built page and gives it the attribute PageEssentialsId.
    /// </summary>
    internal void AddPage(Document template, int templatePageIndex, Page page, string changesListId)
    {
        var mainObjectId = page.Attributes.GetDataSourceId();
        var hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(string.Join("\n",
            page.Elements.Select(element => element.Text).Prepend(page.Attributes["doc_code"]?.Value as string)))));
        var previous = _PreviousEssentials?.Pages.FirstOrDefault(item => item.IsActive
            && (item.TemplateId == template.Id || item.TemplateName == template.Description.Name)
            && item.MainObjectId == mainObjectId && item.TemplatePageIndex == templatePageIndex);
        var essentials = new PageEssentials
        {
            Id = previous?.Id ?? Guid.NewGuid().ToString(),
            TemplateId = template.Id,
            TemplateName = template.Description.Name,
            IsOperational = template.Description.Attributes["IsOperational"]?.Value is true,
            MainObjectId = mainObjectId,
            ChangesListId = changesListId,
            PageNumber = page.Attributes["PageNumber"]?.Value as string,
            PageThroughNumber = page.Attributes["PageThroughNumber"]?.Value as string,
            Status = template.Description.Attributes["IsMetaTemplate"]?.Value is true ? PageStatus.Other
                : previous == null ? PageStatus.New
                : previous.Hash == hash ? PageStatus.Unchanged
                : PageStatus.Changed,
            TemplatePageIndex = templatePageIndex,
            Hash = hash
        };
        page.Attributes.SetString("PageEssentialsId", essentials.Id);
        _Pages.Add(essentials);
    }
}
