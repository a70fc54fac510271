// Stand-in for the maker's outside report engine (namespace Welletec.Reports.Builder): the forms of
// a PLM object id in the report data.

using System.Buffers.Binary;
using System.Globalization;

namespace Welletec.Reports.Builder;

/// <summary>
/// Converts a PLM object id to a source id (its decimal text) or a Guid (its bytes first, the rest
/// zero) and back.
/// </summary>
public static class ReportBuilderIdConverter
{
    public static string ConvertLoodsmanIdToSourceId(int id) => id.ToString(CultureInfo.InvariantCulture);

    public static Guid ConvertLoodsmanIdToGuid(int id)
    {
        var bytes = new byte[16];
        BinaryPrimitives.WriteInt32LittleEndian(bytes, id);
        return new Guid(bytes);
    }

    /// <summary>
    /// Gives 0 for a source id that is not a PLM object id.
    /// </summary>
    public static int ConvertSourceIdToLoodsmanId(string sourceId) =>
        int.TryParse(sourceId, NumberStyles.Integer, CultureInfo.InvariantCulture, out var id) ? id : 0;
}
