// Stand-in for the maker's outside report engine (namespace Welletec.Reports.Builder): what the
// build extensions start from.

namespace Welletec.Reports.Builder;

/// <summary>
/// The essentials of the last release (<see cref="ComplectEssentials"/> as saved), the document
/// designations (<see cref="ComplectDesignationData"/> as saved) and the templates of the last
/// release.
/// </summary>
public class ExtensionsContext
{
    public byte[] PreviousEssentialsData { get; set; }

    public byte[] DocumentDesignations { get; set; }

    public List<TemplateInfo> PreviousEssentialsTemplatesInfo { get; } = [];
}

/// <summary>
/// A template of the last release.
/// </summary>
public class TemplateInfo
{
    public Guid Id { get; set; }

    public string Name { get; set; }

    public bool IsMetaTemplate { get; set; }

    public string Type { get; set; }
}
