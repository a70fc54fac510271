// Stand-in for the maker's outside report engine (namespace Welletec.Reports.Environment): the tree
// of data objects.

using System.Collections;
using Welletec.Reports.Builder;

namespace Welletec.Reports.Environment;

/// <summary>
/// A tree of data objects under a root object of class "root"; enumerates every object but the root,
/// parents before their children.
/// </summary>
public class ProcessableObjectTree : IEnumerable<ProcessableObject>
{
    public ProcessableObjectTree()
    {
        Root = new ProcessableObject("root", this);
    }

    public ProcessableObject Root { get; }

    public ProcessableObjectTreeMetadata Metadata { get; } = new();

    /// <summary>
    /// Finds the objects with the id.
    /// </summary>
    public IEnumerable<ProcessableObject> Find(string id) =>
        Guid.TryParse(id, out var guid) ? this.Where(item => item.Id == guid) : [];

    /// <summary>
    /// Finds the objects that are instances of a class or of a filter (see <see cref="ProcessableObjectTreeMetadata"/>).
    /// </summary>
    public IEnumerable<ProcessableObject> FindInstancesOf(string className) => this.Where(item => item.IsInstanceOf(className));

    public IEnumerator<ProcessableObject> GetEnumerator() => Descendants(Root).GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    private static IEnumerable<ProcessableObject> Descendants(ProcessableObject parent)
    {
        foreach (var child in parent.Children)
        {
            yield return child;
            foreach (var descendant in Descendants(child))
                yield return descendant;
        }
    }
}

/// <summary>
/// Classes (a class name to the names of it and the classes derived from it) and filters (a filter
/// name to the class names it takes).
/// </summary>
public class ProcessableObjectTreeMetadata
{
    public Dictionary<string, HashSet<string>> Classes { get; } = [];

    public Dictionary<string, HashSet<string>> ClassesFilters { get; } = [];

    internal bool IsInstanceOf(string objectClass, string className) =>
        IsClassInstanceOf(objectClass, className)
        || (ClassesFilters.TryGetValue(className, out var filterClasses) && filterClasses.Any(item => IsClassInstanceOf(objectClass, item)));

    private bool IsClassInstanceOf(string objectClass, string className) =>
        objectClass == className || (Classes.TryGetValue(className, out var classes) && classes.Contains(objectClass));
}
