// Stand-in for the maker's outside report engine (namespace Welletec.Reports.Environment): the data
// a build fills templates from.

using System.Collections.Concurrent;

namespace Welletec.Reports.Environment;

/// <summary>
/// The objects tree and the external files (by the id a file value links to, the file's path).
/// </summary>
public class DataSource
{
    public ProcessableObjectTree ObjectsTree { get; } = new();

    public IDictionary<Guid, string> ExternalFiles { get; } = new ConcurrentDictionary<Guid, string>();
}
