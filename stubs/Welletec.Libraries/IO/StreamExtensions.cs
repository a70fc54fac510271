// Stand-in for the maker's outside library Welletec.IO (binary stream reading and writing).

using System.Buffers.Binary;
using System.Text;

namespace Welletec.IO;

/// <summary>
/// Reads and writes numbers little-endian and strings as an Int32 byte count followed by the
/// UTF-8 bytes; a null string is written as the count -1 and read back as null. Byte arrays are
/// written with the stream's own Write.
/// </summary>
public static class StreamExtensions
{
    /// <summary>
    /// Reads exactly <paramref name="count"/> bytes; throws <see cref="EndOfStreamException"/> if
    /// the stream ends first.
    /// </summary>
    public static byte[] ReadBytes(this Stream stream, int count)
    {
        var buffer = new byte[count];
        stream.ReadExactly(buffer);
        return buffer;
    }

    public static int ReadInt32(this Stream stream) => BinaryPrimitives.ReadInt32LittleEndian(stream.ReadBytes(4));

    public static uint ReadUInt32(this Stream stream) => BinaryPrimitives.ReadUInt32LittleEndian(stream.ReadBytes(4));

    public static short ReadInt16(this Stream stream) => BinaryPrimitives.ReadInt16LittleEndian(stream.ReadBytes(2));

    public static double ReadDouble(this Stream stream) => BinaryPrimitives.ReadDoubleLittleEndian(stream.ReadBytes(8));

    public static string ReadString(this Stream stream)
    {
        var length = stream.ReadInt32();
        return length < 0 ? null : Encoding.UTF8.GetString(stream.ReadBytes(length));
    }

    public static void Write(this Stream stream, int value)
    {
        Span<byte> buffer = stackalloc byte[4];
        BinaryPrimitives.WriteInt32LittleEndian(buffer, value);
        stream.Write(buffer);
    }

    public static void Write(this Stream stream, uint value)
    {
        Span<byte> buffer = stackalloc byte[4];
        BinaryPrimitives.WriteUInt32LittleEndian(buffer, value);
        stream.Write(buffer);
    }

    public static void Write(this Stream stream, short value)
    {
        Span<byte> buffer = stackalloc byte[2];
        BinaryPrimitives.WriteInt16LittleEndian(buffer, value);
        stream.Write(buffer);
    }

    public static void Write(this Stream stream, double value)
    {
        Span<byte> buffer = stackalloc byte[8];
        BinaryPrimitives.WriteDoubleLittleEndian(buffer, value);
        stream.Write(buffer);
    }

    public static void Write(this Stream stream, byte value) => stream.WriteByte(value);

    public static void Write(this Stream stream, string value)
    {
        if (value == null)
        {
            stream.Write(-1);
            return;
        }

        var data = Encoding.UTF8.GetBytes(value);
        stream.Write(data.Length);
        stream.Write(data);
    }
}
