// Stand-in for the maker's outside library that describes the product's environment (namespace Welletec).

namespace Welletec;

/// <summary>
/// Facts about the product's environment.
/// </summary>
public static class VerticalEnvironment
{
    /// <summary>
    /// Gets the identifier of the application under which its profiles are kept.
    /// </summary>
    public static Guid ApplicationId { get; } = new("b360075c-9cc2-4e71-b1ae-ca32728d4fda");

    /// <summary>
    /// Gets the folder for temporary files ("Welletec/Vertical" in the system's temporary folder);
    /// the folder is created if missing.
    /// </summary>
    public static string TemporaryPath
    {
        get
        {
            var path = Path.Combine(Path.GetTempPath(), "Welletec", "Vertical");
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
