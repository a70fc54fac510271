/*
 * Implements ITechObjectsLinksSource on top of a TechDataRepository, reading and editing links
 * between tech objects through the repository's Loodsman client. GetByIds makes two link-info
 * requests: one for link records and one for attribute records. It then loads both end objects of
 * every link in one batch and resolves the type-link from the repository model before building
 * TechObjectsLink instances. GetById, Find and the explicit interface members all forward into
 * these methods. Deletion sends UpLink requests with DelLink set. CreateCopy creates a new link
 * through the first object's Links and then carries over the quantity and the attribute values
 * allowed for copying.
 */
namespace Welletec.Vertical.Core.Loodsman
{
	using Welletec.Vertical.Loodsman;

	internal abstract partial class TechObjectsLinksSourceBase : ITechObjectsLinksSource
	{
		/// <summary>
		/// Shared with derived classes; it supplies the client, the model (object, link and
		/// attribute types) and the object store used below.
		/// </summary>
		protected readonly TechDataRepository Repository;

		protected TechObjectsLinksSourceBase(TechDataRepository repository)
		{
			Repository = repository;
		}

		#region ITechObjectsLinksSource members

		//----------------------------------------------------------------------------------------------
		public async Task<TechObjectsLink?> GetById(int id, CancellationToken cancellationToken)
		{
			// Wraps the id in a one-element collection and picks the matching entry; GetByIds only
			// ever adds TechObjectsLink instances, so the cast holds, and the result is null when
			// the id yields no link.
			var result = await GetByIds([id], cancellationToken);
			return (TechObjectsLink?)result.FirstOrDefault(item => item.Id == id);
		}

		//----------------------------------------------------------------------------------------------
		public async Task<IReadOnlyList<ITechObjectsLink>> GetByIds(IEnumerable<int> ids,
			CancellationToken cancellationToken)
		{
			var result = new List<ITechObjectsLink>();

			// An empty id set returns an empty list without any request to the client.
			if (!ids.Any())
			{
				return result;
			}

			// Link records are requested with mode 2, and only entries of type
			// GetInfoAboutLinkMode2OutputDto are kept; any other entry type is dropped.
			var links = (await Repository.LoodsmanClient.ObjectInfo.GetInfoAboutLinksByIdsAsync(ids, 2, cancellationToken))
				.OfType<GetInfoAboutLinkMode2OutputDto>()
				.ToList();

			// With no link records there is nothing to build, so the second request is skipped.
			if (links.Count == 0)
			{
				return result;
			}

			// Mode-1 records are fetched only to read MaxQuantity for quantity-based links further
			// down.
			var attrs = (await Repository.LoodsmanClient.ObjectInfo.GetInfoAboutLinksByIdsAsync(ids, 1, cancellationToken))
				.OfType<GetInfoAboutLinkMode1OutputDto>()
				.ToList();

			// Parent and child ids of all links are merged and deduplicated for one batch load;
			// for links 10→11 and 10→12 the request is for 10, 11 and 12. Null results are
			// dropped, and ToDictionary throws if two objects share an Id.
			var objects = (await Repository.Objects.GetByIds(links.SelectMany(x => new[] { x.ParentId, x.ChildId }).Distinct(), cancellationToken))
				.Where(item => item != null)
				.ToDictionary(item => item.Id);

			// The loop follows the order of the requested ids, so the result keeps that order; an
			// id with no link record is skipped, and a repeated id gives a repeated entry.
			foreach (var id in ids)
			{
				var linkData = links.FirstOrDefault(item => item.LinkId == id);
				if (linkData != null)
				{
					ITechObject? parentObject;
					ITechObject? childObject;
					// Both ends must have loaded; if either is missing the whole call fails rather
					// than returning a partial list.
					if (!objects.TryGetValue(linkData.ParentId, out parentObject)
						 || !objects.TryGetValue(linkData.ChildId, out childObject))
					{
						throw new TechDataRepositoryException(Resources.FailedToGetLink);
					}
					// The child is wrapped again as a new TechObject built from its DTO together
					// with the link id, and this wrapper is the second end stored in the link; its
					// Type drives the type-link lookup.
					var reversedLink = new TechObject(childObject.ToDto(), id, Repository);
					var linkType = Repository.Model.LinksTypes.GetByName(linkData.LinkTypeName);
					// Looks for a direct type-link from the parent's type to the child's type with
					// the named link type and takes the first match; no match throws the same
					// error as a missing end.
					var linkTypeToObjectType = Repository.Model.ObjectsTypesLinks.Find(parentObject.Type, reversedLink.Type, linkType, TechObjectsTypesLinkDirection.Direct)
						?.FirstOrDefault();
					if (linkTypeToObjectType == null)
					{
						throw new TechDataRepositoryException(Resources.FailedToGetLink);
					}

					// Quantity is read only when the type-link is quantity-based, from the mode-1
					// record with the same id; it stays null when that record is absent.
					double? quantity = linkTypeToObjectType.IsQuantity
						? attrs.FirstOrDefault(item => item.Id == id)?.MaxQuantity : null;

					result.Add(new TechObjectsLink(linkData.LinkId, parentObject, reversedLink, linkTypeToObjectType, false, quantity, linkData.LinkOrder, Repository));
				}
			}

			return result;
		}

		//----------------------------------------------------------------------------------------------
		public async Task DeleteById(int id, CancellationToken cancellationToken)
		{
			// A single deletion is an UpLink request with DelLink set for that link id.
			var data = new UpLinkInputDto
			{
				DelLink = true,
				LinkId = id
			};
			await Repository.LoodsmanClient.EditObject.UpLinkAsync(data, cancellationToken);
		}

		//----------------------------------------------------------------------------------------------
		public async Task DeleteByIds(List<int> ids, CancellationToken cancellationToken)
		{
			// Builds one delete request per id and sends them all in a single UpLinks call.
			var data = ids.Select(item => new UpLinkInputDto
			{
				DelLink = true,
				LinkId = item
			}).ToList();
			var input = new UpLinksInputDto {ObjectsData = data};
			await Repository.LoodsmanClient.EditObject.UpLinksAsync(input, cancellationToken);
		}
		#endregion


		//----------------------------------------------------------------------------------------------
		public async Task<IReadOnlyList<ITechObjectsLink>> Find(string linkName, TechObjectsTypesLinkDirection direction,
			List<ITechObject> objects, CancellationToken cancellationToken)
		{
			// Wraps the single link name in an array and reorders the arguments for the multi-name
			// Find.
			return await Find(objects, [linkName], direction, cancellationToken);
		}

		//----------------------------------------------------------------------------------------------
		public async Task<ITechObjectsLink> CreateCopy(ITechObjectsLink copyLink, ITechObject object1, ITechObject object2,
			CancellationToken cancellationToken)
		{
			// The new link goes from object1 to object2 with the same link type as the source
			// link.
			var newLink = await object1.Links.Create(object2, copyLink.ObjectsTypesLink.LinkType, cancellationToken);

			// Quantity is copied only when both the new and the source type-links are
			// quantity-based and the source has a value; that value is passed as both arguments of
			// ChangeQuantity.
			if (newLink.ObjectsTypesLink.IsQuantity && copyLink.ObjectsTypesLink.IsQuantity)
			{
				if (copyLink.Quantity.HasValue)
				{
					await newLink.ChangeQuantity(copyLink.Quantity.Value, copyLink.Quantity.Value, cancellationToken);
				}
			}

			// Attributes whose Id is -1 are excluded before any copying.
			var attributes = (await copyLink.Attributes.GetAll(cancellationToken))
				.Where(item => item.Id != -1).ToList();

			// With no attributes left, the link is returned without the metadata request.
			if (attributes?.Count == 0)
			{
				return newLink;
			}

			// Вычисляем множество КОПИРОВАТЬ parent->child->link
			var fromTypes = await Repository.LoodsmanClient.MetadataCustom.GetTypesLinkAttributesByIdsAsync(object1.Type.ExternalId,
				object2.Type.ExternalId, copyLink.ObjectsTypesLink.LinkType.ExternalId, cancellationToken);
			// Keeps the attribute type ids whose OnCreateCopy flag is 1; if the metadata call
			// returns null, copyAttrs is null and no filtering is applied, so every fetched
			// attribute is copied.
			var copyAttrs = fromTypes?.Where(item => item.OnCreateCopy == 1).Select(item => item.Id);
			if (copyAttrs != null)
			{
				// Matches on the external id of each attribute's attribute type.
				attributes = attributes?.Where(item => copyAttrs.Contains(item.ObjectsTypesLinkAttribute.AttributeType.ExternalId)).ToList();
			}

			// The copy call is made only when at least one attribute passed the filter.
			if (attributes?.Count > 0)
			{
				await newLink.CopyAttributesValues(attributes, cancellationToken);
			}

			return newLink;
		}

		//----------------------------------------------------------------------------------------------
		protected bool IsInstanceOf(int objectTypeId, string typeName)
		{
			// An unknown type id is never an instance of anything.
			var objType = Repository.Model.ObjectsTypes.GetById(objectTypeId);
			if (objType == null)
			{
				return false;
			}

			// An exact name match succeeds without looking up the named type.
			if (objType.Name == typeName)
			{
				return true;
			}

			// A name that resolves to no type gives false; otherwise the answer comes from
			// IsDerivedFrom.
			var baseType = Repository.Model.ObjectsTypes.GetByName(typeName);
			if (baseType == null)
			{
				return false;
			}

			return objType.IsDerivedFrom(baseType);
		}

		//----------------------------------------------------------------------------------------------
		private QuickParameterValueDto ConvertRuleParameter(TechDataDynamicModeParameter parameter)
		{
			// Only AttributeType parameters get a name, resolved from the attribute type with the
			// parameter's Id; every other parameter type keeps an empty name.
			var prmName = string.Empty;
			if (parameter.Type == TechDataDynamicModeRuleParameterType.AttributeType)
			{
				prmName = Repository.Model.AttributesTypes.GetById(parameter.Id)?.Name;
				// A missing attribute type or an empty name throws, so an attribute rule is never
				// sent without a name.
				if (string.IsNullOrEmpty(prmName))
				{
					throw new TechDataRepositoryException(Resources.EffectivityParameterNotFound);
				}
			}
			return new QuickParameterValueDto
			{
				Type = (int)parameter.Type,
				Name = prmName,
				Value = parameter.Value,
				IsAnyValue = parameter.AllowAnyValue
			};
		}

		//----------------------------------------------------------------------------------------------
		async Task<ITechObjectsLink?> ITechObjectsLinksSource.GetById(int id, CancellationToken cancellationToken)
		{
			// The explicit interface members from here on only await the class's own methods, so
			// behaviour changes belong in those methods.
			return await GetById(id, cancellationToken);
		}

		//----------------------------------------------------------------------------------------------
		async Task<IReadOnlyList<ITechObjectsLink>> ITechObjectsLinksSource.GetByIds(IEnumerable<int> ids,
			CancellationToken cancellationToken)
		{
			return await GetByIds(ids, cancellationToken);
		}

		//----------------------------------------------------------------------------------------------
		async Task ITechObjectsLinksSource.DeleteById(int id, CancellationToken cancellationToken)
		{
			await DeleteById(id, cancellationToken);
		}

		//----------------------------------------------------------------------------------------------
		async Task ITechObjectsLinksSource.DeleteByIds(List<int> ids, CancellationToken cancellationToken)
		{
			await DeleteByIds(ids, cancellationToken);
		}

		//----------------------------------------------------------------------------------------------
		async Task<IReadOnlyList<ITechObjectsLink>> ITechObjectsLinksSource.Find(List<ITechObject> objects, string linkName,
			TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken)
		{
			// Restores the argument order expected by the public Find overload.
			return await Find(linkName, direction, objects, cancellationToken);
		}

		//----------------------------------------------------------------------------------------------
		async Task<IReadOnlyList<ITechObjectsLink>> ITechObjectsLinksSource.Find(ITechObject techObject, string linkName,
			string? typeName, TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken)
		{
			return await Find(techObject, linkName, typeName, direction, cancellationToken);
		}

		//----------------------------------------------------------------------------------------------
		async Task<IReadOnlyList<ITechObjectsLink>> ITechObjectsLinksSource.Find(List<ITechObject> objects,
			IEnumerable<string> linkNames, TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken)
		{
			return await Find(objects, linkNames, direction, cancellationToken);
		}

		//----------------------------------------------------------------------------------------------
		async Task<bool> ITechObjectsLinksSource.Any(ITechObject techObject, string linkName,
			TechObjectsTypesLinkDirection direction, string typeName, CancellationToken cancellationToken)
		{
			return await Any(techObject, linkName, direction, typeName, cancellationToken);
		}

		//----------------------------------------------------------------------------------------------
		async Task<bool> ITechObjectsLinksSource.Any(ITechObject techObject, string linkName,
			TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken)
		{
			return await Any(techObject, linkName, direction, cancellationToken);
		}

		//----------------------------------------------------------------------------------------------
		async Task<ITechObjectsLink> ITechObjectsLinksSource.CreateCopy(ITechObjectsLink copyLink, ITechObject object1,
			ITechObject object2, CancellationToken cancellationToken)
		{
			return await CreateCopy(copyLink, object1, object2, cancellationToken);
		}

		//----------------------------------------------------------------------------------------------
		async Task<IReadOnlyList<TechObjectFindPathResult>> ITechObjectsLinksSource.FindObjectsPath(int objectId1,
			int objectId2, CancellationToken cancellationToken)
		{
			// Path searches, object link listing and recursive retrieval also just await the
			// class's own methods.
			return await FindObjectsPath(objectId1, objectId2, cancellationToken);
		}

		//----------------------------------------------------------------------------------------------
		async Task<IReadOnlyList<ITechObjectsLink>> ITechObjectsLinksSource.GetObjectLinks(ITechObject techObject,
			TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken)
		{
			return await GetObjectLinks(techObject, direction, cancellationToken);
		}

		//----------------------------------------------------------------------------------------------
		async Task<IReadOnlyList<ITechObjectsLink>> ITechObjectsLinksSource.FindLinksPath(int rootObjectId,
			ITechObjectsLink link, CancellationToken cancellationToken)
		{
			return await FindLinksPath(rootObjectId, link, cancellationToken);
		}

		//----------------------------------------------------------------------------------------------
		async Task<IReadOnlyList<IReadOnlyList<ITechObjectsLink>>> ITechObjectsLinksSource.FindAllLinksPaths(int objectId1,
			int objectId2, CancellationToken cancellationToken)
		{
			return await FindAllLinksPaths(objectId1, objectId2, cancellationToken);
		}

		//----------------------------------------------------------------------------------------------
		async Task<IReadOnlyList<ITechObjectsLink>> ITechObjectsLinksSource.GetAllRecursive(ITechObject techObject,
			CancellationToken cancellationToken)
		{
			return await GetAllRecursive(techObject, cancellationToken);
		}
	}
}
