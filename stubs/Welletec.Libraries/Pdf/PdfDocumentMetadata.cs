// Stand-in for the maker's outside PDF library (namespace Welletec.Pdf): what a PDF export adds
// besides the pages.

namespace Welletec.Pdf;

/// <summary>
/// Metadata of an exported PDF document.
/// </summary>
public class PdfDocumentMetadata
{
    /// <summary>
    /// Gets new metadata with no bookmarks (a new instance each time, so callers may change it).
    /// </summary>
    public static PdfDocumentMetadata Default => new();

    public List<PdfBookmark> Bookmarks { get; set; } = [];
}

/// <summary>
/// A bookmark of a PDF document: its title and the index of the document page it leads to.
/// </summary>
public class PdfBookmark
{
    public string Title { get; set; }

    public int PageIndex { get; set; }
}
