/*
 * Converts a TechModelDto to and from a zip archive, held either in a byte array or in a caller's
 * stream. The byte-array overloads wrap a MemoryStream and delegate to the stream overloads. Those
 * check the stream's capabilities, rewind it, open a ZipArchive on it and let ZipFileReaderWriter
 * write or read the model.
 */
using System;
using System.IO;
using System.IO.Compression;
using Welletec.Vertical.Core.DataModels;
using Welletec.Vertical.Core.IO;

namespace Welletec.Vertical.Core;

public static class TechModelBinarySerializer
{
    public static byte[] Serialize(TechModelDto model)
    {
        using var stream = new MemoryStream();

        Serialize(stream, model);

        // The archive is disposed when the inner Serialize returns, which completes the zip;
        // ToArray still works on a closed MemoryStream.
        return stream.ToArray();
    }

    public static void Serialize(Stream stream, TechModelDto model)
    {
        if (!stream.CanWrite)
        {
            throw new ArgumentException(Resources.StreamIsNotAvailableForWriting);
        }

        if (!stream.CanSeek)
        {
            throw new ArgumentException(Resources.StreamIsNotAvailableForSeeking);
        }

        // Rewinding and truncating discards any earlier content, so the archive starts at offset
        // zero.
        stream.Seek(0, SeekOrigin.Begin);
        stream.SetLength(0);

        // Without leaveOpen, disposing the archive at method end also closes the caller's stream.
        using var archive = new ZipArchive(stream, ZipArchiveMode.Create);
        using var readerWriter = new ZipFileReaderWriter(archive);

        readerWriter.WriteModel(model);
    }

    public static TechModelDto Deserialize(byte[] data)
    {
        using var stream = new MemoryStream(data);

        return Deserialize(stream);
    }

    public static TechModelDto Deserialize(Stream stream)
    {
        if (!stream.CanRead)
        {
            throw new ArgumentException(Resources.StreamIsNotAvailableForReading);
        }

        if (!stream.CanSeek)
        {
            throw new ArgumentException(Resources.StreamIsNotAvailableForSeeking);
        }

        // Reading always starts at offset zero, whatever the stream's current position.
        stream.Seek(0, SeekOrigin.Begin);

        using var archive = new ZipArchive(stream, ZipArchiveMode.Read);
        using var readerWriter = new ZipFileReaderWriter(archive);

        return readerWriter.ReadModel();
    }
}
