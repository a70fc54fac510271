/*
 * Holds one shared constant: a GUID in braced string form.
 */
namespace Welletec.Vertical.Core;

/// <summary>
/// Общие константы.
/// </summary>
public static class CustomDataConstants
{
    public const string VERSION_SEGMENTS_QUANTITY_CUSTOMDATA_ID = "{9e9542a7-44ca-4237-8a98-38d2c655b240}";
}
