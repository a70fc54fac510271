// Stand-in for the maker's outside report engine (namespace Welletec.Reports.Builder): what a built
// page says about its object.

namespace Welletec.Reports.Builder;

/// <summary>
/// Reads the object of a built page from the attributes a build gives it (DataSourceId: the source
/// id of the object; DataSourceName: its name).
/// </summary>
public static class PageExtensions
{
    public static string GetDataSourceId(this AttributeCollection attributes) =>
        attributes["DataSourceId"]?.Value as string ?? string.Empty;

    public static int GetMainObjectFamilyId(this Page page) =>
        ReportBuilderIdConverter.ConvertSourceIdToLoodsmanId(page.Attributes.GetDataSourceId());

    public static string GetMainObjectName(this Page page) =>
        page.Attributes["DataSourceName"]?.Value as string ?? string.Empty;

    public static int GetMainObjectFamilyId(this PageEssentials page) =>
        ReportBuilderIdConverter.ConvertSourceIdToLoodsmanId(page.MainObjectId);
}
