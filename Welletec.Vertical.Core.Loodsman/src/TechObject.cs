/*
 * Wraps one object version loaded from a TechObjectDto. It resolves the version's type and state
 * against Repository.Model, answers version, state and info queries through
 * Repository.LoodsmanClient, and sends rename, state change and new-version requests the same way.
 * Rows from the version list are turned into new TechObject instances through ConvertDto and
 * GetIsReadOnly. ToString and Verify behaviour comes from scripts on the type and its base types,
 * which are run by Repository.Model.ScriptEngine. Every property is set once in the constructor,
 * so a change made through this instance is only seen on an instance loaded again. The second
 * partial block maps each explicit ITechObject member onto the public member of the same name.
 */
using Welletec.Vertical.Loodsman;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Welletec.Vertical.Core.Loodsman
{
    internal partial class TechObject : ITechObject
    {
        /// <summary>
        /// Builds the object from a DTO plus the optional link id it was reached through. Type and
        /// state ids are looked up in the repository model. The sources are created last and
        /// receive this instance, so every identity field is already assigned when they get it.
        /// </summary>
        public TechObject(TechObjectDto data, int? linkId, TechDataRepository repository)
        {
            Repository = repository;
            // First throws InvalidOperationException when TypeId matches no model type, so a DTO
            // with an unknown type cannot produce an object.
            Type = Repository.Model.ObjectsTypes.First(item => item.Id == data.TypeId);
            Id = data.Id;
            DisplayName = data.DisplayName;
            Name = data.Name;
            // An unknown StateId leaves State null. GetStates, GetInfo and ToDto each handle that
            // case, and ToDto turns it back into 0.
            State = Repository.Model.StatesTypes.FirstOrDefault(item => item.Id == data.StateId);
            AccessLevel = (TechObjectAccessLevel)data.AccessLevel;
            CheckoutId = data.CheckoutId;
            // A null version becomes an empty string, so Version is never null for callers and
            // CreateVersion.
            Version = data.Version ?? string.Empty;
            ExternalId = data.ExternalId;
            IsReadOnly = data.IsReadOnly;
            FamilyId = data.FamilyId;
            LinkId = linkId;

            Attributes = new TechObjectAttributesSource(this);
            Links = new TechObjectLinksSource(this);
            Functions = new TechObjectFunctionSource(this);
            Files = new TechObjectFilesSource(this);
            SecondaryViews = new TechSecondaryViewsSource(this);
            Permissions = new TechObjectPermissionsSource(this);
            Numerators = new TechNumeratorSource(this);
        }

        /// <inheritdoc />
        public TechDataRepository Repository { get; }

        /// <inheritdoc />
        public ITechObjectType Type { get; }

        /// <inheritdoc />
        public int Id { get; }

        /// <inheritdoc />
        public string DisplayName { get; }

        /// <inheritdoc />
        public string Name { get; }

        /// <inheritdoc />
        public ITechStateType State { get; }

        /// <inheritdoc />
        public TechObjectAccessLevel AccessLevel { get; }

        /// <inheritdoc />
        public int CheckoutId { get; }

        /// <inheritdoc />
        public string Version { get; }

        /// <inheritdoc />
        public string ExternalId { get; }

        /// <inheritdoc />
        public bool IsReadOnly { get; }

        /// <inheritdoc />
        public int FamilyId { get; }

        /// <inheritdoc />
        public int? LinkId { get; }

        /// <inheritdoc />
        public TechObjectAttributesSource Attributes { get; }

        /// <inheritdoc />
        public TechObjectLinksSource Links { get; }

        /// <inheritdoc />
        public TechObjectFunctionSource Functions { get; }

        /// <inheritdoc/>
        public ITechObjectFilesSource Files { get; }

        /// <inheritdoc/>
        public ITechSecondaryViewsSource SecondaryViews { get; }

        /// <inheritdoc/>
        public ITechObjectPermissionsSource Permissions { get; }

        /// <inheritdoc/>
        public ITechNumeratorSource Numerators { get; }


        /// <summary>
        /// Returns the current state first, followed by the states the server reports as next.
        /// Entries are matched by external id and added without duplicates. Example: current A,
        /// server returns B, A and an id with no model state, giving [A, B].
        /// </summary>
        public async Task<IReadOnlyList<ITechStateType>> GetStates(CancellationToken cancellationToken)
        {
            // With no resolved state there is nothing to start from, so the server is not asked
            // and the list is empty.
            if (State == null)
            {
                return new List<ITechStateType>();
            }

            var states = new List<ITechStateType> { State };
            var response = await Repository.LoodsmanClient.ObjectInfo.GetStateNextStatesExAsync(Id, cancellationToken);
            // A null server response still yields the current state alone.
            if (response == null)
            {
                return states;
            }

            foreach (var info in response)
            {
                // Server rows carry external state ids. Rows with no matching model state are
                // skipped, and so are states already in the list.
                var st = Repository.Model.StatesTypes.GetByExternalId(info.IdState);
                if (st != null && !states.Contains(st))
                {
                    states.Add(st);
                }
            }

            return states;
        }

        /// <inheritdoc/>
        public async Task<IReadOnlyList<ITechObject>> GetAllVersions(CancellationToken cancellationToken)
        {
            // Lists every version sharing this object's type and name, each converted through
            // ConvertDto. LinkId is null on these instances because they are not reached through a
            // link.
            var operationResult = await Repository.LoodsmanClient.ObjectInfo.GetVersionList2Async(Type.ExternalId, Name, cancellationToken);
            return operationResult
                .Select(item => new TechObject(ConvertDto(item), null, Repository))
                .ToList();
        }

        /// <inheritdoc/>
        public async Task<IReadOnlyList<ITechObject>> GetAllParentVersions(CancellationToken cancellationToken)
        {
            var result = new List<ITechObject>();
            // Indexes all versions of this object by version id. ToDictionary throws
            // ArgumentException if the server returns the same IdVersion twice.
            var versions = (await Repository.LoodsmanClient.ObjectInfo.GetVersionList2Async(Type.ExternalId, Name, cancellationToken))
                .ToDictionary(item => item.IdVersion, item => item);
            // If this version is not in the list, there is no chain to follow and the result is
            // empty.
            if (!versions.TryGetValue(Id, out var version))
            {
                return result;
            }

            // Follows IdParentVersion upward, adding each ancestor, until a parent id is not
            // positive or is absent from the list. This version itself is never added. Example: 10
            // (parent 0), 11 (parent 10), Id 12 (parent 11) collects 11 and then 10.
            while (version != null && version.IdParentVersion > 0)
            {
                if (versions.TryGetValue(version.IdParentVersion, out version))
                {
                    result.Add(new TechObject(ConvertDto(version), null, Repository));
                }
                else
                {
                    // An ancestor missing from the list ends the walk, keeping the part of the
                    // chain found so far.
                    version = null;
                }
            }

            if (result.Count > 1)
            {
                // Ancestors are collected nearest first, so reversing yields oldest-first order.
                // For the example above the result is [10, 11].
                result.Reverse();
            }

            return result;
        }

        /// <inheritdoc/>
        public async Task<ITechObject> GetParentVersion(CancellationToken cancellationToken)
        {
            // Uses the same version-list lookup as GetAllParentVersions but returns only the
            // immediate parent.
            var versions = (await Repository.LoodsmanClient.ObjectInfo.GetVersionList2Async(Type.ExternalId, Name, cancellationToken))
                .ToDictionary(item => item.IdVersion, item => item);
            if (!versions.TryGetValue(Id, out var version))
            {
                return null;
            }

            // A parent id of 0 marks a version with no parent.
            if (version.IdParentVersion == 0)
            {
                return null;
            }

            if (versions.TryGetValue(version.IdParentVersion, out var parentVersion))
            {
                return new TechObject(ConvertDto(parentVersion), null, Repository);
            }

            // A parent id that is not in the version list also gives null.
            return null;
        }

        /// <inheritdoc/>
        public async Task<ITechObjectInfo> GetInfo(CancellationToken cancellationToken)
        {
            // A missing state is mapped to 0, the same as in ToDto.
            var objInfo = new TechObjectInfoDto
            {
                Id = this.Id,
                Name = this.Name,
                StateId = this.State?.Id ?? 0,
                TypeId = this.Type.Id,
                Version = this.Version,
                AccessLevel = (int)this.AccessLevel,
            };

            // The mode 13 request is expected to yield a GetInfoAboutVersionMode13OutputDto. Its
            // author and creation date fill CreationAction, and its modification date fills
            // ModificationAction. A null or empty result, or a row of another type, leaves both
            // actions unset.
            var createResult = await Repository.LoodsmanClient.ObjectInfo.GetInfoAboutVersionAsync(string.Empty, string.Empty, string.Empty, Id, 13, cancellationToken);
            if (createResult?.FirstOrDefault() is Welletec.Vertical.Loodsman.GetInfoAboutVersionMode13OutputDto createOutput)
            {
                objInfo.CreationAction = new TechActionDto { AuthorName = createOutput.Name, AuthorFullName = createOutput.FullName, Date = createOutput.DateOfCreate };
                objInfo.ModificationAction = new TechActionDto { Date = createOutput.DateModifity };
            }

            // The mode 12 request supplies the checkout author and date. When no matching row
            // comes back, CheckoutAction stays unset.
            var checkoutResult = await Repository.LoodsmanClient.ObjectInfo.GetInfoAboutVersionAsync(string.Empty, string.Empty, string.Empty, Id, 12, cancellationToken);
            if (checkoutResult?.FirstOrDefault() is Welletec.Vertical.Loodsman.GetInfoAboutVersionMode12OutputDto checkoutOutput)
            {
                objInfo.CheckoutAction = new TechActionDto { AuthorName = checkoutOutput.Name, AuthorFullName = checkoutOutput.FullName, Date = checkoutOutput.Date };
            }

            return new TechObjectInfo(objInfo);
        }

        /// <inheritdoc/>
        public async Task<bool> ChangeName(string newName, CancellationToken cancellationToken)
        {
            // Renaming is refused for an object with an ExternalId whose type is bound with the
            // UseType association, because there the name is the object's key attribute.
            if (Type.Binding.Type != TechObjectTypeBindingType.None && Type.Binding.AssociationType == TechObjectTypeBindingAssociationType.UseType && !string.IsNullOrEmpty(ExternalId))
            {
                throw new System.InvalidOperationException(Resources.CantChangeObjectKeyAttribute);
            }

            // Objects with an ExternalId are renamed by editing their external object XML instead
            // of through UpObject. This path also returns true.
            if (!string.IsNullOrEmpty(ExternalId))
            {
                await ChangeExternalObjectName(newName, cancellationToken);
                return true;
            }

            // The server identifies the object by its current name and its type name. Name on this
            // instance keeps the old value after the call.
            var upObject = new Welletec.Vertical.Loodsman.UpObjectInputDto()
            {
                ProductName = Name,
                TypeName = Type.Name,
                NewProductName = newName
            };

            // The method returns true whenever the call completes and never returns false.
            await Repository.LoodsmanClient.EditObject.UpObjectAsync(upObject, cancellationToken);
            return true;
        }

        /// <inheritdoc/>
        public async Task<bool> ChangeState(ITechStateType newState, CancellationToken cancellationToken)
        {
            // The target state is sent by name, and this version is addressed by Id. newState must
            // not be null. State on this instance is not updated.
            var serviceData = new Welletec.Vertical.Loodsman.UpdateStateOnObjectByIdInputDto
            {
                IdVersion = Id,
                StateName = newState.Name
            };

            await Repository.LoodsmanClient.EditObject.UpdateStateOnObjectByIdAsync(serviceData, cancellationToken);
            return true;
        }


        /// <inheritdoc/>
        public TechObjectDto ToDto()
        {
            // LinkId is not part of the DTO, so it has to be passed separately to rebuild an
            // equivalent object. A missing state is written as 0.
            return new TechObjectDto
            {
                TypeId = Type.Id,
                Id = Id,
                DisplayName = DisplayName,
                Name = Name,
                StateId = State?.Id ?? 0,
                AccessLevel = (int)AccessLevel,
                CheckoutId = CheckoutId,
                Version = Version,
                ExternalId = ExternalId,
                IsReadOnly = IsReadOnly,
                FamilyId = FamilyId
            };
        }

        /// <inheritdoc />
        public async Task<string> ToStringAsync()
        {
            // The parameterless overload runs the script with an empty format string.
            return await ToStringAsync(string.Empty);
        }

        /// <inheritdoc />
        public async Task<string> ToStringAsync(string format)
        {
            return await ToStringScript(format);
        }

        /// <inheritdoc/>
        public async Task<List<TechVerificationMessage>> VerifyAsync()
        {
            // Results come from VerifyScript, which runs the Verify scripts of the type and of
            // every base type.
            return await VerifyScript();
        }

        /// <inheritdoc/>
        public bool IsInstanceOf(string typeName)
        {
            // A blank name gives false instead of a lookup.
            if (string.IsNullOrWhiteSpace(typeName))
            {
                return false;
            }

            // A name unknown to the model also yields false, not an exception.
            var type = Repository.Model.ObjectsTypes.GetByName(typeName);

            if (type == null)
            {
                return false;
            }

            return IsInstanceOf(type);
        }

        /// <inheritdoc/>
        public bool IsInstanceOf(ITechObjectType type)
        {
            if (type == null)
            {
                return false;
            }
            // Matches the exact type, or any type this object's type derives from according to
            // IsDerivedFrom.
            return Type == type || Type.IsDerivedFrom(type);
        }

        /// <inheritdoc/>
        public bool IsInstanceOfAny(IEnumerable<string> typeNames)
        {
            if (typeNames == null)
            {
                return false;
            }

            // A null sequence gives false, and so does an empty one. Otherwise each name goes
            // through the string overload, and the check stops at the first match.
            return typeNames.Any(IsInstanceOf);
        }

        /// <inheritdoc/>
        public bool IsInstanceOfAny(IEnumerable<ITechObjectType> types)
        {
            if (types == null)
            {
                return false;
            }

            // Same rules as the name overload, with each type checked by the type overload.
            return types.Any(IsInstanceOf);
        }


        /// <inheritdoc/>
        public async Task<ITechObject> CreateVersion(int versionSegmentIndexToIncrease, CancellationToken cancellationToken)
        {
            // A new version may be made only from an object that is not checked out (CheckoutId 0)
            // or that is checked out in the current context's checkout.
            if (CheckoutId != Repository.Context.CheckoutId && CheckoutId != 0)
            {
                throw new System.InvalidOperationException(string.Format(Resources.CantCompleteOperation, Resources.ObjectCantBeChanged));
            }

            // Only versioned types can get a new version. The error message names the type by
            // DisplayName.
            if (!Type.IsVersioned)
            {
                throw new System.InvalidOperationException(string.Format(Resources.ObjectTypeIsNotVersioned, Type.DisplayName));
            }
            // The user must be allowed to create objects of this type, since the new version is
            // created in the default state.
            if (!Repository.Objects.CanCreate(Type))
            {
                throw new System.InvalidOperationException(string.Format(Resources.CantCompleteOperation, Resources.UserDontHavePermissionToCreateObjectInDefaultState));
            }

            // The default state is the state of the first ObjectsTypesStates entry for this type.
            // When there is none, an empty state name is sent.
            var defaultState = Repository.Model.ObjectsTypesStates.FirstOrDefault(t => t.ObjectType.Id == Type.Id)?.StateType.Name;

            var serviceData = new Welletec.Vertical.Loodsman.CreateNewVersionObjDto
            {
                ProductName = this.Name,
                StateName = defaultState ?? string.Empty,
                Params = Type.IsDocument ? 2 : 0, // для документов устанавливаем версию
                TypeName = Type.Name,
                VersionNumber = Version,
                Group = versionSegmentIndexToIncrease,
            };

            // Group passes the index of the version segment the server should increase, starting
            // from the current Version string.
            var serviceResult = await Repository.LoodsmanClient.EditObject.NewVersionAsync(serviceData, cancellationToken);

            // The server returns the new version's id, which is reloaded through
            // Repository.Objects. A null result becomes an ArgumentNullException carrying the
            // resource message.
            var result = await Repository.Objects.GetById(serviceResult, cancellationToken);
            return result ?? throw new System.ArgumentNullException(Resources.FailedToExecuteCreateVersionMethod);
        }

        /// <summary>
        /// Runs the ToString script of the closest type in the base chain that defines one. The
        /// result of the first script found is used, and no other script runs.
        /// </summary>
        private async Task<string> ToStringScript(string format)
        {
            var typeScript = Type;
            try
            {
                // Ищем первый родительский тип, переопределивший эту функцию
                while (typeScript != null && string.IsNullOrEmpty(typeScript.ToStringFunction.Body))
                {
                    // Moves to the base type. The walk ends when GetById yields null, which means
                    // no type in the chain has a ToString body.
                    typeScript = Repository.Model.ObjectsTypes.GetById(typeScript.BaseId);
                }

                // Тип без метода ToString?
                if (typeScript == null)
                {
                    return string.Empty;
                }

                // Вызваем метод
                var result = await Repository.Model.ScriptEngine.Invoke(typeScript.ToStringFunction, this, format);
                if (result != null)
                {
                    // A null script result, or one whose ToString is null, gives an empty string.
                    return result.ToString() ?? string.Empty;
                }
            }
            catch (Exception ex)
            {
                // ошибка метода ToString - запишем в лог, но не будем ставить галочку о проверке как ошибку
                Logger.Current.Error(typeScript?.Name + ".ToStringFunction." , ex.Message);
            }

            // Reached when the script returns null or throws. Script errors are logged under the
            // type's name and never propagate.
            return string.Empty;
        }

        /// <summary>
        /// Unlike ToStringScript, this runs the Verify script of every type in the chain, from the
        /// object's own type up to the root. Messages are appended in that order.
        /// </summary>
        private async Task<List<TechVerificationMessage>> VerifyScript()
        {
            var resultVerify = new List<TechVerificationMessage>();

            // Идём по цепочке вызова методов Verify начиная с документа и заканчивая BaseType
            var typeVerify = this.Type;

            while (typeVerify != null)
            {
                // Types without a Verify body are passed over, but the walk still continues to
                // their base type.
                if (!string.IsNullOrEmpty(typeVerify.VerifyFunction.Body))
                {
                    try
                    {
                        // вызваем метод
                        if (await Repository.Model.ScriptEngine.Invoke(typeVerify.VerifyFunction, this) is List<TechVerificationMessage> r)
                        {
                            // Only a List<TechVerificationMessage> result is kept. Any other
                            // return value is dropped.
                            resultVerify.AddRange(r);
                        }

                    }
                    catch (Exception ex)
                    {
                        // ошибка метода
                        Logger.Current.Error(typeVerify.Name + ".VerifyFunction.", ex.Message);
                    }
                }

                // Переходим к следующему типу в цепочке
                typeVerify = Repository.Model.ObjectsTypes.GetById(typeVerify.BaseId);
            }

            // A script that throws is logged and skipped, and the remaining scripts still run. A
            // fully failing chain therefore returns an empty list, not an error.
            return resultVerify;
        }

        /// <summary>
        /// Конвертация DTO
        /// </summary>
        private TechObjectDto ConvertDto(Welletec.Vertical.Loodsman.GetVersionList2OutputDto from)
        {
            // Version-list rows carry external ids, so type and state are looked up by ExternalId.
            // Either one maps to 0 when no match exists.
            var type = Repository.Model.ObjectsTypes.GetByExternalId(from.IdType);

            var state = Repository.Model.StatesTypes.FirstOrDefault(item => item.ExternalId == from.IdState);

            // Product supplies both DisplayName and Name. ExternalId and FamilyId are not set and
            // keep their default values.
            return new TechObjectDto
            {
                Id = from.IdVersion,
                AccessLevel = from.AccessLevel,
                CheckoutId = from.IdLock,
                DisplayName = from.Product,
                Name = from.Product,
                TypeId = type?.Id ?? 0,
                StateId = state?.Id ?? 0,
                Version = from.Version,
                IsReadOnly = GetIsReadOnly(from.IdLock, from.AccessLevel)
            };
        }

        /// <summary>
        /// Computed from the given version's checkout and access level.
        /// </summary>
        private bool GetIsReadOnly(int checkoutId, int accessLevel)
        {
            // Не авторизован
            if (Repository.Context.CheckoutId == 0)
            {
                // Without a checkout in the current context, every version is read-only.
                return true;
            }

            // Зачекиневан кем то другим
            if (checkoutId > 0 && Repository.Context.CheckoutId != checkoutId)
            {
                // A version checked out under a different checkout is read-only. Example: context
                // checkout 5 and IdLock 7 give true, while IdLock 0 or 5 moves on to the access
                // check.
                return true;
            }

            // Нет доступа
            if ((TechObjectAccessLevel)accessLevel < TechObjectAccessLevel.Read)
            {
                // An access level below Read makes the version read-only. Otherwise it is
                // writable.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Renumbers child links using numerators suitable for this type. It returns null, not an
        /// empty list, when there are no child links, when sorting leaves none, or when no
        /// numerator fits.
        /// </summary>
        private async Task<List<TechObjectsLinksRenumerateResult>> RenumerateChildren(string filter, CancellationToken cancellationToken)
        {
            var links = await Links.GetAllByDirection(TechObjectsTypesLinkDirection.SelfToChild, cancellationToken);

            if (links.Count == 0)
            {
                return null;
            }

            var operations = Repository.BatchOperations;

            // The filter is passed to SortLinks, which decides the order and selection of links
            // given to RenumerateLinks.
            var sortedLinks = operations.SortLinks(links, filter);

            var selectedNumerators = Repository.Model.Numerators.GetSuitableNumerators(Type);

            if (sortedLinks.Count > 0 && selectedNumerators != null && selectedNumerators.Count > 0)
            {
                // Numbering work is delegated to Repository.BatchOperations, which receives the
                // sorted links and the chosen numerators.
                return await operations.RenumerateLinks(sortedLinks, selectedNumerators, cancellationToken);
            }

            return null;
        }

        #region ExternalObjects

        /// <summary>
        /// Fetches the external object's XML for this version, replaces the text of its first
        /// Product element with the new name, and sends the document back. XDocument.Parse throws
        /// if the preview is not well-formed XML.
        /// </summary>
        private async Task ChangeExternalObjectName(string newName, CancellationToken cancellationToken)
        {
            var previewResult = await Repository.LoodsmanClient.BoReference.PreviewBoObjectForVersionAsync(Type.Name, ExternalId, Id, cancellationToken);
            var boObject = XDocument.Parse(previewResult);

            var subscribers = boObject.Descendants("Product");
            var firstSubscriber = subscribers.FirstOrDefault();

            // When the XML has no Product element, no update is sent, and ChangeName still reports
            // true.
            if (firstSubscriber != null)
            {
                firstSubscriber.Value = newName;

                string updatedBoObject = boObject.ToString();

                // The edited XML is sent as UTF-8 bytes in Base64, addressed by this version's Id.
                byte[] bytesToEncode = Encoding.UTF8.GetBytes(updatedBoObject);
                string base64String = Convert.ToBase64String(bytesToEncode);

                var upDateData = new Welletec.Vertical.Loodsman.UpdateBoObjectInputDto()
                {
                    UpdatedBoObject = base64String
                };

                await Repository.LoodsmanClient.EditObject.UpdateBoObjectAsync(upDateData, Id, cancellationToken);
            }
        }

        #endregion ExternalObjects
    }

    partial class TechObject
    {
        /// <summary>
        /// Repository is stored as the concrete TechDataRepository and exposed here through the
        /// interface type.
        /// </summary>
        ITechDataRepository ITechObject.Repository => Repository;

        ITechObjectType ITechObject.Type => Type;

        int ITechObject.Id => Id;

        string ITechObject.DisplayName => DisplayName;

        string ITechObject.Name => Name;

        ITechStateType ITechObject.State => State;

        TechObjectAccessLevel ITechObject.AccessLevel => AccessLevel;

        int ITechObject.CheckoutId => CheckoutId;

        string ITechObject.Version => Version;

        string ITechObject.ExternalId => ExternalId;

        int ITechObject.FamilyId => FamilyId;

        int? ITechObject.LinkId => LinkId;

        ITechObjectAttributesSource ITechObject.Attributes => Attributes;

        ITechObjectLinksSource ITechObject.Links => Links;

        ITechObjectFunctionSource ITechObject.Functions => Functions;

        ITechObjectFilesSource ITechObject.Files => Files;

        ITechSecondaryViewsSource ITechObject.SecondaryViews => SecondaryViews;

        /// <summary>
        /// Each explicit ITechObject method awaits the public method of the same name, so any
        /// behaviour change belongs in the first block.
        /// </summary>
        async Task<bool> ITechObject.ChangeName(string newName, CancellationToken cancellationToken)
        {
            return await ChangeName(newName, cancellationToken);
        }

        async Task<bool> ITechObject.ChangeState(ITechStateType newState, CancellationToken cancellationToken)
        {
            return await ChangeState(newState, cancellationToken);
        }

        async Task<IReadOnlyList<ITechStateType>> ITechObject.GetStates(CancellationToken cancellationToken)
        {
            return await GetStates(cancellationToken);
        }

        async Task<IReadOnlyList<ITechObject>> ITechObject.GetAllVersions(CancellationToken cancellationToken)
        {
            return await GetAllVersions(cancellationToken);
        }

        async Task<IReadOnlyList<ITechObject>> ITechObject.GetAllParentVersions(CancellationToken cancellationToken)
        {
            return await GetAllParentVersions(cancellationToken);
        }

        async Task<ITechObject> ITechObject.GetParentVersion(CancellationToken cancellationToken)
        {
            return await GetParentVersion(cancellationToken);
        }

        async Task<ITechObjectInfo> ITechObject.GetInfo(CancellationToken cancellationToken)
        {
            return await GetInfo(cancellationToken);
        }

        TechObjectDto ITechObject.ToDto()
        {
            return ToDto();
        }

        async Task<string> ITechObject.ToStringAsync()
        {
            return await ToStringAsync();
        }

        async Task<string> ITechObject.ToStringAsync(string format)
        {
            return await ToStringAsync(format);
        }

        async Task<List<TechVerificationMessage>> ITechObject.VerifyAsync()
        {
            return await VerifyAsync();
        }

        async Task<ITechObject> ITechObject.CreateVersion(int versionSegmentIndexToIncrease, CancellationToken cancellationToken)
        {
            return await CreateVersion(versionSegmentIndexToIncrease, cancellationToken);
        }

        bool ITechObject.IsInstanceOf(string typeName)
        {
            return IsInstanceOf(typeName);
        }

        bool ITechObject.IsInstanceOf(ITechObjectType type)
        {
            return IsInstanceOf(type);
        }

        bool ITechObject.IsInstanceOfAny(IEnumerable<string> typeNames)
        {
            return IsInstanceOfAny(typeNames);
        }

        bool ITechObject.IsInstanceOfAny(IEnumerable<ITechObjectType> types)
        {
            return IsInstanceOfAny(types);
        }

        /// <summary>
        /// RenumerateChildren is private in the class, so this interface member is its only outside
        /// entry point.
        /// </summary>
        async Task<List<TechObjectsLinksRenumerateResult>> ITechObject.RenumerateChildren(string filter, CancellationToken cancellationToken)
        {
            return await RenumerateChildren(filter, cancellationToken);
        }
    }
}
