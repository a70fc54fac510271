// Stand-in for the maker's outside report engine (namespace Welletec.Reports.Builder): what a build
// asks its caller for.

using Welletec.Reports.Environment;

namespace Welletec.Reports.Builder;

/// <summary>
/// Supplies a build with its configuration, parameters, templates, data and extensions context, in
/// that order.
/// </summary>
public interface IReportBuilderDataProviderAsync
{
    Task<ReportBuilderConfiguration> GetConfiguration(Logger logger, CancellationToken cancellationToken);

    Task<ReportBuilderParameters> GetParameters(Logger logger, CancellationToken cancellationToken);

    Task<List<Document>> GetTemplates(Logger logger, CancellationToken cancellationToken);

    Task<DataSource> GetDataSource(Logger logger, CancellationToken cancellationToken);

    Task<ExtensionsContext> GetExtensionsContext(Logger logger, CancellationToken cancellationToken);
}
