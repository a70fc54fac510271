// Stand-in for the maker's outside report engine (namespace Welletec.Reports.Builder): the
// parameters of one build.

namespace Welletec.Reports.Builder;

/// <summary>
/// Parameters of one build.
/// </summary>
public class ReportBuilderParameters
{
    /// <summary>
    /// Joins the built reports into one combined report.
    /// </summary>
    public bool GeneratePackage { get; set; }

    /// <summary>
    /// Builds one report, numbered through, for all objects of an operational template.
    /// </summary>
    public bool OperationalPagesNumeration { get; set; }

    /// <summary>
    /// Numbers the pages of all reports through, from <see cref="EndToEndNumberingStart"/>.
    /// </summary>
    public bool EndToEndNumbering { get; set; }

    public int EndToEndNumberingStart { get; set; }

    public bool FillChangesBlocks { get; set; }

    public bool CreateEndToEndDocument { get; set; }

    public bool RenumberEndToEndDocument { get; set; }
}
