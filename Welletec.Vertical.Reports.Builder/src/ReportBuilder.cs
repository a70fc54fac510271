/*
 * Adds an overload that wraps the context in a ReportBuilderDataProvider and starts the base
 * class's asynchronous build with it.
 */
using Welletec.Reports.Builder;

namespace Welletec.Vertical.Reports.Builder;

public class ReportBuilder : Welletec.Reports.Builder.ReportBuilder
{
	public Task StartBuildAsync(ReportBuilderContext context, CancellationToken cancellationToken)
	{
		IReportBuilderDataProviderAsync provider = new ReportBuilderDataProvider(context);
		return base.StartBuildAsync(provider, cancellationToken);
	}
}
