/*
 * Maps the ITechObjectsSource operations onto a TechDataRepository: reading, searching, creating,
 * copying, versioning and deleting technical objects all become calls on the repository's
 * LoodsmanClient and PolynomClient, and the results are wrapped as TechObject instances. The
 * explicit interface members only await the public or private methods of the same name. Reads turn
 * raw property or search rows into TechObjectDto through ConvertDto, which maps external type and
 * state ids onto model ids and works out read-only status from the session checkout id. Recursive
 * copy and delete walk the link tree, run child work in tasks limited by a SemaphoreSlim sized
 * Globals.BatchSize, and gather per-object errors into result objects instead of throwing. Create
 * and delete permissions come from the model's type-state permissions for the current user's
 * roles.
 */
using System.Collections.Concurrent;
using System.Text;
using System.Text.Json;
using Welletec.Measurements;
using Welletec.Vertical.Loodsman;
using Welletec.Vertical.Polynom;

using FileInfo = Welletec.Vertical.Loodsman.FileInfo;

namespace Welletec.Vertical.Core.Loodsman;

/// <summary>
/// Holds no state of its own besides the repository, so every call reads the model, the session
/// context and the clients through it at call time.
/// </summary>
internal class TechObjectsSource : ITechObjectsSource
{
	/// <summary>
	/// Provides the service clients (LoodsmanClient, and PolynomClient, which may be null), the
	/// object model with types, states and type links, the session Context, and the Objects and
	/// ObjectsLinks sources used to re-read created items.
	/// </summary>
	private readonly TechDataRepository _Repository;
	public TechObjectsSource(TechDataRepository repository)
	{
		_Repository = repository;
	}

	/// <summary>
	/// The public GetById returns a nullable object, so a missing id reaches interface callers as
	/// null even though this signature is declared non-null.
	/// </summary>
	async Task<ITechObject> ITechObjectsSource.GetById(int id, CancellationToken cancellationToken)
	{
		return await GetById(id, cancellationToken);
	}
	async Task<IReadOnlyList<ITechObject>> ITechObjectsSource.GetByIds(IEnumerable<int> ids, CancellationToken cancellationToken)
	{
		return await GetByIds(ids, cancellationToken);
	}
	async Task<IReadOnlyList<ITechObject>> ITechObjectsSource.GetAllByType(ITechObjectType type, CancellationToken cancellationToken)
	{
		return await GetAllByType(type, cancellationToken);
	}
	async Task<IReadOnlyList<ITechObject>> ITechObjectsSource.GetAllByType(ITechObjectType type, IEnumerable<(string, string)> attributes, CancellationToken cancellationToken)
	{
		return await GetAllByType(type, attributes, cancellationToken);
	}
	async Task<IReadOnlyList<ITechObject>> ITechObjectsSource.GetAllByTypes(IEnumerable<ITechObjectType> types, string name, CancellationToken cancellationToken)
	{
		return await GetAllByTypes(types, name, cancellationToken);
	}
	async Task<ITechObject> ITechObjectsSource.Create(ITechObjectType type, string name, CancellationToken cancellationToken)
	{
		return await Create(type, name, cancellationToken);
	}
	async Task<ITechObject> ITechObjectsSource.CreateFromPolynom(string location, IReadOnlyList<int> typesIds, string name, CancellationToken cancellationToken)
	{
		return await CreateFromPolynom(location, typesIds, name, cancellationToken);
	}
	async Task ITechObjectsSource.DeleteByIds(ICollection<int> ids, CancellationToken cancellationToken)
	{
		await DeleteByIds(ids, cancellationToken);
	}
	async Task<TechObjectDeleteResultDto> ITechObjectsSource.Delete(ITechObjectsLink link, bool recursive, CancellationToken cancellationToken)
	{
		return await Delete(link, recursive, cancellationToken);
	}
	async Task<IReadOnlyCollection<TechObjectDeleteResultDto>> ITechObjectsSource.Delete(IReadOnlyCollection<ITechObjectsLink> links, bool recursive, CancellationToken cancellationToken)
	{
		return await Delete(links, recursive, cancellationToken);
	}
	/// <summary>
	/// Forwards to the private overload, which throws when the id cannot be read and, unlike the
	/// link-based overloads, performs no permission check when deleting non-recursively.
	/// </summary>
	async Task<TechObjectDeleteResultDto> ITechObjectsSource.Delete(int objId, bool recursive, CancellationToken cancellationToken)
	{
		return await Delete(objId, recursive, cancellationToken);
	}
	async Task<bool> ITechObjectsSource.Exists(ITechObjectType type, string name, CancellationToken cancellationToken)
	{
		return await Exists(type, name, cancellationToken);
	}
	async Task<bool[]> ITechObjectsSource.Exist((ITechObjectType type, string name)[] objectsNames, CancellationToken cancellationToken)
	{
		return await Exist(objectsNames, cancellationToken);
	}
	bool ITechObjectsSource.CanCreate(ITechObjectType type)
	{
		return CanCreate(type);
	}
	bool ITechObjectsSource.CanDelete(ITechObject obj)
	{
		return CanDelete(obj);
	}
	async Task<TechObjectCopyResult> ITechObjectsSource.CreateCopy(ITechObject parent, ITechObjectsLink prototypeLink, bool recursive, CancellationToken cancellationToken)
	{
		return await CreateCopy(parent, prototypeLink, recursive, cancellationToken);
	}
	async Task<TechObjectCreateVersionResult> ITechObjectsSource.CreateVersion(ITechObject obj, IReadOnlyList<ITechObjectsLink> links, int versionSegmentIndexToIncrease, CancellationToken cancellationToken)
	{
		return await CreateVersion(obj, links, versionSegmentIndexToIncrease, cancellationToken);
	}
	/// <summary>
	/// Forwards to a private method, so GetObjectsCreationActionInfo is reachable only through the
	/// interface.
	/// </summary>
	async Task<IReadOnlyCollection<TechObjectCreationActionInfoResult>> ITechObjectsSource.GetObjectsCreationActionInfo(IReadOnlyList<int> objectsIds, CancellationToken cancellationToken)
	{
		return await GetObjectsCreationActionInfo(objectsIds, cancellationToken);
	}
	public async Task<ITechObject?> GetById(int id, CancellationToken cancellationToken)
	{
		// The service takes ids as one comma-separated string. Only the first returned row is
		// used, and an empty result becomes null rather than an exception.
		GetPropObjects2OutputDto? dto = (await _Repository.LoodsmanClient.ObjectInfo.GetPropObjectsAsync(id.ToString(), 0, cancellationToken)).FirstOrDefault();
		if (dto is null)
		{
			return null;
		}
		// ConvertDto fills the type and state by their external ids; an unknown type or state
		// becomes id 0 instead of failing.
		return new TechObject(ConvertDto(dto), null, _Repository);
	}
	public async Task<IReadOnlyList<ITechObject>> GetByIds(IEnumerable<int> ids, CancellationToken cancellationToken)
	{
		List<ITechObject> result = new();
		// An empty id list returns at once without a server round trip.
		if (!ids.Any())
		{
			return result;
		}
		// For ids {5, 12} the request string is "5,12".
		string idsStr = string.Join(',', ids.Select(id => id.ToString()));
		ICollection<GetPropObjects2OutputDto>? dto = await _Repository.LoodsmanClient.ObjectInfo.GetPropObjectsAsync(idsStr, 0, cancellationToken);
		if (dto is null || !dto.Any())
		{
			return result;
		}
		// The count and order of the result follow what the server returns; ids that match nothing
		// are simply absent, not reported.
		foreach (GetPropObjects2OutputDto item in dto)
		{
			result.Add(new TechObject(ConvertDto(item), null, _Repository));
		}
		return result;
	}
	public async Task<IReadOnlyList<ITechObject>> GetAllByType(ITechObjectType type, CancellationToken cancellationToken)
	{
		// Without a name or attributes, FindObjects sends an empty name mask and an empty
		// attribute list.
		IEnumerable<TechObjectDto> dtos = await FindObjects(new[] { type }, null, null, cancellationToken);
		return dtos.Select(item => new TechObject(item, null, _Repository)).ToList();
	}
	public async Task<IReadOnlyList<ITechObject>> GetAllByType(ITechObjectType type, IEnumerable<(string Name, string Value)> attributes, CancellationToken cancellationToken)
	{
		IEnumerable<TechObjectDto> dtos = await FindObjects(new[] { type }, null, attributes, cancellationToken);
		return dtos.Select(item => new TechObject(item, null, _Repository)).ToList();
	}
	public async Task<IReadOnlyList<ITechObject>> GetAllByTypes(IEnumerable<ITechObjectType> types, string? name, CancellationToken cancellationToken)
	{
		IEnumerable<TechObjectDto> dtos = await FindObjects(types, name, null, cancellationToken);
		return dtos.Select(item => new TechObject(item, null, _Repository)).ToList();
	}
	public async Task<ITechObject?> Create(ITechObjectType type, string name, CancellationToken cancellationToken)
	{
		// Checks uniqueness first, so an existing object of the same type and key name throws
		// before anything is written.
		if (await Exists(type, name, cancellationToken))
		{
			throw new InvalidOperationException(Resources.SimilarObjectAlreadyExistsInDatabase);
		}
		NewObjectInputDto dto = new NewObjectInputDto()
		{
			KeyAttribute = name,
			TypeName = type.Name,
			IsProject = false
		};
		// NewObjectAsync returns the id of the new version, which is then read back through the
		// repository so the caller gets a fully loaded object; a failed read-back throws.
		int idVersion = await _Repository.LoodsmanClient.EditObject.NewObjectAsync(dto, cancellationToken);
		ITechObject? createdObj = await _Repository.Objects.GetById(idVersion, cancellationToken);
		if (createdObj is null)
		{
			throw new InvalidOperationException(Resources.FailedToGetCreatedObject);
		}
		return createdObj;
	}
	/// <summary>
	/// Resolves the classification object at location, picks a type from typesIds whose binding
	/// rules fit it, then creates the object through CreateBoObjectAsync. Unlike Create, a failed
	/// read-back here returns null.
	/// </summary>
	public async Task<ITechObject?> CreateFromPolynom(string location, IReadOnlyList<int> typesIds, string name, CancellationToken cancellationToken)
	{
		if (_Repository.PolynomClient is null)
		{
			throw new InvalidOperationException(Resources.FailedToDeterminePolynomLocation);
		}
		ClassificationObjectDto? polynomObject = await _Repository.PolynomClient.ClassificationObject.GetByLocationAsync(location, cancellationToken);
		if (polynomObject is null)
		{
			throw new InvalidOperationException(string.Format(Resources.NotFoundPolynomObjectByLocation, location));
		}

		// Types are tried in the given order and unknown ids are skipped. Within a type, each rule
		// is checked in turn: a Group must resolve to a group, or failing that a catalog, whose
		// TypeId and ObjectId appear in the classification object's Path; a concept must be
		// realized by the object. A rule with neither passes at once. The first passing rule
		// selects its type and ends both loops.
		ITechObjectType? objectType = null;
		foreach (int typeId in typesIds)
		{
			ITechObjectType? type = _Repository.Model.ObjectsTypes.GetById(typeId);
			if (type is not null)
			{
				foreach (ITechObjectTypeBindingRule rule in type.Binding.Rules)
				{
					if (!string.IsNullOrEmpty(rule.Group))
					{
						// A group is looked up first; a catalog at the same location is tried only
						// when no group exists there.
						ElementGroupDto? group = await _Repository.PolynomClient.ElementGroup.GetByLocationAsync(rule.Group, cancellationToken);
						if (group is not null)
						{
							if (!polynomObject.Path.Any(item => item.TypeId == group.TypeId && item.ObjectId == group.ObjectId))
							{
								// continue skips to the next rule of the same type, not the next
								// type.
								continue;
							}
						}
						else
						{
							ElementCatalogDto? catalog = await _Repository.PolynomClient.ElementCatalog.GetByLocationAsync(rule.Group, cancellationToken);
							if (catalog is null)
							{
								continue;
							}
							if (!polynomObject.Path.Any(item => item.TypeId == catalog.TypeId && item.ObjectId == catalog.ObjectId))
							{
								continue;
							}
						}
					}
					if (!string.IsNullOrEmpty(rule.Сoncept))
					{
						// RealizesAsync asks whether the classification object, identified by
						// ObjectId and TypeId, realizes the concept given by its absolute code;
						// false rejects this rule.
						if (!await _Repository.PolynomClient.OwnerClient.RealizesAsync(new RealizesRequestDto()
						{
							Owner = new IdentifiableObjectDto() { ObjectId = polynomObject.ObjectId, TypeId = polynomObject.TypeId },
							Concepts = new() { new() { AbsoluteCode = rule.Сoncept } }
						}))
						{
							continue;
						}
					}
					objectType = type;
					break;
				}
				if (objectType is not null)
				{
					break;
				}
			}
		}
		// Reached when no type has a passing rule, including an empty typesIds.
		if (objectType is null)
		{
			throw new InvalidOperationException(string.Format(Resources.TypeNotDefinedOfTypesForPolynomObject, polynomObject.Name));
		}
		// WithLinks is false, so the service is asked to create the object from the location
		// without links.
		var dto = new CreateBoObjectInputDto()
		{
			Location = location,
			Type = objectType.Name,
			WithLinks = false
		};
		// Если создание изделия, то продукт ставим именно на один уровень выше, чтобы создалась иерархия 
		if (objectType.Binding.AssociationType == TechObjectTypeBindingAssociationType.ManyToOne)
		{
			// A null name is sent as an empty string.
			dto.ManyToOneProduct = name ?? string.Empty;
		}
		int idVersion = await _Repository.LoodsmanClient.EditObject.CreateBoObjectAsync(dto, cancellationToken);
		return await _Repository.Objects.GetById(idVersion, cancellationToken);
	}
	/// <summary>
	/// Sends all ids in one KillVersionsAsync call; there is no permission check here, so callers
	/// must check beforehand if they need it.
	/// </summary>
	public async Task DeleteByIds(ICollection<int> ids, CancellationToken cancellationToken)
	{
		await _Repository.LoodsmanClient.EditObject.KillVersionsAsync(new KillVersionsInputDto()
		{
			Ids = ids
		}, cancellationToken);
	}
	/// <summary>
	/// The link's child (Object2) is what gets deleted. Without recursion a missing delete
	/// permission produces a result with WasDelete false and a display name from PrepareObjectDto,
	/// rather than an exception; with recursion the child, its parent id and the link id go to
	/// DeleteRecursive.
	/// </summary>
	public async Task<TechObjectDeleteResultDto> Delete(ITechObjectsLink link, bool recursive, CancellationToken cancellationToken)
	{
		if (!recursive)
		{
			if (!CanDelete(link.Object2))
			{
				return new TechObjectDeleteResultDto()
				{
					Object = await PrepareObjectDto(link.Object2),
					WasDelete = false,
					ErrorsMessages = new() { Resources.UserDontHavePermissionToDeleteObjectInCurrentState }
				};
			}
			await _Repository.LoodsmanClient.EditObject.KillVersionsAsync(new KillVersionsInputDto()
			{
				Ids = new List<int>() { link.Object2.Id }
			}, cancellationToken);
			// The success result uses ToDto directly, so its DisplayName is not replaced by
			// ToStringAsync as in the failure case.
			return new TechObjectDeleteResultDto()
			{
				Object = link.Object2.ToDto(),
				WasDelete = true,
				ErrorsMessages = new()
			};
		}
		return await DeleteRecursive(link.Object2, link.Object1.Id, link.Id, cancellationToken);
	}
	public async Task<bool> Exists(ITechObjectType type, string name, CancellationToken cancellationToken)
	{
		// CheckUniqueNameAsync returns the matching objects; a null result compares as null > 0,
		// which is false, so it counts as not existing.
		return (await _Repository.LoodsmanClient.ObjectInfo.CheckUniqueNameAsync(type.Name, name, cancellationToken))?.Count > 0;
	}
	public async Task<bool[]> Exist((ITechObjectType Type, string Name)[] objectsNames, CancellationToken cancellationToken)
	{
		// Returns an empty array without a server call when there is nothing to check.
		if (objectsNames.Length == 0)
		{
			return Array.Empty<bool>();
		}
		// All type and name pairs go to the server in one batched request.
		CheckUniqueNamesInputDto inputDto = new()
		{
			ObjectsData = objectsNames.Select(item => { return new ObjectData() { ProductName = item.Name, TypeName = item.Type.Name }; }).ToList()
		};
		ICollection<ObjectUniqueNamesGroupDto>? existing = await _Repository.LoodsmanClient.ObjectInfo.CheckUniqueNamesAsync(inputDto, cancellationToken);
		// The answer is aligned with the input order: entry i is true when any returned group with
		// the same type name and product name has at least one version. For input [(A,"x"),
		// (B,"y")] with only (A,"x") returned holding 2 versions, the result is [true, false].
		return objectsNames.Select(input => existing.Any(output => output.ObjectVersions.Count > 0 && output.TypeName == input.Type.Name && output.ProductName == input.Name)).ToArray();
	}
	public bool CanCreate(ITechObjectType type)
	{
		// Takes the first type-state entry for the type, whatever its state, so create permission
		// does not depend on a particular state. No entry means false.
		ITechObjectTypeState? typeState = _Repository.Model.ObjectsTypesStates.FirstOrDefault(item => item.ObjectType.Id == type.Id);
		if (typeState is null)
		{
			return false;
		}
		List<Guid> subjects = _Repository.Context.UserInfo.Roles;
		// True when any permission granted to one of the user's role ids allows creation.
		return typeState.Permissions.GetPermissions(subjects).Any(permission => permission.CanCreate);
	}
	public async Task<TechObjectCopyResult> CreateCopy(ITechObject parent, ITechObjectsLink prototypeLink, bool recursive, CancellationToken cancellationToken)
	{
		List<(int objId, string error)> errors = new();
		ITechObject copyObj = prototypeLink.Object2;
		ITechObject? newObj = null;
		ITechObjectsLink? newLink = null;
		// The copy can only be placed if the model has a downward type link of the same link type
		// from the parent's type to the copied object's type; otherwise an error is recorded and
		// nothing is created.
		ITechObjectsTypesLink? typesLink = _Repository.Model.ObjectsTypesLinks.Find(parent.Type.Id, copyObj.Type.Id, prototypeLink.ObjectsTypesLink.LinkType.Id, TechObjectsTypesLinkDirection.Down)?.FirstOrDefault();
		if (typesLink is null)
		{
			errors.Add((copyObj.Id, Resources.ObjectsCantBeLinkedBySelectedLinkType));
		}
		else if (recursive)
		{
			(newObj, newLink) = await CopyRecursive(parent, prototypeLink, errors, cancellationToken);
		}
		else
		{
			// Without recursion only the prototype's child is copied and linked under parent; its
			// own children are left alone.
			newObj = await CopyObject(prototypeLink.Object2, cancellationToken);
			if (newObj is null)
			{
				errors.Add((copyObj.Id, Resources.FailedToExecuteCreateCopyMethod));
			}
			else
			{
				newLink = await _Repository.ObjectsLinks.CreateCopy(prototypeLink, parent, newObj, cancellationToken);
			}
		}

		// Error entries are turned into readable text in parallel, with at most Globals.BatchSize
		// object lookups at once. The ConcurrentBag gives no order, so Descriptions may come back
		// in any order.
		ConcurrentBag<string> errorsDescr = new();
		List<Task> tasks = new();
		SemaphoreSlim semaphore = new(Globals.BatchSize, Globals.BatchSize);
		foreach (var error in errors)
		{
			await semaphore.WaitAsync(cancellationToken);
			// ContinueWith releases the semaphore whatever the outcome, and Unwrap hands back the
			// inner task so that a failed lookup still faults Task.WhenAll.
			tasks.Add(Task.Run(async () =>
			{
				// Errors whose object can no longer be read are dropped from Descriptions.
				ITechObject? obj = await _Repository.Objects.GetById(error.objId, cancellationToken);
				if (obj is not null)
				{
					string description = await obj.ToStringAsync();
					if (string.IsNullOrEmpty(description))
					{
						// Falls back to the raw Name when the object's text form is empty.
						description = obj.Name;
					}
					errorsDescr.Add(string.Format(Resources.FailedToCreateObjectCopy, description, error.error));
				}
			}, cancellationToken)
			.ContinueWith(t => { semaphore.Release(); return t; }).Unwrap());
		}
		await Task.WhenAll(tasks);

		return new TechObjectCopyResult
		{
			Object = newObj,
			Link = newLink,
			Descriptions = errorsDescr.ToList()
		};
	}
	/// <summary>
	/// links describe the path upward from obj: links[0] joins a parent to obj, links[1] joins that
	/// parent's parent, and so on. Without links only obj gets a new version, with
	/// versionSegmentIndexToIncrease choosing which version segment is raised.
	/// </summary>
	public async Task<TechObjectCreateVersionResult> CreateVersion(ITechObject obj, IReadOnlyList<ITechObjectsLink>? links, int versionSegmentIndexToIncrease, CancellationToken cancellationToken)
	{
		if (links is null || links.Count == 0)
		{
			ITechObject? newObj = await obj.CreateVersion(versionSegmentIndexToIncrease, cancellationToken);
			if (newObj is null)
			{
				throw new InvalidOperationException(Resources.FailedToExecuteCreateVersionMethod);
			}
			return new TechObjectCreateVersionResult()
			{
				TargetObject = newObj
			};
		}

		// The copy lets entries be replaced in place with the new links. Filtering runs before any
		// version is created, so a locked, unversioned or non-creatable parent throws without
		// leaving a partial result.
		List<ITechObjectsLink> resultLinks = new(links);
		// Отфильтровали связи у которых нужно создавать новых наследников для родителей (в первую очередь начинаем от корня - т.е. конец списка)
		List<ITechObjectsLink> checkedLinks = await FilterLinksToCreateNewParent(resultLinks);
		// Создали корень
		ITechObject? target = await obj.CreateVersion(versionSegmentIndexToIncrease, cancellationToken);
		if (target is null)
		{
			throw new InvalidOperationException(Resources.FailedToExecuteCreateVersionMethod);
		}
		TechObjectCreateVersionResult result = new()
		{
			TargetObject = target
		};
		// Если наследование не требуется или нет связей - просто переносим указанную связь и завершаем
		if (checkedLinks.Count == 0 || checkedLinks[0].Object2.Id != obj.Id)
		{
			// Если неверно указанна связь, то тут заворвется, но создание уже выполнено.
			resultLinks[0] = await MoveLinkToNewVersion(resultLinks[0], target, cancellationToken);
			result.Links = resultLinks;
			result.InitialObject = result.Links[^1].Object1;
			return result;
		}
		// Создаем иерархию you know!
		IReadOnlyList<ITechObjectsLink> created = await CreateParentVersions(target, checkedLinks, versionSegmentIndexToIncrease, cancellationToken);
		for (int i = 0; i < created.Count; i++)
		{
			resultLinks[i] = created[i];
		}
		// Переносим указанную связь, если её еще не обработали
		if (created.Count < resultLinks.Count)
		{
			resultLinks[created.Count] = await MoveLinkToNewVersion(resultLinks[created.Count], created[^1].Object1, cancellationToken);
		}
		result.Links = resultLinks;
		result.InitialObject = result.Links[^1].Object1;
		return result;
	}

	/// <summary>
	/// DisplayName defaults to Name and is replaced by the object's ToStringAsync text only when
	/// that text is not empty.
	/// </summary>
	private static async Task<TechObjectDto> PrepareObjectDto(ITechObject obj)
	{
		TechObjectDto objDto = obj.ToDto();
		objDto.DisplayName = objDto.Name;
		var name = await obj.ToStringAsync();
		if (!string.IsNullOrEmpty(name))
		{
			objDto.DisplayName = name;
		}
		return objDto;
	}

	/// <summary>
	/// True only for main or external bindings with one-to-one association that actually carry an
	/// ExternalId; many-to-one bindings and all other binding types always give false.
	/// </summary>
	private static bool IsExternal(ITechObject techObject)
	{
		if (techObject.Type.Binding.Type == TechObjectTypeBindingType.MainBinding || techObject.Type.Binding.Type == TechObjectTypeBindingType.ExternalBinding)
		{
			if (techObject.Type.Binding.AssociationType == TechObjectTypeBindingAssociationType.OneToOne)
			{
				// Для связей 1-1 делаем проверку на наличие привязки
				return !string.IsNullOrEmpty(techObject.ExternalId);
			}
		}
		return false;
	}
	/// <summary>
	/// Обработка связей, удаление или проверка возможности создать новых родителей в процессе создания новой версии
	/// </summary>
	private async Task<List<ITechObjectsLink>> FilterLinksToCreateNewParent(IReadOnlyList<ITechObjectsLink> links)
	{
		List<ITechObjectsLink> result = new(links.Count);
		// Child objects keyed by id, so a parent that is also some link's child is named through
		// that instance; DistinctBy keeps ToDictionary from throwing on repeated ids.
		Dictionary<int, ITechObject> objs = links.Select(item => item.Object2).DistinctBy(item => item.Id).ToDictionary(item => item.Id);
		foreach (ITechObjectsLink link in links)
		{
			ITechObject parent = link.Object1;
			// A parent the user may edit takes the moved link itself, so neither it nor the parents
			// above it need a new version; only the read-only parents below it are processed.
			if (parent.AccessLevel > TechObjectAccessLevel.Read)
			{
				break;
			}
			// A parent locked by another session (non-zero CheckoutId that differs from this
			// session's) stops the whole operation; CheckoutId 0 means unlocked.
			if (parent.CheckoutId != _Repository.Context.CheckoutId && parent.CheckoutId != 0)
			{
				string name = await objs.GetValueOrDefault(parent.Id, parent).ToStringAsync();
				if (string.IsNullOrEmpty(name))
				{
					name = parent.Name;
				}
				throw new InvalidOperationException(String.Format(Resources.ParentObjectIsLocked, name));
			}
			// A new parent version cannot be made for an unversioned type, so the whole operation
			// stops.
			if (!parent.Type.IsVersioned)
			{
				throw new InvalidOperationException(string.Format(Resources.ObjectTypeIsNotVersioned, parent.Type.DisplayName));
			}
			if (!CanCreate(parent.Type))
			{
				throw new InvalidOperationException(Resources.UserDontHavePermissionToCreateObjectInDefaultState);
			}
			// Only links whose parent passed every check are returned, so the result is a prefix
			// of links ending before the first editable parent.
			result.Add(link);
		}
		return result;
	}
	private async Task<ITechObjectsLink> MoveLinkToNewVersion(ITechObjectsLink oldLink, ITechObject newObject, CancellationToken cancellationToken)
	{
		try
		{
			// The service returns the id of the link as it exists after the move, which is then
			// read back.
			int newLinkId = await _Repository.LoodsmanClient.EditObject.MoveLinkToVersionAsync(new MoveLinkToVersionDto()
			{
				LinkId = oldLink.Id,
				VersionId = newObject.Id
			}, cancellationToken);
			// A missing read-back throws ArgumentNullException, which the general catch below
			// turns into an InvalidOperationException carrying the same message.
			return await _Repository.ObjectsLinks.GetById(newLinkId, cancellationToken) ?? throw new ArgumentNullException(Resources.FailedToExecuteCreateVersionMethod);
		}
		catch (LoodsmanClientException exp)
		{
			JsonElement doc;
			try
			{
				// Client errors are expected to carry a JSON body; text that is not JSON is passed
				// on as the message as it is.
				doc = JsonDocument.Parse(exp.Response).RootElement;
			}
			catch (JsonException)
			{
				throw new InvalidOperationException(exp.Response);
			}
			// Uses the body's title as the message. Exceptions raised inside this catch clause,
			// such as from a body without a title property, are not caught by the clause below and
			// leave the method as they are.
			doc = doc.GetProperty("title");
			throw new InvalidOperationException(doc.GetString() ?? exp.Response);
		}
		catch (Exception exp)
		{
			// Any other failure is rethrown as InvalidOperationException with only the original
			// message, without the inner exception.
			throw new InvalidOperationException(exp.Message);
		}
	}
	private async Task<IReadOnlyList<ITechObjectsLink>> CreateParentVersions(ITechObject currentChildObject, IReadOnlyList<ITechObjectsLink> links, int versionSegmentIndexToIncrease, CancellationToken cancellationToken)
	{
		ITechObject childObject = currentChildObject;
		List<ITechObjectsLink> result = new(links.Count);
		foreach (ITechObjectsLink link in links)
		{
			// Создаем новую версию объекта
			ITechObject parent = link.Object1;
			// The cast requires the parent to be the concrete TechObject; any other ITechObject
			// implementation throws InvalidCastException.
			ITechObject? newParentObject = await ((TechObject)parent).CreateVersion(versionSegmentIndexToIncrease, cancellationToken);
			if (newParentObject is null)
			{
				throw new InvalidOperationException(string.Format(Resources.CantCreateParentObjectVersion, parent.DisplayName, Resources.FailedToExecuteCreateVersionMethod));
			}
			// Тут нужно создать связь и перенести на неё все атрибуты которые необходимо перенести.
			// Забираем атрибуты создаваемой связи, причем выбираем только те, которые не входят в список запрещенных
			IReadOnlyList<ITechObjectsLinkAttribute> allAttrs = await link.Attributes.GetAll(cancellationToken);
			// Attributes whose Id is -1 are left out of the copy.
			List<ITechObjectsLinkAttribute>? attributes = allAttrs.Where(item => item.Id != -1).ToList();
			// Удаляем связи между объектами, которые создаются в результате создания новой версии и создаём новые.
			// Иначе при добавлении объектов с другим набором дополнительных свойств, эти свойства попадут в результирующую связь,
			// если до этого между версиями объектов существовала хотя бы одна связь
			IEnumerable<ITechObjectsLink>? linksToDelete = (await _Repository.ObjectsStaticLinks.Find(new List<ITechObject>(1) { newParentObject },
				new[] { link.ObjectsTypesLink.LinkType.Name }, TechObjectsTypesLinkDirection.Down, cancellationToken))?
				.Where(item => item.Object2.Type.Name == link.Object2.Type.Name && item.Object2.Name == link.Object2.Name);
			if (linksToDelete is not null && linksToDelete.Any())
			{
				await _Repository.ObjectsLinks.DeleteByIds(linksToDelete.Select(item => item.Id).ToList(), cancellationToken);
			}
			// Создаем связь между новой версией родителя и дочерним
			ITechObjectsLink newLink = await CreateLinkCopyOnVersionCreation(newParentObject, childObject, link.ObjectsTypesLink, attributes, link.Quantity, cancellationToken);
			result.Add(newLink);
			if (newLink.ObjectsTypesLink.IsOrdered)
			{
				// The old order is carried over only for ordered type links and only when the old
				// link had an order.
				if (link.Order is not null)
				{
					await newLink.ChangeOrder(link.Order, cancellationToken);
				}
			}
			// Moving up one level: for links [P->obj, G->P] the chain becomes obj' <- P' <- G'.
			childObject = newParentObject;
		}
		return result;
	}
	private async Task<ITechObjectsLink> CreateLinkCopyOnVersionCreation(ITechObject object1, ITechObject object2, ITechObjectsTypesLink typesLink, List<ITechObjectsLinkAttribute>? attributes, double? quantity, CancellationToken cancellationToken)
	{
		ITechObjectsLink newLink = await object1.Links.Create(object2, typesLink.LinkType, cancellationToken);
		// Quantity is copied only when both the created link's type link and the given one are
		// quantity links; the same value is passed as both arguments of ChangeQuantity.
		if (newLink.ObjectsTypesLink.IsQuantity && typesLink.IsQuantity)
		{
			if (quantity is not null)
			{
				await newLink.ChangeQuantity((double)quantity, (double)quantity, cancellationToken);
			}
		}
		// An empty list returns early; a null list goes on to the metadata call but copies nothing
		// at the final check.
		if (attributes?.Count == 0)
		{
			return newLink;
		}
		ICollection<GetLinkAttrForTypes2OutputDto>? typesAttrs = await _Repository.LoodsmanClient.MetadataCustom.GetTypesLinkAttributesByIdsAsync(object1.Type.ExternalId, object2.Type.ExternalId, typesLink.LinkType.ExternalId, cancellationToken);
		// Keeps only attribute ids the type-link metadata marks with OnCreateVersion == 1; if the
		// metadata call returns null, every supplied attribute is copied.
		List<int>? copyAttrs = typesAttrs?.Where(item => item.OnCreateVersion == 1).Select(item => item.Id).ToList();
		if (copyAttrs is not null)
		{
			// Supplied attributes are matched to that list through their attribute type's
			// ExternalId.
			attributes = attributes?.Where(item => copyAttrs.Contains(item.ObjectsTypesLinkAttribute.AttributeType.ExternalId)).ToList();
		}
		if (attributes?.Count > 0)
		{
			await newLink.CopyAttributesValues(attributes, cancellationToken);
		}
		return newLink;
	}
	/// <summary>
	/// Builds an XML search scheme for the given types, name mask and attribute conditions, runs
	/// it, then fills ExternalId for bound types with a second property request.
	/// </summary>
	private async Task<ICollection<TechObjectDto>> FindObjects(IEnumerable<ITechObjectType> types, string? name, IEnumerable<(string Name, string Value)>? attributes, CancellationToken cancellationToken)
	{
		LoodsmanClient loodsmanClient = _Repository.LoodsmanClient;

		StringBuilder typesXml = new();
		foreach (string typeName in types.Select(item => item.Name))
		{
			typesXml.AppendLine($"<Type name=\"{EscapeXml(typeName)}\"/>");
		}
		// No types means an empty result without a server call.
		if (typesXml.Length == 0)
		{
			return new List<TechObjectDto>();
		}
		StringBuilder attrsXml = new();
		if (attributes?.Any() == true)
		{
			foreach ((string attrName, string attrValue) in attributes)
			{
				// Each pair becomes one Attribute element whose AttrValue holds a condition;
				// ("Mass", "10") gives AttrName="Mass" AttrValue="Mass  = '10'".
				attrsXml.AppendLine($"<Attribute AttrName=\"{EscapeXml(attrName)}\" AttrValue=\"{EscapeXml(attrName)}  = '{EscapeXml(attrValue)}'\"/>");
			}
		}
		// A null name stays null and interpolates as an empty mask attribute.
		if (name != null)
		{
			name = EscapeXml(name);
		}

		FindObjectsInContext2InputDto inputDto = new()
		{
			Context = string.Empty,
			SchemeSearch = $@"<FIND findLastVersion=""0"">
                               <FilterStep id=""1"" stepname=""Фильтр1"">
                                <TypeList>
                                 {typesXml}
                                </TypeList>
                                <AttrList>
                                 {attrsXml}
                                </AttrList>
                                <ObjName mask=""{name}""/>
                               <ResultStep id=""2"" stepname=""Результат1"" AllResult=""union""/>
                             </FilterStep></FIND>"
		};

		ICollection<FindObjectsInContext2OutputDto>? dtos = await loodsmanClient.ObjectSearch.FindObjectsInContext2Async(inputDto, cancellationToken);
		if (dtos is null || !dtos.Any())
		{
			return new List<TechObjectDto>();
		}
		// Search rows carry no Location, so ExternalId is filled afterwards from property rows.
		List<TechObjectDto> models = dtos.Select(ConvertDto).ToList();

		// Для внешних объектов необходимо получить дополнительные сведения
		ICollection<GetPropObjects2OutputDto>? atrs = await _Repository.LoodsmanClient.ObjectInfo.GetPropObjectsAsync(string.Join(',',models.Select(item => item.Id)), 0, cancellationToken);
		foreach (TechObjectDto obj in models)
		{
			ITechObjectType? type = _Repository.Model.ObjectsTypes.GetById(obj.TypeId);
			// Since && binds tighter than ||, this reads as: the type is known and its binding is
			// main or external.
			if (type is not null && type.Binding.Type == TechObjectTypeBindingType.MainBinding || type is not null && type.Binding.Type == TechObjectTypeBindingType.ExternalBinding)
			{
				// Property rows are matched to search results by version id; a missing row leaves
				// ExternalId unset.
				var atr = atrs?.FirstOrDefault(item => item.IdVersion == obj.Id);
				if (atr is not null)
				{
					obj.ExternalId = atr.Location;
				}
			}
		}
		return models;
	}
	/// <summary>
	/// Null or empty input gives an empty string.
	/// </summary>
	private static string EscapeXml(string? value)
	{
		if (string.IsNullOrEmpty(value))
		{
			return string.Empty;
		}
		// The ampersand is replaced first so the entities made by later replacements are not
		// escaped again; "a<b&c" becomes "a&lt;b&amp;c".
		return value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
	}
	/// <summary>
	/// Converts a property row, which, unlike a search row, also provides FamilyId and ExternalId.
	/// </summary>
	private TechObjectDto ConvertDto(GetPropObjects2OutputDto from)
	{
		TechObjectDto model = new()
		{
			Id = from.IdVersion,
			DisplayName = from.Product!,
			Name = from.Product!,
			AccessLevel = from.AccessLevel,
			CheckoutId = from.IdLock,
			Version = from.Version,
			IsReadOnly = GetIsReadOnly(from.IdLock, from.AccessLevel),
			FamilyId = from.MainId,
			ExternalId = from.Location
		};
		// Types and states are matched by their external ids; no match gives model id 0.
		ITechObjectType? type = _Repository.Model.ObjectsTypes.GetByExternalId(from.IdType);
		ITechStateType? state = _Repository.Model.StatesTypes.FirstOrDefault(item => item.ExternalId == from.IdState);
		model.TypeId = type?.Id ?? 0;
		model.StateId = state?.Id ?? 0;
		return model;
	}
	/// <summary>
	/// Converts a search row; FamilyId and ExternalId stay unset here, and FindObjects fills
	/// ExternalId afterwards for bound types.
	/// </summary>
	private TechObjectDto ConvertDto(FindObjectsInContext2OutputDto from)
	{
		ITechObjectType? type = _Repository.Model.ObjectsTypes.GetByExternalId(from.IdType);
		ITechStateType? state = _Repository.Model.StatesTypes.FirstOrDefault(item => item.ExternalId == from.IdState);
		TechObjectDto model = new()
		{
			Id = from.IdVersion,
			DisplayName = from.Product!,
			Name = from.Product!,
			TypeId = type?.Id ?? 0,
			StateId = state?.Id ?? 0,
			AccessLevel = from.AccessLevel,
			CheckoutId = from.IdLock,
			Version = from.Version,
			IsReadOnly = GetIsReadOnly(from.IdLock, from.AccessLevel)
		};
		return model;
	}
	/// <summary>
	/// An object counts as read-only when the session has no checkout id, when another session
	/// holds its lock, or when its access level is below TechFileAccessLevel.Edit. With session
	/// checkout 7: a lock of 0 with Edit access gives false, a lock of 9 gives true.
	/// </summary>
	private bool GetIsReadOnly(int checkoutId, int accessLevel)
	{
		// Если нет авторизации
		if (_Repository.Context.CheckoutId == 0)
		{
			return true;
		}
		// Если заблокированно другим сеансом
		if (checkoutId > 0 && _Repository.Context.CheckoutId != checkoutId)
		{
			return true;
		}
		// Если нет разрешения на изменение
		if (accessLevel < (int)TechFileAccessLevel.Edit)
		{
			return true;
		}
		return false;
	}
	private async Task<ITechObject?> CopyObject(ITechObject source, CancellationToken cancellationToken)
	{
		// Reads type metadata to find the state to give the copy; the entry with IsDefault == 1 is
		// used, and none found becomes an empty state name.
		ICollection<object>? ltyps = await _Repository.LoodsmanClient.Metadata.GetInfoAboutTypeAsync(source.Type.Name, 3, cancellationToken);
		string? defaultState = ltyps?.Select(item => (GetInfoAboutTypeMode3OutputDto)item).FirstOrDefault(item => item.IsDefault == 1)?.Name;
		// The copy's key name is the source name plus a suffix holding the local time as dd.MM.yy
		// HH-mm-ss, so two copies made in the same second share a name.
		string name = source.Name + " - копия от " + DateTime.Now.ToString("dd'.'MM'.'yy' 'HH'-'mm'-'ss");
		if (source.Type.Markers.Contains("AutoGenerationKeyAttr"))
		{
			// Types marked AutoGenerationKeyAttr get a fresh GUID as the key name instead.
			name = Guid.NewGuid().ToString();
		}
		List<FileInfo> fileList = new();
		if (source.Type.IsDocument)
		{
			var files = await source.Files.GetAll(cancellationToken);
			foreach (var file in files)
			{
				// Each file is copied under a new name with the same suffix placed before the
				// extension, for example "spec.pdf" gains the suffix before ".pdf"; the local path
				// stays the same.
				fileList.Add(new FileInfo
				{
					Filename = file.Name,
					Localname = file.Path,
					NewFilename = Path.GetFileNameWithoutExtension(file.Name) + " - копия от " + DateTime.Now.ToString("dd'.'MM'.'yy' 'HH'-'mm'-'ss") + Path.GetExtension(file.Name),
					NewLocalname = file.Path
				});
			}
		}
		CreateCopyInputDto inputDto = new()
		{
			VersionId = source.Id,
			ProductName = name,
			StateName = defaultState ?? string.Empty,
			Params = 4,
			FileList = fileList,
		};
		// CreateCopyAsync returns the version id of the copy, which is read back and may be null.
		int idVersion = await _Repository.LoodsmanClient.EditObject.CreateCopyAsync(inputDto, cancellationToken);
		return await _Repository.Objects.GetById(idVersion, cancellationToken);
	}
	private async Task<(ITechObject?, ITechObjectsLink?)> CopyRecursive(ITechObject parent, ITechObjectsLink copyLink, List<(int objId, string error)> errors, CancellationToken cancellationToken)
	{
		ITechObject copyObj = copyLink.Object2;
		ITechObject? newObj = null;
		ITechObjectsLink? newLink = null;
		// Reads the OnCreateCopy setting for this parent type, child type and link type from the
		// type-link configuration; -1 when nothing matches.
		int createCopyObjectMode = (await _Repository.LoodsmanClient.ConfMetadata.GetAllTypeLinksAsync(copyLink.Object1.Type.ExternalId, cancellationToken))
			?.FirstOrDefault(item => item.ParentTypeName == copyLink.Object1.Type.Name && item.ChildTypeName == copyLink.Object2.Type.Name && item.LinkTypeName == copyLink.ObjectsTypesLink.LinkType.Name)?.OnCreateCopy ?? -1;
		// для внешних сылок и настроек не создаем рекурсивно объекты и линки
		try
		{
			// External objects and links with OnCreateCopy equal to 1 are not copied: the original
			// child is linked under the new parent, and recursion stops there.
			newObj = IsExternal(copyLink.Object2) || createCopyObjectMode == 1
				? copyLink.Object2
				: await CopyObject(copyLink.Object2, cancellationToken);
			if (newObj is null)
			{
				errors.Add((copyObj.Id, Resources.FailedToExecuteCreateCopyMethod));
				return (newObj, newLink);
			}

			newLink = await _Repository.ObjectsLinks.CreateCopy(copyLink, parent, newObj, cancellationToken);

			if (IsExternal(copyLink.Object2) || createCopyObjectMode == 1)
			{
				return (newObj, newLink);
			}
		}
		catch (Exception exp)
		{
			// A failure while copying or linking records the error and returns whatever was made
			// so far; no child is visited in that case.
			errors.Add((copyObj.Id, exp.Message));
			return (newObj, newLink);
		}

		// Children are read from the original object, and their copies are placed under the new
		// copy.
		IReadOnlyList<ITechObjectsLink> childLinks = await copyObj.Links.GetAllByDirection(TechObjectsTypesLinkDirection.Down, cancellationToken);
		if (childLinks is null || childLinks.Count == 0)
		{
			return (newObj, newLink);
		}
		SemaphoreSlim semaphore = new(Globals.BatchSize, Globals.BatchSize);
		List<Task> tasks = new();
		ConcurrentDictionary<int, ITechObjectsLink> mapping = new();
		// Children start in Order then Id order, but run in parallel, so they may finish in any
		// order; at most Globals.BatchSize run at once.
		foreach (ITechObjectsLink link in childLinks.OrderBy(item => item.Order ?? int.MaxValue).ThenBy(item => item.Id))
		{
			await semaphore.WaitAsync(cancellationToken);
			tasks.Add(Task.Run(async () =>
			{
				// Links for which CanCreateCopy is false are skipped with no error recorded.
				if (await link.CanCreateCopy(cancellationToken))
				{
					(_, ITechObjectsLink? childLink) = await CopyRecursive(newObj, link, errors, cancellationToken);
					if (childLink is not null)
					{
						// Maps each original child link id to its new link so the order can be
						// restored once all tasks finish.
						mapping[link.Id] = childLink;
					}
				}
			}, cancellationToken)
			.ContinueWith(_ => semaphore.Release()));
		}
		await Task.WhenAll(tasks);

		// Если порядок не '-', то его тоже исправляем
		foreach (ITechObjectsLink link in childLinks.Where(item => item.ObjectsTypesLink.IsOrdered && item.Order.HasValue).OrderBy(item => item.Order))
		{
			if (mapping.TryGetValue(link.Id, out ITechObjectsLink? createdLink))
			{
				await createdLink.ChangeOrder(link.Order, cancellationToken);
			}
		}

		return (newObj, newLink);
	}
	private async Task<TechObjectDeleteResultDto> Delete(int objId, bool recursive, CancellationToken cancellationToken)
	{
		// Throws when the object cannot be read, before anything is deleted.
		ITechObject? obj = await _Repository.Objects.GetById(objId, cancellationToken) ?? throw new InvalidOperationException(Resources.FailedToGetCreatedObject);
		if (!recursive)
		{
			// Non-recursive deletion by id kills the version with no CanDelete check.
			await _Repository.LoodsmanClient.EditObject.KillVersionsAsync(new KillVersionsInputDto()
			{
				Ids = new List<int>() { objId }
			}, cancellationToken);
			return new TechObjectDeleteResultDto()
			{
				Object = obj.ToDto(),
				WasDelete = true,
				ErrorsMessages = new()
			};
		}
		// Поиск перед удалением нужен, иначе после удаления из базы ничего не обнаружится т.к. таблицы пустые.
		return await DeleteRecursive(obj, cancellationToken);
	}
	/// <summary>
	/// Рекурсивное удаление объекта и его дочерних элементов. Если объект имеет других родителей - связи удаляются, сам объект и дочерние элементы остаются
	/// </summary>
	private async Task<TechObjectDeleteResultDto> DeleteRecursive(ITechObject obj, int parentId, int? linkId, CancellationToken cancellationToken)
	{
		TechObjectDto objDto = await PrepareObjectDto(obj);
		TechObjectDeleteResultDto result = new()
		{
			Object = objDto,
			WasDelete = false,
			ErrorsMessages = new()
		};
		ITechObject? parent = await _Repository.Objects.GetById(parentId, cancellationToken);
		if (parent is null)
		{
			result.ErrorsMessages.Add(Resources.NotFoundParentObjectById);
			return result;
		}
		IReadOnlyList<ITechObjectsLink>? parentLinks = await parent.Links.GetAllByDirection(TechObjectsTypesLinkDirection.Down, cancellationToken);
		ITechObjectsLink? link = parentLinks?.FirstOrDefault(item => item.Object2.Id == obj.Id);
		if (link is null)
		{
			result.ErrorsMessages.Add(Resources.NotFoundLinkBetweenObjectAndParentObject);
			return result;
		}
		return await ProcessDeletion(obj, parentId, linkId, result, cancellationToken);
	}
	private async Task<TechObjectDeleteResultDto> DeleteRecursive(ITechObject obj, CancellationToken cancellationToken)
	{
		// Runs the plan with no parent: because no link's parent id equals null, an object that
		// has any parent gets no link to remove and no deletion, and the result reports that
		// nothing could be deleted.
		TechObjectDto objDto = await PrepareObjectDto(obj);
		TechObjectDeleteResultDto result = new()
		{
			Object = objDto,
			WasDelete = false,
			ErrorsMessages = new()
		};
		return await ProcessDeletion(obj, null, null, result, cancellationToken);
	}
	private async Task<TechObjectDeleteResultDto> ProcessDeletion(ITechObject obj, int? parentId, int? linkId, TechObjectDeleteResultDto result, CancellationToken cancellationToken)
	{
		// Builds the deletion plan depth-first before anything is removed, because the links that
		// define the tree are gone once deletion starts.
		List<DeletionObject> objects = await GetObjectsToDeleteRecursive(obj, parentId, linkId, new(), cancellationToken);
		if (objects.Count == 0)
		{
			result.ErrorsMessages.Add(Resources.NoObjectsAvailableToDelete);
			return result;
		}
		bool wasDelete = false;
		// Link removals run one at a time, so one failure does not stop the rest; each client
		// error is added to the messages.
		foreach (DeletionObject o in objects.Where(link => link.DelLink == true))
		{
			try
			{
				await _Repository.ObjectsLinks.DeleteById(o.Link?.Id ?? -1, cancellationToken);
				wasDelete = true;
			}
			catch (LoodsmanClientException exception)
			{
				result.ErrorsMessages.Add(exception.Response);
			}
		}
		// All objects marked for full deletion go in one batch; a client error fails the whole
		// batch and is recorded.
		List<int> objectsForDelete = objects.Where(ver => ver.Object is not null && ver.DelLink == false).Select(ver => ver.Object!.Id).ToList();
		if (objectsForDelete.Count > 0)
		{
			try
			{
				await _Repository.Objects.DeleteByIds(objectsForDelete, cancellationToken);
				wasDelete = true;
			}
			catch (LoodsmanClientException ex)
			{
				result.ErrorsMessages.Add(ex.Response);
			}
		}
		// WasDelete is true when at least one link removal or the object batch succeeded.
		result.WasDelete = wasDelete;
		return result;
	}
	private async Task<IReadOnlyCollection<TechObjectDeleteResultDto>> Delete(IReadOnlyCollection<ITechObjectsLink> links, bool recursive, CancellationToken cancellationToken)
	{
		List<ITechObject> objectsList = links.Select(item => item.Object2).ToList();
		if (!recursive)
		{
			// Without recursion, only the objects that may be deleted go to DeleteByIds; the others
			// are reported with the permission error.
			HashSet<int> canDeleteObjectIds = links.Where(item => CanDelete(item.Object2)).Select(item => item.Object2.Id).ToHashSet();
			if (!canDeleteObjectIds.Any())
			{
				// With nothing deletable every link is reported as not deleted, each carrying the
				// permission error.
				return links.Select(item =>
				{
					return ConvertToDto(item.Object2,
						!canDeleteObjectIds.Contains(item.Object2.Id) ? new List<string> { Resources.UserDontHavePermissionToDeleteObjectInCurrentState } : new(),
						false);
				}).ToList();
			}

			var objectsIds = objectsList.Select(item => item.Id).Where(canDeleteObjectIds.Contains).ToList();

			try
			{
				// One batch for all permitted objects; a client error reports every object,
				// permitted or not, with that response.
				await _Repository.Objects.DeleteByIds(objectsIds, cancellationToken);
			}
			catch (LoodsmanClientException exp)
			{
				return objectsList.Select(item => ConvertToDto(item, new List<string>(1) { exp.Response }, false)).ToList();
			}

			// Results follow the input links, so a child reached through two links is reported
			// twice.
			return objectsList.Select(item => !canDeleteObjectIds.Contains(item.Id)
				? ConvertToDto(item, new List<string> { Resources.UserDontHavePermissionToDeleteObjectInCurrentState }, false)
				: new TechObjectDeleteResultDto()
				{
					Object = item.ToDto(),
					WasDelete = true
				}).ToList();
		}

		// Рекурсивное удаление

		IReadOnlyCollection<KeyValuePair<int, List<DeletionObject>>> objectsForDelete = await GetObjectsForDelete(links, cancellationToken);
		HashSet<int> noDeletableObjectIds = objectsForDelete
			.Where(item => !item.Value.Any())
			.Select(item => item.Key)
			.ToHashSet();

		// Что нельзя удалить
		if (noDeletableObjectIds.Any())
		{
			// If any plan is empty, nothing is deleted at all and every link is reported as not
			// deleted, with the error only on those whose plan was empty.
			return links.Select(item =>
			{
				ITechObject id = item.Object2;
				return ConvertToDto(id, noDeletableObjectIds.Contains(id.Id) ? new List<string> { Resources.NoObjectsAvailableToDelete } : new(), false);
			}).ToList();
		}

		// Выполняем удаление если все нормально
		List<DeletionObject> deletableObjects = objectsForDelete.SelectMany(item => item.Value).ToList();

		List<TechObjectDeleteResultDto> result = new();
		// Link cuts run before object deletions, then results are reduced to the objects named by
		// the input links, so descendants removed along the way are not reported.
		result.AddRange(await CutObjects(deletableObjects, cancellationToken));
		result.AddRange(await DeleteObjects(deletableObjects, cancellationToken));
		result = result.Where(item => links.Any(link => link.Object2.Id == item.Object.Id)).ToList();
		return result;
	}
	private async Task<IReadOnlyCollection<KeyValuePair<int, List<DeletionObject>>>> GetObjectsForDelete(IReadOnlyCollection<ITechObjectsLink> links, CancellationToken cancellationToken)
	{
		ConcurrentBag<KeyValuePair<int, List<DeletionObject>>> objectsWithChildList = new();
		// At most Globals.BatchSize plans are built at once; the finally block frees the slot even
		// when planning throws.
		SemaphoreSlim semaphore = new(Globals.BatchSize);
		await Task.WhenAll(links.Select(async link =>
		{
			await semaphore.WaitAsync(cancellationToken);
			try
			{
				List<DeletionObject> childList = await GetObjectsToDeleteRecursive(link.Object2, link.Object1.Id, link.Id, new List<DeletionObject>(), cancellationToken);
				objectsWithChildList.Add(new KeyValuePair<int, List<DeletionObject>>(link.Object2.Id, childList));
			}
			finally
			{
				semaphore.Release();
			}
		}).ToList());
		// The bag gives the plans in no fixed order, and two links to the same child give two
		// entries with that key.
		return objectsWithChildList.ToList();
	}
	private async Task<IReadOnlyCollection<TechObjectDeleteResultDto>> CutObjects(List<DeletionObject> deletableObjects, CancellationToken cancellationToken)
	{
		List<TechObjectDeleteResultDto> result = new();
		// Plan entries with DelLink true only lose their link; the link ids come from each
		// object's LinkId property.
		List<ITechObject> objectsForCut = deletableObjects.Where(link => link.DelLink == true).Select(item => item.Object!).ToList();
		List<int> linkChilds = objectsForCut.Select(item => item.LinkId!.GetValueOrDefault()).ToList();
		if (linkChilds.Count > 0)
		{
			try
			{
				await _Repository.ObjectsLinks.DeleteByIds(linkChilds, cancellationToken);
				result.AddRange(objectsForCut.Select(item => new TechObjectDeleteResultDto() { Object = item.ToDto(), WasDelete = true }));
			}
			catch (LoodsmanClientException exp)
			{
				// A failed batch replaces the result, reporting every listed object with the
				// client's response.
				result = objectsForCut.Select(obj => ConvertToDto(obj, new List<string>() { exp.Response }, false)).ToList();
			}
		}
		return result;
	}
	private async Task<IReadOnlyCollection<TechObjectDeleteResultDto>> DeleteObjects(List<DeletionObject> deletableObjects, CancellationToken cancellationToken)
	{
		List<TechObjectDeleteResultDto> result = new();
		// Plan entries with DelLink false are deleted as versions in one batch; a failure reports
		// every one of them with the response.
		List<ITechObject> objectsToDelete = deletableObjects.Where(link => link.DelLink == false).Select(item => item.Object!).ToList();
		List<int> objectsIds = objectsToDelete.Select(ver => ver.Id).ToList();
		if (objectsIds.Count > 0)
		{
			try
			{
				await _Repository.Objects.DeleteByIds(objectsIds, cancellationToken);
				result.AddRange(objectsToDelete.Select(item => new TechObjectDeleteResultDto() { Object = item.ToDto(), WasDelete = true }));
			}
			catch (LoodsmanClientException exp)
			{
				result = objectsToDelete.Select(obj => ConvertToDto(obj, new List<string> { exp.Response }, false)).ToList();
			}
		}
		return result;
	}
	private async Task<List<DeletionObject>> GetObjectsToDeleteRecursive(ITechObject? obj, int? parentId, int? linkId, List<DeletionObject> objects, CancellationToken cancellationToken)
	{
		if (obj is null)
		{
			return objects;
		}
		// Reads every link above obj to see whether it hangs under other parents as well as the
		// one being deleted.
		IReadOnlyList<ITechObjectsLink>? parentLinks = await obj.Links.GetAllByDirection(TechObjectsTypesLinkDirection.Up, cancellationToken);
		List<ITechObjectsLink>? parentChildLinks = parentLinks?.Where(item => item.Object1.Id == parentId).ToList() ?? new();
		bool haveParentsWithoutChildLinks = parentLinks?.Any(item => item.Object1.Id != parentId) ?? false;
		bool deleteCurrentObject = false;
		// When the same parent holds obj through several links and a specific link was named, only
		// that link is cut and obj itself is kept.
		if (linkId is not null && parentChildLinks.Count > 1)
		{
			parentChildLinks = parentChildLinks.Where(item => item.Id == linkId).ToList();
			deleteCurrentObject = true;
		}
		// obj is only detached here when it is read-only, externally bound, held by another
		// parent, or not deletable by the user. Example: child C under both A and B, when A is
		// being deleted, loses only the link A->C, and its subtree stays.
		if (deleteCurrentObject || obj.IsReadOnly || IsExternal(obj) || haveParentsWithoutChildLinks || !CanDelete(obj)) // Удаляем связь
		{
			// External links are never removed, so an object held only by external links adds
			// nothing to the plan.
			var childForRemove = parentChildLinks.Where(item => !item.IsExternal).Select(item => new DeletionObject()
			{
				Object = obj,
				DelLink = true,
				Link = item
			});
			if (childForRemove.Any())
			{
				objects.AddRange(childForRemove);
			}
		}
		else
		{
			// The object is queued for deletion first, then its children are planned with obj as
			// their parent and no specific link.
			objects.Add(new DeletionObject()
			{
				Object = obj,
				DelLink = false,
			});
			IReadOnlyList<ITechObjectsLink>? childLinks = await obj.Links.GetAllByDirection(TechObjectsTypesLinkDirection.Down, cancellationToken);
			// Distinct uses the objects' default equality, so a child held through several links
			// is visited once only when the same instance is returned.
			List<ITechObject> childs = childLinks?.Select(item => item.Object2).Distinct().ToList() ?? new();
			foreach (ITechObject child in childs)
			{
				objects = await GetObjectsToDeleteRecursive(child, obj.Id, null, objects, cancellationToken);
			}
		}
		return objects;
	}
	private async Task<IReadOnlyCollection<TechObjectCreationActionInfoResult>> GetObjectsCreationActionInfo(IReadOnlyList<int> objectsIds, CancellationToken cancellationToken)
	{
		List<TechObjectCreationActionInfoResult> result = new();
		// A null or empty id list returns an empty result without a server call.
		if (objectsIds is null || objectsIds.Count == 0)
		{
			return result;
		}
		ICollection<GetInfoAboutOwnerOutputDto>? actionsInfo = await _Repository.LoodsmanClient.ObjectInfo.GetInfoAboutOwnerAsync(new GetInfoAboutOwnerInputDto()
		{
			IdsVersion = objectsIds.ToList()
		}, cancellationToken);
		if (actionsInfo is null || !actionsInfo.Any())
		{
			return result;
		}
		// Each returned row becomes one result with the author names (null becomes empty), the
		// creation date and its version id; order follows the server.
		return actionsInfo
				.Select(item =>
				{
					TechActionDto model = new()
					{
						AuthorFullName = item.FullName ?? string.Empty,
						AuthorName = item.Name ?? string.Empty,
						Date = item.Created
					};
					return new TechObjectCreationActionInfoResult
					{
						CreationAction = new TechAction(model),
						IdVersion = item.IdVersion
					};
				}).ToList();
	}
	private TechObjectDeleteResultDto ConvertToDto(ITechObject obj, List<string> errors, bool wasDelete)
	{
		return new()
		{
			Object = obj.ToDto(),
			ErrorsMessages = errors,
			WasDelete = wasDelete
		};
	}
	/// <summary>
	/// Needs a type-state entry matching the object's type and current state that grants something
	/// to at least one of the user's roles; an object with no state matches none and cannot be
	/// deleted. Unlike CanCreate, the state matters here.
	/// </summary>
	private bool CanDelete(ITechObject obj)
	{
		ITechObjectTypeStateEnumeration typeStates = _Repository.Model.ObjectsTypesStates;
		List<Guid> rolesIds = _Repository.Context.UserInfo.Roles;
		var permissions = typeStates.FirstOrDefault(typeState =>
				typeState.ObjectType.Id == obj.Type.Id &&
				typeState.StateType.Id == obj.State?.Id &&
				typeState.Permissions.Any(permission => rolesIds.Contains(permission.Key)))
			?.Permissions.GetPermissions(rolesIds);
		if (permissions == null)
		{
			return false;
		}
		// True when any permission for the user's roles allows removal.
		return permissions.Any(permission => permission.CanRemove);
	}

	/// <summary>
	/// One step of a deletion plan.
	/// </summary>
	private sealed class DeletionObject
	{
		public ITechObject? Object { get; set; }
		public ITechObjectsLink? Link { get; set; }
		/// <summary>
		/// True means only Link is removed and Object is kept; false means Object is deleted as a
		/// version and Link is not used.
		/// </summary>
		public bool DelLink { get; set; }
	}
}
