/*
 * Wraps an entry's opened stream in a BufferedStream; disposing the wrapper also disposes the
 * entry stream.
 */
using System.IO.Compression;

namespace Welletec.Vertical.Core;

public static class ZipArchiveEntryExtensions
{
    public static BufferedStream OpenBuffered(this ZipArchiveEntry entry) => new(entry.Open());
}
