/*
 * Builds trees of tech-data objects from their links and returns each tree with the matching
 * filter-link entries. Build groups links by source object and descends from the root. It either
 * takes every reachable link or uses the first presentation model item, whose child filters pick
 * links through the repository at each level. FilterByStructure prunes an existing tree to the
 * branches named in a nested expand request, and GetChildTreeByLink cuts out a subtree by link id.
 * FillTreeFromDataList copies data from a flat list onto nodes by link id. The only instance state
 * is the path set used by the full build.
 */
using Welletec.Vertical.Core;
using Welletec.Vertical.Web.DataTransferObjects;

namespace Welletec.Vertical.Web.Server;

/// <summary>
/// Билдер дерева объектов тех. данных
/// </summary>
internal class TechObjectsTreeBuilder
{
	/// <summary>
	/// Used in Build to look up object types and, in the model-driven build, to filter links
	/// through BatchOperations.
	/// </summary>
	private readonly ITechDataRepository _Repository;

	/// <summary>
	/// Object ids on the current descent path of the full build. An id is added on entry and
	/// removed on exit, so a cycle stops the descent while the same object can still appear on
	/// separate branches. Every call on this instance shares the set.
	/// </summary>
	private readonly HashSet<int> _BuildPathObjectIds = [];

	#region Конструкторы

	/// <summary>
	/// Конструктор класса
	/// </summary>
	/// <param name="repository">Репозиторий ТД</param>
	public TechObjectsTreeBuilder(ITechDataRepository repository)
	{
		_Repository = repository;
	}

	#endregion

	#region Публичные методы

	/// <summary>
	/// Фильтрация дерева по раскрываемой структуре
	/// </summary>
	/// <param name="treeItem">Дерево объектов ТД</param>
	/// <param name="expandItems">Структура раскрытия</param>
	/// <param name="links">Коллекция существующих</param>
	public static TechObjectFullTreeItem FilterByStructure(TechObjectsTreeItemDto treeItem, TechObjectTreeItemRequestDto expandItems, List<TechObjectsFilterLink> links)
	{
		var result = new TechObjectFullTreeItem
		{
			TreeItem = treeItem,
			Links = []
		};
		// ToDictionary throws if two entries in links share a link id.
		var linksDict = links.ToDictionary(item => item.Link.Id);

		// The root's own link is added first, so it leads the collected list.
		if (treeItem.Link is { } treeLink && linksDict.TryGetValue(treeLink.Id, out var rootLink))
		{
			result.Links.Add(rootLink);
		}

		// The tree is changed in place: collapsed nodes get empty Items, so the returned TreeItem
		// is the same object as the input, now pruned.
		FilterByStructureRecursive(treeItem, expandItems, linksDict, result.Links);

		return result;
	}

	private static void FilterByStructureRecursive(TechObjectsTreeItemDto treeItem, TechObjectTreeItemRequestDto expandItems, Dictionary<int, TechObjectsFilterLink> linksDict, List<TechObjectsFilterLink> collectedLinks)
	{
		// The request asks to expand below a node that has no children, so the request does not
		// match the tree and an exception is thrown.
		if (treeItem.Items is null || treeItem.Items.Count == 0)
		{
			if (expandItems.Children.Count != 0)
			{
				throw new InvalidOperationException(Resources.NotFoundLinkById);
			}
			return;
		}
		// An empty Children list expands this node by one level. Its direct children are kept and
		// their links collected, but their own subtrees are cut off.
		if (expandItems.Children.Count == 0)
		{
			foreach (var child in treeItem.Items)
			{
				if (child.Link is { } childLink && linksDict.TryGetValue(childLink.Id, out var link))
				{
					collectedLinks.Add(link);
				}
				child.Items = [];
			}
		}
		else
		{
			// A duplicate LinkId in the request throws here. Requested ids matching no child are
			// ignored. Example: if the request is Children [{LinkId 5}] and the children have
			// links 5 and 7, both links are collected, 5 is descended into and 7's Items are
			// emptied.
			var requestedExpand = expandItems.Children.ToDictionary(item => item.LinkId);
			foreach (var child in treeItem.Items)
			{
				if (child.Link is { } childLink && linksDict.TryGetValue(childLink.Id, out var link))
				{
					collectedLinks.Add(link);
				}
				if (child.Link is { } childLink2 && requestedExpand.TryGetValue(childLink2.Id, out var expandChild))
				{
					FilterByStructureRecursive(child, expandChild, linksDict, collectedLinks);
				}
				else
				{
					child.Items = [];
				}
			}
		}
	}

	/// <summary>
	/// Строит дерево обхектов ТД
	/// </summary>
	/// <param name="rootObj">Объект типа ТД</param>
	/// <param name="links">Связи объекта рекурсивно</param>
	/// <param name="presentationModel">Модель представления</param>
	public TechObjectFullTreeItem Build(ITechObject rootObj, List<ITechObjectsLink> links, PresentationModelDto presentationModel)
	{
		var resultFilterLinks = new List<TechObjectsFilterLink>() { };
		var rootModelItem = new TechObjectsTreeItemDto()
		{
			SourceObject = rootObj.ToDto(),
			Items = []
		};

		if (links.Count == 0)
		{
			return new TechObjectFullTreeItem
			{
				TreeItem = rootModelItem,
				Links = resultFilterLinks
			};
		}
		// The dictionary maps each object id to its outgoing links, and the descent looks up each
		// link's Object2.Id in it.
		var sourceLinks = links.GroupBy(item => item.Object1.Id).ToDictionary(group => group.Key, group => group.ToList());

		// With no presentation model, every link reachable from the root is placed in the tree.
		if (presentationModel is null)
		{
			BuildFullTreeRecursive(rootObj.Id, sourceLinks, rootModelItem.Items, resultFilterLinks, []);
			return new TechObjectFullTreeItem()
			{
				TreeItem = rootModelItem,
				Links = resultFilterLinks
			};
		}

		// Only the first model item is used. If there is none, the filter is parsed from an empty
		// string.
		var modelItem = presentationModel.Items.FirstOrDefault();
		var filter = TechObjectsTreeModelItemFilter.Parse(modelItem?.Filter ?? string.Empty);

		// The root passes if its type id is listed or its type derives from a listed type, and ids
		// the repository cannot resolve are skipped. Example: with filter types {10}, a root of
		// type 12 derived from type 10 passes.
		if (!filter.TypesIds.Contains(rootObj.Type.Id) && !filter.TypesIds.Any(item =>
		{
			var filterModel = _Repository.Model.ObjectsTypes.GetById(item);
			return filterModel is not null && rootObj.Type.IsDerivedFrom(filterModel);
		})) // Спец. сценарий: если нет подходящей модели, то возвращаем пустое дерево.
		{
			return new TechObjectFullTreeItem
			{
				TreeItem = rootModelItem,
				Links = resultFilterLinks
			};
		}
		BuildFullTreeRecursive(rootObj.Id, sourceLinks, modelItem, rootModelItem.Items, resultFilterLinks, []);
		return new TechObjectFullTreeItem
		{
			TreeItem = rootModelItem,
			Links = resultFilterLinks
		};
	}

	/// <summary>
	/// Получить дочернее дерево ( линк + дочерние элементы ) и связи с линком
	/// </summary>
	/// <param name="linkId">Идентификатор линка</param>
	/// <param name="treeObject">Из которого получаем дерево</param>
	/// <param name="links">Из которых получаем линки</param>
	public TechObjectFullTreeItem GetChildTreeByLink(int linkId, TechObjectsTreeItemDto treeObject, List<TechObjectsFilterLink> links)
	{
		// A depth-first search returns the first node whose link id matches, and this can be the
		// root itself.
		var tree = FindTreeItemByLinkIdRecursive(linkId, treeObject);
		// If no node matches, the original tree is returned with no links.
		if (tree is null)
		{
			return new TechObjectFullTreeItem
			{
				TreeItem = treeObject,
				Links = []
			};
		}
		var dict = links.ToDictionary(t => t.Link.Id);
		var result = new List<TechObjectsFilterLink>() { };
		// Links are gathered from the found node and everything below it.
		CollectLinksRecursive(tree, dict, result);
		return new TechObjectFullTreeItem
		{
			TreeItem = tree,
			Links = result
		};
	}

	public TechObjectsTreeItemDto FillTreeFromDataList(TechObjectsTreeItemDto tree, List<TechObjectsTreeItemDto> dataSource, bool isLinkEntriesRequired)
	{
		// An empty source leaves the tree untouched.
		if (!dataSource.Any())
		{
			return tree;
		}
		// Entries with no link or a non-positive link id are dropped. Entries sharing a link id
		// keep their source order: the first is applied to the node and the rest become variants.
		var dataDict = dataSource
			.Where(item => item.Link is { Id: > 0 })
			.GroupBy(item => item.Link!.Id)
			.ToDictionary(group => group.Key, group => group.ToList());

		FillItemRecursive(tree, dataDict, isLinkEntriesRequired);

		return tree;
	}
	#endregion

	#region Приватные методы

	/// <summary>
	/// Строит полное дерево рекурсивно
	/// </summary>
	/// <param name="objectId">Идентификатор родительского объекта</param>
	/// <param name="sourceLinks">Словарь связей по родительскому обхекту</param>
	/// <param name="children">Дочерние элементы дерева</param>
	/// <param name="result">Коллекция для сбора узлов дерева</param>
	/// <param name="processedLinkIds">Словарь для уникальности узлов дерева</param>
	private void BuildFullTreeRecursive(int objectId, Dictionary<int, List<ITechObjectsLink>> sourceLinks, List<TechObjectsTreeItemDto> children, List<TechObjectsFilterLink> result, HashSet<int> processedLinkIds)
	{
		// Short-circuit: the id is added to the path only when the object has outgoing links, so
		// the early return never leaves an id behind.
		if (!sourceLinks.TryGetValue(objectId, out var links) || !_BuildPathObjectIds.Add(objectId))
		{
			return;
		}
		foreach (var link in links)
		{
			var treeItem = new TechObjectsTreeItemDto()
			{
				Link = link.ToDto(),
				Filter = string.Empty,
				Items = []
			};
			children.Add(treeItem);

			// In the full build every entry's Filter is the empty string taken from the tree item.
			if (processedLinkIds.Add(link.Id))
			{
				result.Add(
					new TechObjectsFilterLink()
					{
						Filter = treeItem.Filter,
						Link = link
					}
				);

			}
			// processedLinkIds only removes duplicates from result; descent stops at objects that
			// are already on the current path.
			BuildFullTreeRecursive(link.Object2.Id, sourceLinks, treeItem.Items, result, processedLinkIds);
		}
		// Example: with links A→B, A→C, B→D and C→D, D is built under both B and C. A link D→A
		// would stop at A, because A is still on the path.
		_BuildPathObjectIds.Remove(objectId);
	}

	/// <summary>
	/// Строит дерево по модели представления
	/// </summary>
	/// <param name="objectId">Идентификатор родительского объекта</param>
	/// <param name="sourceLinks">Словарь связей по родительскому обхекту</param>
	/// <param name="modelItem">Модель представления</param>
	/// <param name="children">Дочерние элементы дерева</param>
	/// <param name="result">Коллекция для сбора элементов дерева</param>
	/// <param name="processedLinkIds">Словарь для уникальности узлов дерева</param>
	private void BuildFullTreeRecursive(int objectId, Dictionary<int, List<ITechObjectsLink>> sourceLinks, PresentationModelItemDto modelItem, List<TechObjectsTreeItemDto> children, List<TechObjectsFilterLink> result, HashSet<int> processedLinkIds)
	{
		// This overload keeps no path set. Each level passes the matched model child down as the
		// next model item, so the depth is bounded by how deeply the model nests.
		if (!sourceLinks.TryGetValue(objectId, out var links))
		{
			return;
		}
		foreach (var child in modelItem.Items)
		{
			// Each model child's filter selects from the object's outgoing links. A link matching
			// several children appears once for each, carrying the filter that matched.
			var links2 = _Repository.BatchOperations.FilterLinks(links, [child.Filter]);
			if (links2.Any())
			{
				foreach (var otherLink in links2)
				{
					var itemDto = new TechObjectsTreeItemDto()
					{
						Link = otherLink.Link.ToDto(),
						Filter = otherLink.Filter,
						Items = []
					};
					children.Add(itemDto);
					if (processedLinkIds.Add(otherLink.Link.Id))
					{
						result.Add(otherLink);
					}
					BuildFullTreeRecursive(otherLink.Link.Object2.Id, sourceLinks, child, itemDto.Items, result, processedLinkIds);
				}
			}
		}
	}

	/// <summary>
	/// Найти элемент дерева по ID
	/// </summary>
	/// <param name="targetLinkId">ID для поиска</param>
	/// <param name="tree">Дерево</param>
	private TechObjectsTreeItemDto? FindTreeItemByLinkIdRecursive(int targetLinkId, TechObjectsTreeItemDto tree)
	{
		// A null Link never matches, since a null int? compared with an int is false.
		if (tree.Link?.Id == targetLinkId)
		{
			return tree;
		}
		foreach (var child in tree.Items ?? [])
		{
			var result = FindTreeItemByLinkIdRecursive(targetLinkId, child);
			if (result is not null)
			{
				return result;
			}
		}
		return null;
	}

	/// <summary>
	/// Собрать коллекцию линков из дерева
	/// </summary>
	/// <param name="treeItem">Дерево</param>
	/// <param name="dict">Словарь для сопоставления</param>
	/// <param name="result">Итоговая коллекция линков</param>
	private void CollectLinksRecursive(TechObjectsTreeItemDto treeItem, Dictionary<int, TechObjectsFilterLink> dict, List<TechObjectsFilterLink> result)
	{
		// Nodes whose link is missing from dict are skipped, but their descendants are still
		// visited, parents before children.
		if (treeItem.Link is { } link && dict.TryGetValue(link.Id, out var otherLink))
		{
			result.Add(otherLink);
		}
		foreach (var child in treeItem.Items ?? [])
		{
			CollectLinksRecursive(child, dict, result);
		}
	}

	/// <summary>
	/// Заполнить дерево из коллекции
	/// </summary>
	/// <param name="treeItem">Дерево для заполнения</param>
	/// <param name="dataSource">Источник данных</param>
	/// <param name="isLinkEntriesRequired">Разворачивать входы технологии</param>
	private void FillItemRecursive(TechObjectsTreeItemDto treeItem, Dictionary<int, List<TechObjectsTreeItemDto>> dataSource, bool isLinkEntriesRequired)
	{
		if (treeItem is not null)
		{
			// Only the first entry for the link id is copied onto the node. Later entries are
			// handled by the parent's loop.
			if (treeItem.Link?.Id > 0 && dataSource.TryGetValue(treeItem.Link.Id, out var values))
			{
				var template = values[0];
				treeItem.SourceObject = template.SourceObject;
				treeItem.Filter = template.Filter;
				treeItem.AssignedTechnologies = template.AssignedTechnologies;
				treeItem.AssignedOperations = template.AssignedOperations;
				treeItem.DynamicStatus = template.DynamicStatus;
				treeItem.Order = template.Order;
				treeItem.Columns = template.Columns;
				treeItem.EntriesIds = template.EntriesIds;
				treeItem.Link.Entry = template.Link?.Entry;
			}
		}

		if (treeItem?.Items is not null)
		{
			List<TechObjectsTreeItemDto> resultList = [];
			foreach (var item in treeItem.Items)
			{
				FillItemRecursive(item, dataSource, isLinkEntriesRequired);
				resultList.Add(item);
				// When isLinkEntriesRequired is set, each entry after the first becomes a new
				// sibling placed right after the original. Each one shares the original's
				// already-filled Items list instance rather than a copy.
				if (item?.Link?.Id > 0
					&& dataSource.TryGetValue(item.Link.Id, out var childData)
					&& isLinkEntriesRequired)
				{
					for (int i = 1; i < childData.Count; i++)
					{
						var itemVariant = childData[i];
						resultList.Add(new TechObjectsTreeItemDto()
						{
							SourceObject = itemVariant.SourceObject,
							Filter = itemVariant.Filter,
							AssignedTechnologies = itemVariant.AssignedTechnologies,
							AssignedOperations = itemVariant.AssignedOperations,
							DynamicStatus = itemVariant.DynamicStatus,
							Order = itemVariant.Order,
							Columns = itemVariant.Columns,
							Link = itemVariant.Link,
							EntriesIds = itemVariant.EntriesIds,
							Items = item.Items
						});
					}
				}
			}
			// Groups follow the order in which each Filter first appears. Within a group, a
			// positive Order sorts ascending and zero or negative goes last, with ties broken by
			// link id or else source object id. Example: Orders 3, 0, 1 end up as 1, 3, 0.
			treeItem.Items = resultList
				.GroupBy(item => item.Filter)
				.SelectMany(group => group
					.OrderBy(item => item.Order > 0 ? item.Order : int.MaxValue)
					.ThenBy(item => item.Link?.Id ?? item.SourceObject.Id))
				.ToList();
		}
	}
	#endregion
}
