/*
 * Holds an object id, a level number, and a link type name that defaults to empty.
 */
namespace Welletec.Vertical.Core;

public class TechObjectFindPathResult
{
    public int ObjectId { get; set; }

    public int Level { get; set; }

    public string LinkTypeName { get; set; } = string.Empty;
}
