namespace Welletec.Vertical.Web.Server;

using System.Collections.Generic;

using System.Linq;
using System.Text.Json;
using ComplexValues;

using Core;

/// <summary>
/// Header of documents package.
/// </summary>
/// <remarks>Business logic is specific to documents package and controller level, so it is moved here.</remarks>
class DocumentsPackage
{
	//Constants names are specific to documents package and controller level, so it is moved here.
	/// <summary> Name of parameters content attribute. </summary>
	[TechConstant] private readonly string _REPORTS_PARAMETERS_CONTENT_ATTR = "Состав параметров";

	/// <summary> Name of link what specifies relations between document package and it documents. </summary>
	/// <remarks>link should be directed from package to reports.</remarks>
	[TechConstant] private readonly string _REPORTS_DOCUMENTS_LINK_TYPE = "Документы";

	/// <summary> Documents package object type. </summary>
	[TechConstant] private readonly string _REPORTS_TD_SET_TYPE = "Комплект ТД";
	
	/// <summary> Link what specifies relation between document and it dynamic package. </summary>
	/// <remarks>link should directed from document to package.</remarks>
	[TechConstant] private readonly string _REPORTS_TD_SET_LINK_TYPE = "Комплект ТД";

	/// <summary> Template key type. </summary>
	/// <remarks>UUID stored in attribute of this type. </remarks>
	[TechConstant] private readonly string _REPORTS_TEMPLATE_KEY_ATTR = "Ключ шаблона ТД";

	/// <summary> Link what specifies relation between template and it components. </summary>
	/// <remarks>link should directed from template to templates package.</remarks>
	[TechConstant] private readonly string _REPORTS_TEMPLATES_SET_ITEMS_LINK_TYPE = "Состоит из ...";
	/// <summary> Document of package. </summary>
	[TechConstant] private readonly string _REPORTS_REPORT_TYPE = "Документ комплекта ТД";
	/// <summary> Documents package statistics attribute. </summary>
	[TechConstant] private readonly string _REPORTS_ESSENTIALS_ATTR = "Статистика комплекта ТД";
	/// <summary>
	/// Наименования корневого типа дерева технологии.
	/// </summary>
	[TechConstant] private readonly string _COMMON_TECHNOLOGY_TYPE = "Технология";

	/// <summary> Repository of package object. </summary>
	private readonly ITechDataRepository _Repository;

	private DocumentsPackage(ITechObject package)
	{
		PackageObject = package ?? throw new ArgumentNullException(nameof(package));
		_Repository = PackageObject.Repository;
		// Fills the [TechConstant] fields from the repository model constants, so the type check
		// below uses the model's name rather than the field initializer whenever the model
		// supplies one.
		TechConstantEnumerationExtensions.FillConstantFieldsValues(package.Repository.Model.Constants, this);

		// Only objects of the documents package type, or types counted as instances of it, are
		// accepted; anything else fails before any links or attributes are read.
		if (!package.IsInstanceOf(_REPORTS_TD_SET_TYPE))
			throw new InvalidOperationException(string.Format(Resources.UnsupportedObjectType, package.Type.Name));

		// Starts empty so the property is never null, even before Load has filled it.
		PreviousReports = [];
	}

	/// <summary>
	/// Configuration attribute of package header.
	/// </summary>
	/// <remarks>Used to create documents package controls.</remarks>
	public ITechObjectAttribute? ConfigAttribute
	{
		get;
		private set;
	}

	/// <summary>
	/// Container of additional information specific to documents package header.
	/// </summary>
	public ITechObjectAttribute? EssentialsAttribute
	{
		get;
		private set;
	}
	/// <summary>
	/// Documents package object.
	/// </summary>
	public ITechObject PackageObject
	{
		get;
	}

	/// <summary>
	/// Existing documents of package.
	/// </summary>
	/// <remarks>already generated documents. may be known as previous presentation versions.</remarks>
	public List<DocumentsPackageDocument> PreviousReports { get; private set; }

	/// <summary>
	/// Technology to what package relates to.
	/// </summary>
	public ITechObject? Technology { get; private set; }
	#region Service functions.
	/// <summary>
	/// Create and initialize documents package.
	/// </summary>
	/// <returns>Packages header instance.</returns>
	public static async Task<DocumentsPackage> Load(ITechObject package, CancellationToken cancellationToken)
	{
		// Checked here as well as in the constructor because package.Repository is used after
		// construction.
		if (package is null)
			throw new ArgumentNullException(nameof(package));

		var result = new DocumentsPackage(package);
		//Load technology. Nullable, because may be user will not to set him.
		result.Technology = await package.Repository.DocumentationManager.GetDocumentsPackageTechnology(package, cancellationToken);
		// A package without a linked technology cannot be loaded, so Technology is non-null on
		// every instance Load returns.
		if (result.Technology is null)
			throw new InvalidOperationException(Resources.TechnologyToDocumentsPackageLinkExpected);

		//Load generic attributes.
		result.EssentialsAttribute = await result.FindObjectAttribute(
			package, result._REPORTS_ESSENTIALS_ATTR, ComplexValues.ComplexValueType.Stream, cancellationToken);

		// Both attributes must exist on the package and have the expected value type (Stream for
		// statistics, Text for the parameters content); otherwise FindObjectAttribute throws and
		// loading stops.
		result.ConfigAttribute = await result.FindObjectAttribute(
			package, result._REPORTS_PARAMETERS_CONTENT_ATTR, ComplexValues.ComplexValueType.Text, cancellationToken);

		// Forward links of the documents link type from the package to document-type objects;
		// Object2 of each link is the document.
		var reportsLinks = await package
			.Links.Find(result._REPORTS_DOCUMENTS_LINK_TYPE, TechObjectsTypesLinkDirection.Forward,
				result._REPORTS_REPORT_TYPE, cancellationToken);

		var reports = reportsLinks.ToList();
		// Reads the parameters of all documents in one batch, keyed by document id.
		var documentsParameters = await result
			.GetDocumentsParameters(reports.Select(link => link.Object2).ToList(), cancellationToken);

		// The lookup is skipped when there are no documents, so no query is sent with an empty
		// list.
		var linkToRelatedPackages = reports.Count  > 0
			? (await result._Repository.ObjectsLinks
				.Find(reports
						.Select(r => r.Object2)
						.ToList(),
					result._REPORTS_DOCUMENTS_LINK_TYPE,
					TechObjectsTypesLinkDirection.Any,
					cancellationToken))
				.Where(link => link.Object1.IsInstanceOf(result._COMMON_TECHNOLOGY_TYPE))
				.ToList()
		: [];

		// Objects are fetched only when at least one technology-side link was found.
		var relatedPackages = linkToRelatedPackages.Count > 0
			? await result._Repository.Objects.GetByIds(linkToRelatedPackages.Select(
				link => link.Object1.Id).ToList(), cancellationToken)
		: (IReadOnlyList<ITechObject>)[];

		result.PreviousReports = reports
			.Select(link =>
			{
				// A document with no entry in the dictionary still gets a default parameters
				// object, so Parameters is never null.
				var parametersForReport = documentsParameters.TryGetValue(link.Object2.Id, out var value) ? value : new DocumentsPackageDocumentParametersDto();
				return new DocumentsPackageDocument(link)
				{
					Parameters = parametersForReport
				};
			})
			.ToList();

		return result;
	}

	/// <summary>
	/// Find requested attribute.
	/// </summary>
	/// <param name="attributeOwner">Owner of attribute.</param>
	/// <param name="attributeName">Name of attribute.</param>
	/// <param name="valueType">Required value type.</param>
	private async Task<ITechObjectAttribute?> FindObjectAttribute(
		ITechObject? attributeOwner, string attributeName, ComplexValues.ComplexValueType valueType, CancellationToken cancellationToken)
	{
		if (attributeOwner == null)
			throw new ArgumentNullException(nameof(attributeOwner));

		if (string.IsNullOrEmpty(attributeName))
			throw new ArgumentException(Welletec.Resources.Object_AttributeNameEmpty, nameof(attributeName));

		// Resolves the attribute type by name from the model before reading the owner's value; an
		// unknown name is a configuration error, not a missing value.
		var attributeType = _Repository.Model.AttributesTypes.GetByName(attributeName);
		if (attributeType == null)
			throw new InvalidOperationException(string.Format(Resources.AttributeType_NotFound, attributeName));

		var result = await attributeOwner.Attributes.GetByType(attributeType, cancellationToken);
		if (result == null)
		{
			//Value not specified.
			throw new InvalidOperationException(string.Format(Resources.Object_Attribute_NotFound,
				attributeName, attributeOwner.Name));
		}

		// The attribute must hold the requested value type, so callers can read it as that type.
		if (result.ObjectTypeAttribute.AttributeType.ValueType != valueType)
			throw new InvalidOperationException(string.Format(Resources.Attribute_ValueType_Expected, attributeName, nameof(valueType)));

		return result;
	}

	/// <summary>
	/// Maps every given report id to its template key text; a report with no string value maps to
	/// an empty string.
	/// </summary>
	private async Task<Dictionary<int, string>> GetTemplateKeys(
		IReadOnlyList<ITechObject> reports, CancellationToken cancellationToken)
	{
		//Get template key attribute type. If type is not found, it means that no one template had been created before and cardholders should not exist either.
		var templateKeyAttrType = _Repository.Model.AttributesTypes.GetByName(_REPORTS_TEMPLATE_KEY_ATTR);
		// An empty dictionary makes every report count as having no template key.
		if (templateKeyAttrType is null)
			return [];

		var attributes = await _Repository.BatchOperations
			.GetObjectsAttributesValues(reports, templateKeyAttrType, cancellationToken);
		return reports.ToDictionary(
			report => report.Id,
			report =>
			{
				// Matches values to reports by object id, so the result does not depend on the
				// order of the batch result.
				var str = (attributes!.FirstOrDefault(attr => attr.Object.Id == report.Id)?.Value
					as StringValue)?.Value;
				return str ?? string.Empty;
			});
	}

	/// <summary>
	/// Get documents parameters of specified packages' documents.
	/// </summary>
	/// <param name="reports"> Documents to obtain parameters from.</param>
	private async Task<Dictionary<int, DocumentsPackageDocumentParametersDto>> GetDocumentsParameters(
		IReadOnlyList<ITechObject> reports, CancellationToken cancellationToken)
	{
		// Unlike the template key type, this attribute type is required; its absence throws
		// NotFoundException.
		var contentAttrType = _Repository.Model.AttributesTypes.GetByName(_REPORTS_PARAMETERS_CONTENT_ATTR)
		?? throw new NotFoundException(string.Format(Resources.AttributeType_NotFound, _REPORTS_PARAMETERS_CONTENT_ATTR));
		var contentAttributes = await _Repository.BatchOperations.GetObjectsAttributesValues(
			reports, contentAttrType, cancellationToken);
		var templateKeys = await GetTemplateKeys(reports, cancellationToken);

		var result = new Dictionary<int, DocumentsPackageDocumentParametersDto>();
		foreach (var reportId in reports.Select(report => report.Id))
		{
			// Looks up the stored content for this report by id; a report without one falls
			// through to generated parameters.
			var attributeValue = contentAttributes!.FirstOrDefault(attr => attr.Object.Id == reportId);
			var json = (attributeValue?.Value as TextValue)?.Value;
			// Stored JSON wins over generated parameters.
			if (!string.IsNullOrEmpty(json))
			{
				//Long-lived.
				try
				{
					// A JSON null or malformed JSON yields default parameters instead of failing
					// the whole package load.
					var item = JsonSerializer.Deserialize<DocumentsPackageDocumentParametersDto>(json);

					result.Add(attributeValue!.Object.Id, item ?? new DocumentsPackageDocumentParametersDto());
				}
				catch
				{
					result.Add(attributeValue!.Object.Id, new DocumentsPackageDocumentParametersDto());
				}
				// Skips the generation below, which is only for reports without stored parameters.
				continue;
			}
			//Need generare some data. It need to support complectation on short-lasted versions of reports.
			var parameters = new DocumentsPackageDocumentParametersDto()
			{
				IsComplect = !TryGetTemplateKeyByReportId(reportId, out var key),
				TemplateKey = key ?? Guid.Empty
			};
			// Reports without a valid template key are marked as complect, and their main object
			// takes the technology's family id, or 0 when no technology is set.
			if (parameters.IsComplect)
			{
				//Mutate main object group. Object must be a technology.
				parameters.MainObject.FamilyId = Technology?.FamilyId ?? 0;
			}
			result.Add(reportId, parameters);
			continue;
			// Returns true only when the stored key is non-empty and parses as a Guid; the key is
			// then set, otherwise it is null.
			bool TryGetTemplateKeyByReportId(int reportId, out Guid? templateKey)
			{
				return templateKeys.TryGetValue(reportId, out var templateKeyStr)
					&& !string.IsNullOrEmpty(templateKeyStr)
					&& Guid.TryParse(templateKeyStr, out var templateKeyResult)
					? (templateKey = templateKeyResult) != null
					: (templateKey = null) != null;
			}
		}
		// Holds exactly one entry per given report id.
		return result;
	}
	#endregion
}
