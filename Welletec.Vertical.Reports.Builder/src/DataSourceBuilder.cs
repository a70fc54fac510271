/*
 * Builds a report DataSource as a tree of ProcessableObject nodes from technology objects in the
 * repository. The static Build creates a builder and passes the context's main object to the
 * instance Build. The templated CreateProcessableObject places a root under the tree root, fills
 * its descendants depth-first through FillProcessableObjectChildren, and for ETP roots adds one
 * TTP branch per variative technology, marked with template states and synthetic excluded objects.
 * Node attributes come from FillProcessableObjectData, which merges object attributes, link
 * attributes and fixed system attributes. AddChangings hangs change objects and their pages under
 * the first root child.
 */
using Welletec.Reports.Builder;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Welletec.ComplexValues;
using Welletec.Reports;
using Welletec.Reports.Environment;
using Welletec.Vertical;
using Welletec.Vertical.Core;
using Welletec.Vertical.Web;

namespace Welletec.Vertical.Reports.Builder;
	
internal partial class DataSourceBuilder
{

	/// <summary>
	/// Fields marked TechConstant are passed to FillConstantFieldsValues in the constructor; the
	/// code reads them as type, link type, attribute and state names.
	/// </summary>
	[TechConstant]
	private readonly string _COMMON_CHANGE_TYPE = string.Empty;

	[TechConstant]
	private readonly string _COMMON_OBJECT_CHANGE_LINK_TYPE = string.Empty;

	[TechConstant]
	private readonly string _REPORTS_ESSENTIALS_ATTR = string.Empty;

	/// <summary>
	/// Read as a semicolon-separated list of state names; a change whose state is in the list is
	/// reported as not done.
	/// </summary>
	[TechConstant]
	private readonly string _REPORTS_ACTIVE_CHANGE_STATES = string.Empty;
    
    [TechConstant]
    private readonly string _COMMON_TECHNOLOGY_TYPE = string.Empty;

    [TechConstant]
    private readonly string _COMMON_OPERATION_TYPE = string.Empty;
	
	private readonly ReportBuilderConfiguration _Configuration;
	
	private readonly ReportBuilderContext _Context;
	
	private readonly Logger _Logger;
	
	/// <summary>
	/// Records the link each child node was built from, so AddTemplatedData can look up template
	/// states by link; keys are added in FillProcessableObjectChildren.
	/// </summary>
	private readonly Dictionary<ProcessableObject, ITechObjectsLink> _ObjectsLinks;
	
	/// <summary>
	/// Runs the per-node filling work, with the limit taken from Globals.BatchSize in the
	/// constructor.
	/// </summary>
	private readonly BoundedTaskRunner _BoundedTaskRunner;

	private readonly ReplacementsManager _ReplacementsManager;
	
	private readonly TechObjectsLinksSource _TechObjectsLinksSource;

	/// <summary>
	/// Stays null after construction; every method here dereferences it with !, so it has to be
	/// assigned before any of them runs.
	/// </summary>
	private DataSource? _DataSource;

	/// <summary>
	/// When true, replacement info and replacement attributes are skipped even if
	/// PrintReplacementObjects is on.
	/// </summary>
	private bool _UseCurrentConfiguration;

	
	private DataSourceBuilder(ReportBuilderConfiguration configuration, ReportBuilderContext context, Logger logger)
	{
		_Configuration = configuration;
		_Context = context;
		_Logger = logger;
		_ObjectsLinks = new Dictionary<ProcessableObject, ITechObjectsLink>();
		_DataSource = null;
		_BoundedTaskRunner = new BoundedTaskRunner(Globals.BatchSize);
		_ReplacementsManager = new ReplacementsManager(context.Repository.ObjectsConfigurations);
		_TechObjectsLinksSource = new TechObjectsLinksSource(context);
		
		// Done last, so the TechConstant fields receive their values through this call after all
		// other fields are set.
		context.Repository.Model.Constants.FillConstantFieldsValues(this);
	}

	public static async Task<DataSource> Build(ReportBuilderConfiguration configuration, ReportBuilderContext context, Logger logger, CancellationToken cancellationToken)
	{
		var builder = new DataSourceBuilder(configuration, context, logger);

		return await builder.Build(context.MainObject, cancellationToken);
	}

	/// <summary>
	/// Normalizes the object output format to "S", "S1" or empty; FillProcessableObjectData then
	/// prefixes "P". For example "ps1" becomes "PS1", loses its P and returns "S1", while "X" or
	/// null returns empty, giving plain "P".
	/// </summary>
	private static string EnsureComplexValueFormat(string format)
	{
		if (string.IsNullOrEmpty(format))
		{ 
			return string.Empty;
		}
		var processedFormat = format.ToUpper().Trim().Replace("P", string.Empty);
		if (processedFormat is "S" or "S1")
		{
            return processedFormat;
        }

		return string.Empty;
	}

    /// <summary>
    /// Fills Classes so each type name maps to itself plus every type derived from it, directly or
    /// transitively. For example, with A as the base of B and B as the base of C, Classes["A"] ends
    /// up as {A, B, C}. ClassesFilters maps each filter name to its type names. Existing entries
    /// are extended rather than replaced.
    /// </summary>
    private static void FillTreeMetadataClassesAndFilters(ITechModel model, ProcessableObjectTreeMetadata metadata)
    {
	    // Дополняем метаинформацию о дерева о доступных классах и фильтрах
        foreach (var type in model.ObjectsTypes)
        {
            var typeName = type.Name;
            if (!metadata.Classes.ContainsKey(typeName))
            {
                metadata.Classes.Add(typeName, new HashSet<string>{typeName});
            }

            AddDerivedTypes(type, metadata.Classes[typeName]);
        }

        foreach (var filter in model.Filters)
        {
            var name = filter.Name;
            if (!metadata.ClassesFilters.ContainsKey(name))
            {
                metadata.ClassesFilters.Add(name, new HashSet<string>());
            }

            var filterClasses = metadata.ClassesFilters[name];
            foreach (var cls in filter.ObjectsTypes.Select(cls => cls.Name))
            {
                filterClasses.Add(cls);
            }
        }
        
        // Walks BaseId links downward, adding each derived type's name and then recursing into it.
        void AddDerivedTypes(ITechObjectType type, HashSet<string> classNames)
        {
	        foreach (var template in model.ObjectsTypes.Where(item => item.BaseId == type.Id))
	        {
		        classNames.Add(template.Name);

		        AddDerivedTypes(template, classNames);
	        }
        }
    }
    
    /// <summary>
    /// Returns the node at once but fills it inside the bounded runner, so its attributes may still
    /// be incomplete on return. The templated overload calls WaitAllAsync before it reads
    /// attributes or links. Only the first attached file is exported: it is written under
    /// TemporaryPath with a new GUID name and the original extension, registered in ExternalFiles,
    /// and linked through a "Content" FileValue carrying the same GUID.
    /// </summary>
    private async Task<ProcessableObject> CreateProcessableObject(ITechObject sourceObject, ITechObjectsLink link, CancellationToken cancellationToken)
	{
		if (sourceObject == null) throw new ArgumentNullException(nameof(sourceObject));

		// Replacement warnings are logged, not thrown, so a bad replacement group does not stop
		// the report.
		if (_Configuration.PrintReplacementObjects && !_UseCurrentConfiguration)
		{
			var warnings = await _ReplacementsManager.AddChildrenReplacementsInfo(sourceObject, cancellationToken);
			foreach (var warning in warnings)
			{
				_Logger.Warn(string.Format(Resources.WarningReplacementGroup, warning), Resources.IncorrectReplacementGroupsData);
			}
		}
		
		var procObj = new ProcessableObject(sourceObject.Type.Name, _DataSource!.ObjectsTree);

		await _BoundedTaskRunner.RunTaskAsync(async () =>
		{
			await FillProcessableObjectData(procObj, sourceObject, link, cancellationToken);

			var files = await sourceObject.Files.GetAll(cancellationToken);

			if (files.Count == 0) return;

			var file = files[0];
			var id = Guid.NewGuid();
			var attribute = new ProcessableObjectAttribute("Content")
				{ Value = new FileValue { LinkedFileId = id } };

			var fileData = await file.GetContent(cancellationToken);
			var extension = Path.GetExtension(file.Name);
			var path = Path.Combine(_Context.TemporaryPath, $"{id:N}{extension}");
			await File.WriteAllBytesAsync(path, fileData, cancellationToken);
			_DataSource.ExternalFiles.Add(id, path);

			procObj.Attributes.Add(attribute);
		}, cancellationToken);

		return procObj;
	}


	/// <summary>
	/// Produces the node name, then attributes. The name is ToStringAsync, or the object name when
	/// that is empty, with tagged-text links resolved. Object and link attributes are added first,
	/// so the fixed TypeName, KeyAttribute, Version and VersionId entries are added after them
	/// without any check.
	/// </summary>
	private async Task FillProcessableObjectData(ProcessableObject procObj, ITechObject sourceObject, ITechObjectsLink link, CancellationToken cancellationToken)
	{
		var outputFormat = "P" + EnsureComplexValueFormat(_Configuration.ObjectOutputFormat);
		procObj.Name = await sourceObject.ToStringAsync();
		if (string.IsNullOrEmpty(procObj.Name))
		{
			procObj.Name = sourceObject.Name;
		}

		procObj.Name = await _Context.Repository.TaggedTextLinkResolver.Resolve(
			procObj.Name,
			sourceObject, 
			outputFormat,
			true,
			cancellationToken);
		// SourceId is derived from FamilyId, not Id, so all versions of one object share it;
		// AddTemplatedData converts it back when matching originals.
		procObj.SourceId = ReportBuilderIdConverter.ConvertLoodsmanIdToSourceId(sourceObject.FamilyId);
		await FillProcessableObjectAttributes(procObj, sourceObject, link?.Attributes, outputFormat, cancellationToken);
	
		procObj.Attributes.Add(new ProcessableObjectAttribute("TypeName")
			{ Value = new StringValue { Value = sourceObject.Type.Name } });
		procObj.Attributes.Add(new ProcessableObjectAttribute("KeyAttribute") { Value = new StringValue { Value =  sourceObject.Name} });
		procObj.Attributes.Add(new ProcessableObjectAttribute("Version") { Value = new StringValue { Value =  sourceObject.Version} });
		procObj.Attributes.Add(new ProcessableObjectAttribute("VersionId") { Value = new IntegerValue { Value =  sourceObject.Id} });

		// The operation number is copied under OperationIndex as well, sharing the same value
		// object.
		if (procObj.Attributes.Contains("Номер операции"))
		{
			procObj.Attributes.Add(new ProcessableObjectAttribute("OperationIndex", procObj.Attributes["Номер операции"].Value));
		}

		if (link != null)
		{
			if(link.Quantity.HasValue) procObj.Attributes.Add(new ProcessableObjectAttribute("Quantity") { Value = new DoubleValue { Value = link.Quantity.GetValueOrDefault() } });
		}

		// For operations, unused_reports lists the keys of templates whose ExcludedOperations
		// contain this FamilyId; the set is attached first and filled afterwards. Parameters must
		// be non-null here.
		if (procObj.IsInstanceOf(_COMMON_OPERATION_TYPE))
		{
			// Запись "не используемых" отчетов
			var excludedReports = new IdentifiersSetValue();
			procObj.Attributes.Add(new ProcessableObjectAttribute("unused_reports")
				{ Value = excludedReports });

			var excludedTemplates = _Context.Parameters!.Templates.Where(item => item.ExcludedOperations.Contains(sourceObject.FamilyId));

			foreach (var template in excludedTemplates)
			{
				excludedReports.Add(template.Key);
			}
		}
		
		if (_Configuration.PrintReplacementObjects && !_UseCurrentConfiguration)
		{
			_ReplacementsManager.AddReplacementAttributes(procObj, sourceObject, link);
		}
	}
	
	/// <summary>
	/// ExternalId is added first and AddAttribute skips any name already present, so object
	/// attributes win over link attributes with the same name, and a source attribute called
	/// ExternalId is ignored. Null values are skipped.
	/// </summary>
	private async Task FillProcessableObjectAttributes(ProcessableObject obj, ITechObject sourceObj, ITechObjectsLinkAttributesSource? linkAttributes, string outputFormat, CancellationToken cancellationToken)
	{
		var resolver = _Context.Repository.TaggedTextLinkResolver;

		async Task AddAttribute(string name, ComplexValue? sourceAttributeValue)
		{
			if (sourceAttributeValue == null || obj.Attributes.Any(attribute => attribute.Name.Equals(name))) return;
			
			// String and text values have tagged-text links resolved and written back into the
			// same value object before it is attached.
			if (sourceAttributeValue is StringValue stringValue)
			{
				stringValue.Value = await resolver.Resolve(stringValue.Value, sourceObj, outputFormat, true, cancellationToken);
			}
			else if (sourceAttributeValue is TextValue textValue)
			{
				textValue.Value = await resolver.Resolve(textValue.Value, sourceObj, outputFormat, true, cancellationToken);
			}

			obj.Attributes.Add(new ProcessableObjectAttribute(name, sourceAttributeValue));
		}

		obj.Attributes.Add(new ProcessableObjectAttribute("ExternalId") { Value = new StringValue { Value =  sourceObj.ExternalId} });
		
		foreach (var sourceAttribute in await sourceObj.Attributes.GetAll(cancellationToken))
		{
			await AddAttribute(sourceAttribute.ObjectTypeAttribute.AttributeType.Name, sourceAttribute.Value);
		}
		
		if (linkAttributes == null) return;

		foreach (var linkAttribute in await linkAttributes.GetAll(cancellationToken))
		{
			await AddAttribute(linkAttribute.ObjectsTypesLinkAttribute.AttributeType.Name, linkAttribute.Value);
		}
	}

	/// <summary>
	/// Gets the hierarchical links allowed by modelItems and recurses with each link's own model
	/// item, so the presentation model limits how deep and which links are followed. A child object
	/// seen twice under the same parent is built once; usedTechObjects is per call, so the same
	/// object under different parents is built each time.
	/// </summary>
	private async Task FillProcessableObjectChildren(ProcessableObject parent, ITechObject dataSource, List<PresentationModelItemDto> modelItems, CancellationToken cancellationToken)
	{
		ArgumentNullException.ThrowIfNull(parent, nameof(parent));
		ArgumentNullException.ThrowIfNull(dataSource, nameof(dataSource));
		ArgumentNullException.ThrowIfNull(modelItems, nameof(modelItems));

		var usedTechObjects = new HashSet<ITechObject>();
		var childrenLinks = await _TechObjectsLinksSource.GetLinks(dataSource, modelItems, TechObjectsTypesLinkDirection.Hierarchical, cancellationToken);

		if (childrenLinks.Count == 0) return;
		
		// Для технологий выполняем перенумерацию ссылок
		if (childrenLinks.Count > 0 && dataSource.IsInstanceOf(_COMMON_TECHNOLOGY_TYPE))
		{
            var parameters = _Context.Parameters;
            // Renumbering applies only to technology nodes, and only when both
            // CreateEndToEndDocument and RenumberEndToEndDocument are set.
            if (parameters is { CreateEndToEndDocument: true, RenumberEndToEndDocument: true })
            {
                childrenLinks = await _TechObjectsLinksSource.GetRenumberedLinks(dataSource, childrenLinks, cancellationToken);
            }
        } 
		
		foreach (var (link, modelItem) in childrenLinks)
		{
			var child = link.Object2;
			// В данном отчете все дочерние объекты строятся по прямой ссылке, без учета подмены
            if (!usedTechObjects.Add(child)) continue;
            usedTechObjects.Add(child);

			var procObj = await CreateProcessableObject(child, link, cancellationToken);
            // Each new node is a fresh key, so this Add does not collide; AddTemplatedData later
            // relies on every nested node having an entry.
            _ObjectsLinks?.Add(procObj, link);
			
			parent.Children.Add(procObj);
			procObj.Attributes.Add(new ProcessableObjectAttribute("LinkTypeName") { Value = new StringValue { Value =  link.ObjectsTypesLink.LinkType.Name} });

			await FillProcessableObjectChildren(procObj, child, modelItem.Items, cancellationToken);
		}
	}
	
	/// <summary>
	/// Looks up one change link per documents package version, the parent versions followed by the
	/// current package. A missing link is warned about except for the first entry in that list.
	/// Links are then reduced to one per package FamilyId, keeping the last one while preserving
	/// order. For example, L1 (family 7), L2 (family 9), L3 (family 7) become L2, L3.
	/// </summary>
	private async Task AddChangings(CancellationToken cancellationToken)
	{
		if (_Context.DocumentsPackage == null) return;

		_DataSource!.ObjectsTree.Metadata.ClassesFilters.Add("changings", new HashSet<string> { "changing" });

		var activeStates = _REPORTS_ACTIVE_CHANGE_STATES.Split(';').Select(state => state.Trim()).ToList();
		
		//Загружаем изменения для всех версий ПП
		var versions = (await _Context.DocumentsPackage.GetAllParentVersions(cancellationToken)).ToList();
		versions.Add(_Context.DocumentsPackage);
		List<ITechObjectsLink> changingLinks = new ();

		async Task<ITechObjectsLink?> GetLinkChanging(ITechObject documentPackage)
		{
			var links = (await documentPackage.Repository.ObjectsStaticLinks.Find(documentPackage,
				_COMMON_OBJECT_CHANGE_LINK_TYPE, _COMMON_CHANGE_TYPE, TechObjectsTypesLinkDirection.All, cancellationToken: cancellationToken));
			return links.Count > 0 ? links[0] : null;
		}
		

		foreach (var version in versions)
		{
			var link = await GetLinkChanging(version);
			
			if (link == null)
			{
				if (version != versions[0])
				{
					_Logger.Warn(string.Format(Resources.DocumentsPackageNotContainsChanging, version.Name, version.Version));
				}
				continue;
			}
			changingLinks.Add(link);
		}
		changingLinks = changingLinks.AsEnumerable().Reverse().DistinctBy(item => item.Object1.FamilyId).Reverse().ToList();

		foreach (var docPackageToChangingLink in changingLinks)
		{
			var changing = docPackageToChangingLink.Object2;
			// A change counts as done when its state name is not in the active list.
			var changingDone = !activeStates.Contains(changing.State.Name);
			
			await AddChanging(docPackageToChangingLink, changingDone, cancellationToken);
		}
	}

	
	/// <summary>
	/// The change node is built from the package object and its link, then renamed to the package
	/// name and placed under the first child of the root. First() throws if the root has no
	/// children, so a main object must already be in the tree. Page data comes from the binary
	/// essentials attribute on the change object; an empty or missing value adds no page_totals and
	/// no pages.
	/// </summary>
	private async Task AddChanging(ITechObjectsLink docPackageToChangingLink, bool changingDone, CancellationToken cancellationToken)
	{
		var changingImitation = new ProcessableObject("changing", _DataSource!.ObjectsTree);
		await FillProcessableObjectData(changingImitation, docPackageToChangingLink.Object1, docPackageToChangingLink, cancellationToken);

		changingImitation.Name = docPackageToChangingLink.Object1.Name;
		_DataSource.ObjectsTree.Root.Children.First().Children.Add(changingImitation);
		
		AddValue(changingImitation, "changing_done", new BooleanValue { Value = changingDone });

		// Добавляем атрибуты раздела состава комплекта в изменение
		var value = (await docPackageToChangingLink.Object2.Attributes.GetByName(_REPORTS_ESSENTIALS_ATTR, cancellationToken))?.Value;
		if (value is BinaryValue { } essentialsAttributeValue && !essentialsAttributeValue.IsEmpty && essentialsAttributeValue.Value.Length != 0)
		{
			await using var stream = new MemoryStream(essentialsAttributeValue.Value);
			var complectEssentials = ComplectEssentials.Parse(stream);

			var loodsmanParameters = _Context.Parameters;
			// With package generation and end-to-end numbering, page_totals is "package=N".
			// Otherwise it counts pages per change list id; for example, pages with ids a, a, b
			// give "a=2;b=1".
			if (loodsmanParameters != null && loodsmanParameters.GeneratePackage && loodsmanParameters.UseEndToEndNumbering)
			{
				// Для сквозной нумерации пишется только количество страниц в комплекте документации
				var count = complectEssentials.Pages.Count;
				AddValue(changingImitation, "page_totals", new StringValue { Value = $"package={count}" });
			}
			else
			{
				var totals = new Dictionary<string, int>();
				foreach (var page in complectEssentials.Pages)
				{
					var key = page.ChangesListId;
					if (!totals.TryAdd(key, 1))
					{
						totals[key]++;
					}
				}
				AddValue(changingImitation, "page_totals", new StringValue { Value = string.Join(";", totals.Select(item => $"{item.Key}={item.Value}")) });
			}

			foreach (var page in complectEssentials.Pages)
			{
				var changingPage = new ProcessableObject("changing_page", _DataSource.ObjectsTree);
				changingImitation.Children.Add(changingPage);
				AddValue(changingPage, "page_no", new StringValue { Value = page.PageNumber });
				AddValue(changingPage, "skv_no", new StringValue { Value = page.PageThroughNumber });
				AddValue(changingPage, "page_status", new IntegerValue { Value = (int)page.Status });
				AddValue(changingPage, "page_id", new StringValue { Value = page.Id });
				// oper_id is filled only for operational pages and is empty otherwise.
				AddValue(changingPage, "oper_id", new StringValue { Value = page.IsOperational ? page.MainObjectId : string.Empty });
				AddValue(changingPage, "lri_id", new StringValue { Value = page.ChangesListId });
			}
		}
	}
	
	/// <summary>
	/// Adds a named attribute; used for the change and change-page fields.
	/// </summary>
	internal static void AddValue(ProcessableObject changingPage, string name, ComplexValue? value)
	{
		changingPage.Attributes.Add(new ProcessableObjectAttribute(name, value));
	}

	
	/// <summary>
	/// For each ETP node, finds the matching TTP node and adds a "&lt;class&gt;_excluded" child for
	/// every TTP child whose SourceId is not among this node's children. Each child is compared by
	/// its TechTemplateOriginalSourceId when present, or by its own SourceId. It then recurses into
	/// all children, including the ones it just added. Cancellation ends the walk quietly without
	/// throwing.
	/// </summary>
	private static async Task AddTtpExcludedObjects(ProcessableObject etpObject, ProcessableObject ttpRootObject, CancellationToken cancellationToken)
    {
        if(etpObject.Parent == null) return;
        var tree = etpObject.Tree;
        if (cancellationToken.IsCancellationRequested) return;
		
        var ttpObject = findRootTtpObject();
        // Nothing to compare when no match is found, when the match is the node itself, or when
        // the TTP node has no children.
        if (ttpObject == null || etpObject == ttpObject || !ttpObject.Children.Any()) return;
		
        var originalEtpIds = etpObject.Children.Select(item => item.Attributes["TechTemplateOriginalSourceId"]?.Value is StringValue originalId ? originalId.Value : item.SourceId).ToList();
		
        if (cancellationToken.IsCancellationRequested) return;
		
        foreach (var excludedObject in (from item in ttpObject.Children where !originalEtpIds.Contains(item.SourceId) select item).ToList())
        {
	        if (cancellationToken.IsCancellationRequested) return;
        	
	        var fakeExcludedObject = new ProcessableObject(excludedObject.Class + "_excluded", tree)
	        {
		        SourceId = excludedObject.SourceId,
		        Name = excludedObject.Name
	        };
	        AddTemplateState(fakeExcludedObject, TemplateObjectState.ExcludedOrHidden);
	        fakeExcludedObject.Attributes.Add(new ProcessableObjectAttribute("TechTemplateOriginalSourceId") { Value = new StringValue { Value = excludedObject.SourceId } });
	        fakeExcludedObject.Attributes.Add(new ProcessableObjectAttribute("TechTemplateOriginalId") { Value = new StringValue { Value = excludedObject.Id.ToString() } });
	        etpObject.Children.Add(fakeExcludedObject);
        }

        foreach (var child in etpObject.Children)
        {
	        await AddTtpExcludedObjects(child, ttpRootObject, cancellationToken);
        }
		
        // Поиск объетка из ТП, который заменяется текущим объектом ЕТП
        ProcessableObject? findRootTtpObject()
        {
	        if (etpObject.Parent == tree.Root) return ttpRootObject;	        
	        
	        var state = (etpObject.Attributes["TechTemplateState"]?.Value as IntegerValue)?.Value;
	        if (state != (int)TemplateObjectState.Templated) return null;

	        var templateOriginalId = etpObject.Attributes["TechTemplateOriginalId"]?.Value as StringValue;
	        if (templateOriginalId == null) return null;

	        return tree.Find(templateOriginalId.Value).FirstOrDefault();
        }
    }
	
	private static void AddTemplateState(ProcessableObject processableObject, TemplateObjectState state)
	{
		processableObject.Attributes.Add(new ProcessableObjectAttribute("TechTemplateState")
		{
			Value = new IntegerValue { Value = (int)state }
		});
	}
	
	/// <summary>
	/// Marks the root CreatedInETp, then gives every nested node a template state taken from its
	/// link's Id. The nested list and the link list are index-aligned, since both come from
	/// GetAllNestedObjects. VersionId must hold an IntegerValue, which FillProcessableObjectData
	/// guarantees. Original objects are requested once per FamilyId. For nodes created in the TTP,
	/// the whole tree is searched for a node whose SourceId converts back to the original's
	/// FamilyId, and that node's SourceId and Id are stored on the nested node.
	/// </summary>
	private async Task AddTemplatedData(ProcessableObject etpObject, CancellationToken cancellationToken)
	{
		AddTemplateState(etpObject, TemplateObjectState.CreatedInETp);
		
		var templateManager = _Context.Repository.TemplateManager;
		var tree = etpObject.Tree;
		
		var children = GetAllNestedObjects(etpObject);
		var links = children.Select(item => _ObjectsLinks[item]).ToList();
		var etpId = ((IntegerValue)etpObject.Attributes["VersionId"].Value!).Value;
		var templateStates = await templateManager.GetObjectsTemplatedStates(etpId, links, cancellationToken);
		var originalObjects = await templateManager.GetOriginalObjects(etpId, 
		                                                               links.Select(item => item.Object2)
		                                                                    .GroupBy(item => item.FamilyId)
		                                                                    .Select(item => item.First()).ToList(),
		                                                               cancellationToken);

		await Task.Run(() =>
		{
			for (var i = 0; i < children.Count; i++)
			{
				// Cancellation stops the loop early; states already written stay in place.
				if (cancellationToken.IsCancellationRequested) break;

				var link = links[i];
				var state = templateStates[link.Id];
				var obj = children[i];
				var sourceObj = link.Object2;
				
				AddTemplateState(obj, ConvertToTemplateObjectState(state));
				
				if (state != TechObjectTemplatedStates.CreatedInTtp ||
				    !originalObjects.TryGetValue(sourceObj.Id, out var templateObject)) continue;
			
				var originalObject = tree.FirstOrDefault(obj =>
					                   ReportBuilderIdConverter.ConvertSourceIdToLoodsmanId(obj.SourceId) == templateObject.FamilyId);
			
				if (originalObject == null) continue;
			
				obj.Attributes.Add(new ProcessableObjectAttribute("TechTemplateOriginalSourceId") { Value = new StringValue { Value = originalObject.SourceId } });
				obj.Attributes.Add(new ProcessableObjectAttribute("TechTemplateOriginalId") { Value = new StringValue { Value = originalObject.Id.ToString() } });
			}
		}, cancellationToken);
	}

	/// <summary>
	/// Parses "N[i, j, ...]" into an optional number and its indexes. For example "12[1, 2]" gives
	/// (12, [1, 2]) and "[3]" gives (null, [3]). It skips the digits plus one more character,
	/// assumed to be the opening bracket, and reads up to ']'. int.Parse throws FormatException on
	/// a non-numeric or empty index.
	/// </summary>
	internal static (int?, int[]) ParseFilter(string filter)
	{
		var prefix = string.Concat(filter.TakeWhile(char.IsDigit));
		int? number = !string.IsNullOrEmpty(prefix) ? int.Parse(prefix) : null;

		var indexes = string.Concat(filter.Skip(prefix.Length + 1).TakeWhile(c => c != ']'))
			.Replace(" ", string.Empty)
			.Split(',')
			.Select(int.Parse)
			.ToArray();

		return (number, indexes);
	}
	
	/// <summary>
	/// Lists direct children first, then each child's descendants recursively. For example, with B
	/// and C under the node and D under B, the result is B, C, D.
	/// </summary>
	internal static List<ProcessableObject> GetAllNestedObjects(ProcessableObject obj)
	{
		return obj.Children.Concat(obj.Children.SelectMany(GetAllNestedObjects)).ToList();
	}
	
	internal static TemplateObjectState ConvertToTemplateObjectState(TechObjectTemplatedStates state)
    {
	    // Unknown and any unlisted state fall back to CreatedInETp.
	    return state switch
	    {

		    TechObjectTemplatedStates.Unknown => TemplateObjectState.CreatedInETp,
		    TechObjectTemplatedStates.Original => TemplateObjectState.NonTtpOrETp,
		    TechObjectTemplatedStates.CreatedInTtp => TemplateObjectState.Templated,
		    TechObjectTemplatedStates.Modified => TemplateObjectState.Modified,
		    TechObjectTemplatedStates.CreatedInEtp => TemplateObjectState.AddedInETp,
		    TechObjectTemplatedStates.Excluded => TemplateObjectState.ExcludedOrHidden,
		    _ => TemplateObjectState.CreatedInETp
	    };
    }
	
	/// <summary>
	/// Builds a root node and its subtree, waits for all queued node filling, then tags the node
	/// with its templated type. For an ETP root, IsTtp is set to true unless present, and each
	/// variative technology is built as a separate TTP root with the same link and model item. It
	/// is then marked by AddTemplatedData and compared against this ETP node by
	/// AddTtpExcludedObjects. TTP roots do not recurse further, since only Etp triggers this
	/// branch.
	/// </summary>
	private async Task<ProcessableObject> CreateProcessableObject(ITechObject rootObject, ITechObjectsLink link, TechTemplatedType templatedType, PresentationModelItemDto modelItem, CancellationToken cancellationToken)
	{
		// Поместить в дерево объектов
		var processableObject = await CreateProcessableObject(rootObject, link, cancellationToken);
		_DataSource!.ObjectsTree.Root.Children.Add(processableObject);

		await FillProcessableObjectChildren(processableObject, rootObject, modelItem.Items, cancellationToken);
		// Needed before tagging or templating, because node attributes and the _ObjectsLinks
		// entries are filled inside runner tasks.
		await _BoundedTaskRunner.WaitAllAsync();

		processableObject.Attributes.Add(new ProcessableObjectAttribute("TechTemplatedType")
			{ Value = new IntegerValue { Value = (int)templatedType } });

		if (templatedType == TechTemplatedType.Etp)
		{
			if (!processableObject.Attributes.Contains("IsTtp"))
			{
				processableObject.Attributes.Add(new ProcessableObjectAttribute("IsTtp")
					{ Value = new BooleanValue { Value = true } });
			}

			var templateManager = _Context.Repository.TemplateManager;
			var technologies = await templateManager.GetVariativeTechnologies(rootObject, cancellationToken);

			foreach (var technology in technologies)
			{
				var replacementObj = await CreateProcessableObject(technology, link, TechTemplatedType.Ttp, modelItem, cancellationToken);

				await AddTemplatedData(replacementObj, cancellationToken);
				
				await AddTtpExcludedObjects(replacementObj, processableObject, cancellationToken);
			}
		}

		return processableObject;
	}
}
