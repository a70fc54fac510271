// Stand-in for the maker's outside report engine (namespace Welletec.Reports.Builder): the
// essentials of a documentation package, kept as JSON.

using System.Text.Json;
using System.Text.Json.Serialization;

namespace Welletec.Reports.Builder;

/// <summary>
/// The pages of a built package: which template and object each came from, its numbers and status.
/// </summary>
public class ComplectEssentials
{
    public List<PageEssentials> Pages { get; set; } = [];

    public static ComplectEssentials Parse(Stream stream) => JsonSerializer.Deserialize<ComplectEssentials>(stream);

    public void Save(Stream stream) => JsonSerializer.Serialize(stream, this);
}

/// <summary>
/// One page of a package. <see cref="Id"/> stays the same from release to release while the page
/// comes from the same template page and object.
/// </summary>
public class PageEssentials
{
    public string Id { get; set; }

    public Guid TemplateId { get; set; }

    public string TemplateName { get; set; }

    public bool IsOperational { get; set; }

    /// <summary>
    /// The source id of the page's object.
    /// </summary>
    public string MainObjectId { get; set; }

    /// <summary>
    /// False for a page that is reissued (replaced by a new page) in the next release.
    /// </summary>
    public bool IsActive { get; set; } = true;

    /// <summary>
    /// The document (template and object) whose changes list counts the page.
    /// </summary>
    public string ChangesListId { get; set; }

    public string PageNumber { get; set; }

    public string PageThroughNumber { get; set; }

    public PageStatus Status { get; set; }

    [JsonInclude]
    internal int TemplatePageIndex { get; set; }

    [JsonInclude]
    internal string Hash { get; set; }
}

/// <summary>
/// The status of a page against the last release.
/// </summary>
public enum PageStatus
{
    New,
    Changed,
    Unchanged,
    /// <summary>
    /// A page of a meta template, which is no document of the package.
    /// </summary>
    Other
}
