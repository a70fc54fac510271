// Stand-in for the maker's outside report engine (namespace Welletec.Reports.Builder): the build of
// reports from templates and a data source.

using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using Welletec.ComplexValues;
using Welletec.Pdf;
using Welletec.Reports.Environment;

namespace Welletec.Reports.Builder;

/// <summary>
/// Builds reports. A template gives a report for each object of its data-source class (for the main
/// object, the first object under the root, when it names no class), save the objects whose
/// "unused_reports" hold the template's id; with operational page numbering an operational template
/// gives one report for all its objects. A report has every template page for each of its objects;
/// in the page texts each field reference {Owner.Name} is replaced by a value: Owner is Object (the
/// page's object, also when only {Name} is written), Parent, Template (the template's attributes) or a
/// class name (the page's object or its nearest ancestor of that class, else the first such object);
/// Name is an attribute, or the object's name. An output area repeats its text for each child of the
/// page's object. Pages are numbered, get their essentials, and with a package requested all reports
/// are joined into <see cref="CombinedReport"/>.
/// </summary>
public class ReportBuilder : IDisposable
{
    private static readonly Regex _FieldReference = new(@"\{(?<reference>[^{}]+)\}", RegexOptions.Compiled);

    private static readonly JsonSerializerOptions _BookmarksJsonOptions = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    private readonly List<Document> _Templates = [];
    private readonly List<Document> _Reports = [];
    // The template and template page index each built page comes from.
    private readonly Dictionary<Page, (Document Template, int Index)> _PageSources = [];
    private readonly HashSet<(Guid, string)> _UnresolvedReferences = [];

    public Logger Logger { get; } = new();

    public ReportBuilderConfiguration Configuration { get; private set; } = new();

    public ReportBuilderParameters Parameters { get; private set; } = new();

    public IReadOnlyList<Document> Templates => _Templates;

    public DataSource DataSource { get; private set; } = new();

    public IReadOnlyList<Document> Reports => _Reports;

    public Document CombinedReport { get; private set; }

    public ReportBuilderExtensions Extensions { get; } = new();

    public async Task StartBuildAsync(IReportBuilderDataProviderAsync provider, CancellationToken cancellationToken)
    {
        Configuration = await provider.GetConfiguration(Logger, cancellationToken);
        Parameters = await provider.GetParameters(Logger, cancellationToken);
        _Templates.AddRange(await provider.GetTemplates(Logger, cancellationToken));
        DataSource = await provider.GetDataSource(Logger, cancellationToken);
        Extensions.TechEngineeringChangesExtension.Initialize(await provider.GetExtensionsContext(Logger, cancellationToken));
        Logger.Info($"Формирование отчетов начато: шаблонов {_Templates.Count}, объектов данных {DataSource.ObjectsTree.Count()}.");

        foreach (var template in _Templates)
        {
            cancellationToken.ThrowIfCancellationRequested();
            try
            {
                BuildReports(template);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                Logger.Error($"Отчеты по шаблону \"{template.Description.Name}\" не сформированы.", ex.Message);
            }
        }
        NumberPages();
        if (Parameters.GeneratePackage && _Reports.Count > 0)
            CombinedReport = Combine();
        Logger.Info($"Формирование отчетов завершено: отчетов {_Reports.Count}, страниц {_PageSources.Count}.");
    }

    public void Dispose()
    {
        foreach (var document in _Templates.Concat(_Reports))
            document.Dispose();
    }

    private void BuildReports(Document template)
    {
        var objects = GetDataObjects(template)
            .Where(item => item.Attributes["unused_reports"]?.Value?.ToString().Contains(template.Id.ToString(), StringComparison.OrdinalIgnoreCase) != true)
            .ToList();
        if (objects.Count == 0 || template.Pages.Count == 0)
        {
            Logger.Warn($"Для шаблона \"{template.Description.Name}\" нет страниц или данных.");
            return;
        }
        var isOperational = template.Description.Attributes["IsOperational"]?.Value is true;
        var groups = Parameters.OperationalPagesNumeration && isOperational ? [objects] : objects.Select(item => new List<ProcessableObject> { item });
        foreach (var group in groups)
            _Reports.Add(BuildReport(template, group));
    }

    private IEnumerable<ProcessableObject> GetDataObjects(Document template)
    {
        var className = template.TemplateData?.DataSourceClass;
        if (!string.IsNullOrEmpty(className))
            return DataSource.ObjectsTree.FindInstancesOf(className);
        var mainObject = DataSource.ObjectsTree.Root.Children.FirstOrDefault();
        return mainObject == null ? [] : [mainObject];
    }

    private Document BuildReport(Document template, List<ProcessableObject> objects)
    {
        var report = new Document { Id = Guid.NewGuid() };
        report.Description.Name = template.Description.Name;
        foreach (var attribute in template.Description.Attributes)
            report.Description.Attributes.Add(attribute.Copy());
        var bookmarks = new List<PdfBookmark>();
        foreach (var item in objects)
        {
            bookmarks.Add(new PdfBookmark { Title = item.Name, PageIndex = report.Pages.Count });
            var designation = Extensions.TechEngineeringChangesExtension.GetDesignation(template, item.SourceId);
            for (var index = 0; index < template.Pages.Count; index++)
            {
                var page = FillPage(template, template.Pages[index], item, designation);
                report.Pages.Add(page);
                _PageSources.Add(page, (template, index));
            }
        }
        report.Description.Attributes.SetString("Bookmarks", JsonSerializer.Serialize(bookmarks, _BookmarksJsonOptions));
        return report;
    }

    private Page FillPage(Document template, Page source, ProcessableObject item, string designation)
    {
        var page = new Page();
        foreach (var attribute in source.Attributes)
        {
            var copy = attribute.Copy();
            if (copy.Value is string text)
                copy.Value = Fill(text, template, item);
            page.Attributes.Add(copy);
        }
        page.Attributes.SetString("TemplateId", template.Id.ToString());
        page.Attributes.SetString("TemplateName", template.Description.Name);
        page.Attributes.SetString("DataSourceId", item.SourceId ?? string.Empty);
        page.Attributes.SetString("DataSourceName", item.Name ?? string.Empty);
        if (designation != null)
            page.Attributes.SetString("doc_code", designation);
        foreach (var element in source.Elements)
        {
            var copy = element.Copy(element.Id);
            copy.Text = element is OutputArea
                ? string.Join("\n", GetRows(template, element, item).Select(row => Fill(element.Text, template, row)))
                : Fill(element.Text, template, item);
            page.Elements.Add(copy);
        }
        return page;
    }

    private static IEnumerable<ProcessableObject> GetRows(Document template, Element area, ProcessableObject item)
    {
        var model = template.TemplateData?.OutputModels.FirstOrDefault(outputModel => outputModel.OutputAreas.Contains(area.Id));
        return string.IsNullOrEmpty(model?.Class) ? item.Children : item.Children.FindInstancesOf(model.Class);
    }

    private string Fill(string text, Document template, ProcessableObject item) =>
        string.IsNullOrEmpty(text) ? text : _FieldReference.Replace(text, match => Resolve(match.Groups["reference"].Value, template, item));

    private string Resolve(string reference, Document template, ProcessableObject item)
    {
        var dot = reference.IndexOf('.');
        var owner = dot < 0 ? "Object" : reference[..dot];
        var name = reference[(dot + 1)..];
        if (owner == "Template")
        {
            var attribute = template.TemplateData?.Attributes[name];
            if (attribute != null)
                return attribute.FormatValue(CultureInfo.CurrentCulture);
        }
        else
        {
            var source = owner switch
            {
                "Object" => item,
                "Parent" => item.Parent,
                _ => FindRelated(item, owner)
            };
            var attribute = source?.Attributes[name];
            if (attribute != null)
                return Format(attribute.Value);
            if (source != null && name == "Name")
                return source.Name ?? string.Empty;
        }
        if (_UnresolvedReferences.Add((template.Id, reference)))
            Logger.Warn($"Поле {{{reference}}} шаблона \"{template.Description.Name}\" не найдено в данных.");
        return string.Empty;
    }

    private ProcessableObject FindRelated(ProcessableObject item, string className)
    {
        for (var current = item; current != null; current = current.Parent)
            if (current.IsInstanceOf(className))
                return current;
        return DataSource.ObjectsTree.FindInstancesOf(className).FirstOrDefault();
    }

    private string Format(ComplexValue value) => value switch
    {
        null or { IsEmpty: true } => string.Empty,
        DoubleValue number => number.Value.ToString(CultureInfo.CurrentCulture),
        FileValue file => DataSource.ExternalFiles.TryGetValue(file.LinkedFileId, out var path) ? Path.GetFileName(path) : string.Empty,
        _ => value.ToString()
    };

    private void NumberPages()
    {
        var throughNumber = Parameters.EndToEndNumberingStart > 0 ? Parameters.EndToEndNumberingStart : 1;
        foreach (var report in _Reports)
        {
            var (firstTemplate, _) = _PageSources[report.Pages[0]];
            var changesListId = $"{firstTemplate.Id:N}:{report.Pages[0].Attributes.GetDataSourceId()}";
            for (var index = 0; index < report.Pages.Count; index++)
            {
                var page = report.Pages[index];
                page.Attributes.SetString("PageNumber", (index + 1).ToString(CultureInfo.InvariantCulture));
                page.Attributes.SetString("PageThroughNumber", Parameters.EndToEndNumbering ? (throughNumber++).ToString(CultureInfo.InvariantCulture) : string.Empty);
                var (template, templatePageIndex) = _PageSources[page];
                Extensions.TechEngineeringChangesExtension.AddPage(template, templatePageIndex, page, changesListId);
            }
        }
    }

    private Document Combine()
    {
        var combined = new Document { Id = Guid.NewGuid() };
        combined.Description.Name = Extensions.TechEngineeringChangesExtension.ComplectDesignation;
        var bookmarks = new List<PdfBookmark>();
        foreach (var report in _Reports)
        {
            bookmarks.Add(new PdfBookmark { Title = $"{report.Description.Name} {report.Pages[0].GetMainObjectName()}".Trim(), PageIndex = combined.Pages.Count });
            combined.Pages.AddRange(report.Pages);
        }
        combined.Description.Attributes.SetString("Bookmarks", JsonSerializer.Serialize(bookmarks, _BookmarksJsonOptions));
        return combined;
    }
}
