using Welletec.Reports.Environment;
using Welletec.Vertical.Core;

namespace Welletec.Vertical.Reports.Builder;

internal partial class DataSourceBuilder
{
	/// <summary>
	/// Builds the objects tree: the main object under the root with its children per the first
	/// top-level presentation model item whose types the main object belongs to, then the
	/// documents package changes.
	/// </summary>
	private async Task<DataSource> Build(ITechObject mainObject, CancellationToken cancellationToken)
	{
		ArgumentNullException.ThrowIfNull(mainObject, nameof(mainObject));

		var repository = _Context.Repository;
		_DataSource = new DataSource();
		_UseCurrentConfiguration = await repository.ObjectsConfigurations.GetUseCurrentConfiguration(cancellationToken);

		FillTreeMetadataClassesAndFilters(repository.Model, _DataSource.ObjectsTree.Metadata);

		var modelItem = _Context.PresentationModel.Items.FirstOrDefault(item =>
			ParseFilter(item.Filter).Item2.Any(typeId => mainObject.IsInstanceOf(repository.Model.ObjectsTypes.GetById(typeId))))
			?? throw new InvalidOperationException(Resources.CantGetModelFromStorage);

		// A prototype with variative technologies is built as the single plan; its variants are added
		// as template plans.
		var templatedType = await repository.TemplateManager.GetTechnologyTemplatedType(mainObject, cancellationToken);
		if (templatedType == TechTemplatedType.Prototype)
		{
			templatedType = TechTemplatedType.Etp;
		}

		await CreateProcessableObject(mainObject, null, templatedType, modelItem, cancellationToken);

		await AddChangings(cancellationToken);

		return _DataSource;
	}
}
