// Stand-in for the maker's outside report engine (namespace Welletec.Reports.Builder): the
// designations of a package and its documents, kept as JSON.

using System.Text.Json;

namespace Welletec.Reports.Builder;

/// <summary>
/// The designation of a package and those of its documents.
/// </summary>
public class ComplectDesignationData
{
    public string Designation { get; set; }

    public List<DocumentDesignationData> DocumentsDesignations { get; set; } = [];

    public void Save(Stream stream) => JsonSerializer.Serialize(stream, this);

    internal static ComplectDesignationData Parse(Stream stream) => JsonSerializer.Deserialize<ComplectDesignationData>(stream);
}

/// <summary>
/// The designation of the document built from a template for an object (by its id as a Guid, see
/// <see cref="ReportBuilderIdConverter.ConvertLoodsmanIdToGuid"/>).
/// </summary>
public class DocumentDesignationData
{
    public Guid TemplateId { get; set; }

    public string TemplateName { get; set; }

    public Guid SourceObjectId { get; set; }

    public string Designation { get; set; }

    public string Type { get; set; }
}
