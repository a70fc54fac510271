/*
 * Carries what a report build needs: the technology object, an optional documents package and main
 * object, the package parameters, a presentation model, a temporary path and the configuration
 * JSON text. Technology and parameters are required and throw on null. Repository is always read
 * through Technology.
 */
using Welletec.Vertical.Core;
using Welletec.Vertical.Web;

namespace Welletec.Vertical.Reports.Builder;

public class ReportBuilderContext
{
	public ITechObject Technology { get; }
	public ITechObject? DocumentsPackage { get; set; }
	public ITechObject? MainObject { get; }
	public PresentationModelDto PresentationModel { get; set; } = new();
	public ITechDocumentsPackageParameters Parameters { get; }
	public string TemporaryPath { get; set; } = string.Empty;
	public string Configuration { get; init; } = string.Empty;
	public ITechDataRepository Repository => Technology.Repository;

	public ReportBuilderContext(ITechObject technology, ITechObject? mainObject, ITechDocumentsPackageParameters parameters)
	{
		Technology = technology ?? throw new ArgumentNullException(nameof(technology));
		Parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
		MainObject = mainObject;
	}
}
