// Stand-in for the maker's outside library Welletec.IO (zip archive helpers).

using System.IO.Compression;

namespace Welletec.IO;

/// <summary>
/// Helpers for zip archives.
/// </summary>
public static class ZipArchiveExtensions
{
    /// <summary>
    /// Returns a view of the folder <paramref name="path"/> of the archive.
    /// </summary>
    public static ZipArchiveDirectory GetDirectory(this ZipArchive archive, string path) => new(archive, path);

    /// <summary>
    /// Reads the whole entry into memory and returns a seekable stream positioned at its start.
    /// </summary>
    public static Stream OpenBuffered(this ZipArchiveEntry entry)
    {
        var buffer = new MemoryStream();
        using (var stream = entry.Open())
        {
            stream.CopyTo(buffer);
        }

        buffer.Position = 0;
        return buffer;
    }
}

/// <summary>
/// A folder of a zip archive (entries whose names start with the folder path and "/").
/// </summary>
public class ZipArchiveDirectory
{
    private readonly ZipArchive _Archive;
    private readonly string _Path;

    public ZipArchiveDirectory(ZipArchive archive, string path)
    {
        _Archive = archive;
        _Path = path.Trim('/');
    }

    /// <summary>
    /// Returns the entry <paramref name="name"/> of the folder, or null.
    /// </summary>
    public ZipArchiveEntry GetEntry(string name) => _Archive.GetEntry($"{_Path}/{name}");
}
