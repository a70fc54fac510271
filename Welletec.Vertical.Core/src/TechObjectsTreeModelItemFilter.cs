/*
 * Parses a tree filter string into one of three forms and writes it back: a link id with type ids,
 * a bare list of type ids, or free filter text. Parse tries the link pattern first. ToString
 * writes the same shapes, so a value from Parse reads back the same after printing.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace Welletec.Vertical.Core;

public class TechObjectsTreeModelItemFilter
{
    public TechObjectsTreeModelItemFilterType Type { get; set; }

    public string Filter { get; set; } = string.Empty;

    public int[] TypesIds { get; set; } = [];

    public int LinkId { get; set; }

    public static TechObjectsTreeModelItemFilter Parse(string data)
    {
        // For example, "12[3,4]" gives LinkId 12 and TypesIds [3,4]. Text with spaces, such as
        // "[3, 4]", fails both patterns, and a number beyond the int range throws
        // OverflowException.
        Match match = Regex.Match(data, @"^(\d+)\[(\d+(?:,\d+)*)\]$", RegexOptions.Singleline);
        if (match.Success)
        {
            return new TechObjectsTreeModelItemFilter()
            {
                Type = TechObjectsTreeModelItemFilterType.LinkedTypes,
                LinkId = int.Parse(match.Groups[1].Value, NumberStyles.Integer, CultureInfo.InvariantCulture),
                TypesIds = [.. match.Groups[2].Value.Split(',').Select(int.Parse)]
            };
        }

        match = Regex.Match(data, @"^\[(\d+(?:,\d+)*)\]$", RegexOptions.Singleline);
        if (match.Success)
        {
            return new TechObjectsTreeModelItemFilter()
            {
                Type = TechObjectsTreeModelItemFilterType.TypesIds,
                TypesIds = [.. match.Groups[1].Value.Split(',').Select(int.Parse)]
            };
        }

        // Any other text, including the empty string, is kept word for word as filter text.
        return new TechObjectsTreeModelItemFilter()
        {
            Type = TechObjectsTreeModelItemFilterType.Filter,
            Filter = data
        };
    }

    /// <summary>
    /// An unknown Type prints as an empty string.
    /// </summary>
    public override string ToString() => Type switch
    {
        TechObjectsTreeModelItemFilterType.Filter => Filter,
        TechObjectsTreeModelItemFilterType.TypesIds => $"[{string.Join(',', TypesIds)}]",
        TechObjectsTreeModelItemFilterType.LinkedTypes => $"{LinkId}[{string.Join(',', TypesIds)}]",
        _ => string.Empty
    };
}
