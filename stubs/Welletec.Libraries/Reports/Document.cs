// Stand-in for the maker's outside report engine (namespace Welletec.Reports): the report
// document, a template or a built report, kept in a JSON file of its own (see DocumentFormat).

using Welletec.Pdf;

namespace Welletec.Reports;

/// <summary>
/// A report document: id, description and pages. A template also has <see cref="TemplateData"/>.
/// </summary>
public class Document : IDisposable
{
    public Guid Id { get; internal set; }

    public DocumentDescription Description { get; } = new();

    public DocumentTemplateData TemplateData { get; internal set; }

    public List<Page> Pages { get; } = [];

    /// <summary>
    /// Reads a document from the whole stream (from its start where the stream can seek).
    /// </summary>
    public static Document Load(Stream stream) => DocumentFormat.Read(stream);

    /// <summary>
    /// Reads a document and gives it the id of the configuration (when set) and its name when the
    /// document has none.
    /// </summary>
    public static Document Load(Stream stream, DocumentLoadConfig config)
    {
        var document = DocumentFormat.Read(stream);
        if (config.Id != Guid.Empty)
            document.Id = config.Id;
        if (string.IsNullOrEmpty(document.Description.Name))
            document.Description.Name = config.Name ?? string.Empty;
        return document;
    }

    public void Save(Stream stream) => DocumentFormat.Write(this, stream);

    /// <summary>
    /// Writes the pages as a PDF document with the bookmarks of the metadata.
    /// </summary>
    public void ToPdf(Stream stream, ImageOptions options, PdfDocumentMetadata metadata) =>
        DocumentPdfWriter.Write(this, stream, options, metadata);

    public void Dispose()
    {
        // The document holds nothing that needs releasing.
    }
}

/// <summary>
/// The name and attributes (Type, Code, Caption, IsOperational, Bookmarks...) of a document.
/// </summary>
public class DocumentDescription
{
    public string Name { get; set; } = string.Empty;

    public AttributeCollection Attributes { get; } = new();
}

/// <summary>
/// What makes a document a template: its attributes (set from the template link), the class of the
/// objects each report is built for (empty: the main object), and its output models.
/// </summary>
public class DocumentTemplateData
{
    public string DataSourceClass { get; set; } = string.Empty;

    public AttributeCollection Attributes { get; } = new();

    public List<OutputModel> OutputModels { get; } = [];
}

/// <summary>
/// Output areas (element ids) that list the children of one class.
/// </summary>
public class OutputModel
{
    public string Class { get; set; } = string.Empty;

    public List<Guid> OutputAreas { get; } = [];
}

/// <summary>
/// The id and name a loaded template is known by.
/// </summary>
public class DocumentLoadConfig
{
    public Guid Id { get; set; }

    public string Name { get; set; }
}

/// <summary>
/// Export options of a document's images.
/// </summary>
public class ImageOptions
{
    public int Dpi { get; set; } = 300;

    public bool UseBlackWhiteColor { get; set; }
}
