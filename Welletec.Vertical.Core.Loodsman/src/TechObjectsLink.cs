/*
 * Models one link between two tech objects that belong to a TechDataRepository. It carries the
 * link's id, its type link, both end objects, and its external flag, quantity and order. Each
 * explicit ITechObjectsLink member forwards to a public counterpart. The attribute and entry
 * sources get this link as their owner. ChangeOrder and ChangeQuantity first check the type link's
 * flags, then send requests through the repository's LoodsmanClient, and finally update the cached
 * Order or Quantity. Type checks resolve names through the repository model and compare link types
 * by reference.
 */
using Welletec.Vertical.Loodsman;
using Microsoft.AspNetCore.Mvc;

namespace Welletec.Vertical.Core.Loodsman;

internal class TechObjectsLink : ITechObjectsLink
{
    public TechObjectsLink(
        int id, 
        ITechObject object1, 
        ITechObject object2, 
        ITechObjectsTypesLink typesLink, 
        bool isExternal,
        double? quantity,
        int? order,
        TechDataRepository repository)
    {
        this.Repository = repository;
        this.Id = id;
        this.ObjectsTypesLink = typesLink;
        this.Object1 = object1;
        this.Object2 = object2;
        // Both sources receive this instance as their owner, so attribute and entry lookups are
        // scoped to this link.
        this.Attributes = new TechObjectsLinkAttributesSource(this);
        this.Entries = new TechObjectLinkEntriesSource(this);
        this.IsExternal = isExternal;
        this.Quantity = quantity;
        this.Order = order;
    }

    #region Особенности реализации

    /// <inheritdoc />
    public TechDataRepository Repository { get; }

    #endregion 

    #region ITechObjectsLink

    /// <inheritdoc />
    int ITechObjectsLink.Id
    {
        get { return this.Id; }
    }
    
    /// <inheritdoc cref="ITechObjectsLink.Id"/>
    public int Id { get; }

    /// <inheritdoc />
    ITechObjectsTypesLink ITechObjectsLink.ObjectsTypesLink
    {
        get { return this.ObjectsTypesLink; }
    }
    
    /// <inheritdoc cref="ITechObjectsLink.ObjectsTypesLink"/>
    public ITechObjectsTypesLink ObjectsTypesLink { get; }

    /// <inheritdoc />
    ITechObject ITechObjectsLink.Object1
    {
        get { return this.Object1; }
    }
    
    /// <inheritdoc cref="ITechObjectsLink.Object1"/>
    public ITechObject Object1 { get; }

    /// <inheritdoc />
    ITechObject ITechObjectsLink.Object2
    {
        get { return this.Object2; }
    }
    
    /// <inheritdoc cref="ITechObjectsLink.Object2"/>
    public ITechObject Object2 { get; }

    /// <inheritdoc />
    ITechObjectsLinkAttributesSource ITechObjectsLink.Attributes
    {
        get { return this.Attributes; }
    }

    /// <inheritdoc />
    public TechObjectsLinkAttributesSource Attributes { get; }
    
    /// <inheritdoc />
    ITechObjectLinkEntriesSource ITechObjectsLink.Entries
    {
        get { return this.Entries; }
    }

    /// <inheritdoc />
    public TechObjectLinkEntriesSource Entries { get; }
    
    /// <inheritdoc />
    bool ITechObjectsLink.IsExternal
    {
        get { return this.IsExternal; }
    }
    
    /// <inheritdoc cref="ITechObjectsLink.IsExternal"/>
    public bool IsExternal { get; }
    
    /// <inheritdoc />
    double? ITechObjectsLink.Quantity
    {
        get { return this.Quantity; }
    }
    
    /// <inheritdoc cref="ITechObjectsLink.Quantity"/>
    public double? Quantity { get; private set; }
    
    /// <inheritdoc />
    int? ITechObjectsLink.Order
    {
        get { return this.Order; }
    }
    
    /// <inheritdoc cref="ITechObjectsLink.Order"/>
    public int? Order { get; private set; }

    /// <inheritdoc />
    async Task ITechObjectsLink.CopyAttributesValues(List<ITechObjectsLinkAttribute> attributes, CancellationToken cancellationToken)
    {
        await this.CopyAttributesValues(attributes, cancellationToken);
    }

    /// <inheritdoc cref="ITechObjectsLink.CopyAttributesValues"/>
    public async Task CopyAttributesValues(List<ITechObjectsLinkAttribute> attributes, CancellationToken cancellationToken)
    {
        // An empty list returns at once, so no attributes are fetched from the server.
        if (attributes.Count == 0)
        {
            return;
        }

        // The link's current attributes are fetched once for the whole batch. A null result is
        // tolerated by the null-conditional below, and then no values are set.
        var currentAttributes = await this.Attributes.GetAll(cancellationToken);
        var tasks = new List<Task>();
        foreach (var attribute in attributes)
        {
            // Source and target attributes are matched by attribute type id, and the first match
            // wins. A source attribute with no counterpart on this link is skipped silently.
            var targetAttribute = currentAttributes?.FirstOrDefault(item => item.ObjectsTypesLinkAttribute.AttributeType.Id == attribute.ObjectsTypesLinkAttribute.AttributeType.Id);
            if (targetAttribute != null)
            {
                // Each SetValue task is started without being awaited, so all updates run
                // concurrently.
                tasks.Add(targetAttribute.SetValue(attribute.Value, cancellationToken));
            }
        }

        // The method waits for every update. If any update faults, the returned task faults once
        // all of them have finished.
        await Task.WhenAll(tasks);
    }

    #endregion

    #region Model

    /// <inheritdoc cref="ITechObjectsLink.ToDto"/>
    public TechObjectsLinkDto ToDto()
    {
        // ObjectsTypesLinkId is filled from the link type's id, not from the type link itself.
        // Quantity is not part of the DTO.
        return new TechObjectsLinkDto()
        {
            Id = this.Id,
            ObjectId1 = this.Object1.Id,
            ObjectId2 = this.Object2.Id,
            ObjectsTypesLinkId = this.ObjectsTypesLink.LinkType.Id,
            IsExternal = this.IsExternal,
            Order = this.Order
        };
    }
    
    /// <inheritdoc />
    TechObjectsLinkDto ITechObjectsLink.ToDto()
    {
        return this.ToDto();
    }

    /// <inheritdoc />
    bool ITechObjectsLink.IsInstanceOf(string typeName)
    {
        return this.IsInstanceOf(typeName);
    }

    /// <inheritdoc cref="ITechObjectsLink.IsInstanceOf(string)"/>
    public bool IsInstanceOf(string typeName)
    {
        // A null or blank name returns false without touching the model.
        if (string.IsNullOrWhiteSpace(typeName))
        {
            return false;
        }

        var repository = this.Repository;
        var linksTypes = repository.Model.LinksTypes;
        // The name is resolved through the repository model's link types. An unknown name gives
        // false.
        var type = linksTypes.GetByName(typeName);
        if (type == null)
        {
            return false;
        }

        return this.IsInstanceOf(type);
    }

    /// <inheritdoc />
    bool ITechObjectsLink.IsInstanceOf(ITechLinkType type)
    {
        return this.IsInstanceOf(type);
    }

    /// <inheritdoc cref="ITechObjectsLink.IsInstanceOf(ITechLinkType)"/>
    public bool IsInstanceOf(ITechLinkType type)
    {
        if (type == null)
        {
            return false;
        }

        var linkType = this.ObjectsTypesLink.LinkType;
        // The comparison is by reference, so the model must hand out the same link type instances
        // that type links hold. An equal but separate object does not match.
        return ReferenceEquals(linkType, type);
    }

    /// <inheritdoc />
    bool ITechObjectsLink.IsInstanceOfAny(IEnumerable<string> typeNames)
    {
        return this.IsInstanceOfAny(typeNames);
    }

    /// <inheritdoc cref="ITechObjectsLink.IsInstanceOfAny(IEnumerable{string})"/>
    public bool IsInstanceOfAny(IEnumerable<string> typeNames)
    {
        if (typeNames == null)
        {
            return false;
        }
        
        // Any stops at the first matching name. An empty sequence gives false.
        return typeNames.Any(this.IsInstanceOf);
    }

    /// <inheritdoc />
    bool ITechObjectsLink.IsInstanceOfAny(IEnumerable<ITechLinkType> types)
    {
        return this.IsInstanceOfAny(types);
    }

    /// <inheritdoc cref="ITechObjectsLink.IsInstanceOfAny(IEnumerable{ITechLinkType})"/>
    public bool IsInstanceOfAny(IEnumerable<ITechLinkType> types)
    {
        if (types == null)
        {
            return false;
        }
        
        return types.Any(this.IsInstanceOf);
    }

    /// <inheritdoc />
    async Task<bool> ITechObjectsLink.CanCreateCopy(CancellationToken cancellationToken)
    {
        return await this.CanCreateCopy(cancellationToken);
    }

    /// <inheritdoc cref="ITechObjectsLink.CanCreateCopy"/>
    public async Task<bool> CanCreateCopy(CancellationToken cancellationToken)
    {
        // The link rules for Object1's type are requested from the server on every call, keyed by
        // that type's external id.
        var linkRules = await this.Repository.LoodsmanClient.ConfMetadata.GetAllTypeLinksAsync(this.Object1.Type.ExternalId, cancellationToken);
        // The rule must match on all three names: parent type of Object1, child type of Object2,
        // and this link's type.
        var onCopyRule = linkRules?.FirstOrDefault(item => item.ParentTypeName == this.Object1.Type.Name && item.ChildTypeName == this.Object2.Type.Name && item.LinkTypeName == this.ObjectsTypesLink.LinkType.Name);
        // A null rule list or a missing rule becomes -1, which counts as not copyable.
        var onCopyValue = onCopyRule?.OnCreateCopy ?? -1;
        // Only OnCreateCopy values 1 and 2 allow a copy. For example, 0 or -1 return false.
        return onCopyValue is 1 or 2;
    }

    /// <inheritdoc />
    async Task ITechObjectsLink.ChangeOrder(int? order, CancellationToken cancellationToken)
    {
        await this.ChangeOrder(order, cancellationToken);
    }

    /// <inheritdoc cref="ITechObjectsLink.ChangeOrder"/>
    public async Task ChangeOrder(int? order, CancellationToken cancellationToken)
    {
        // Links whose type is not ordered are rejected before any request is sent.
        if (!this.ObjectsTypesLink.IsOrdered)
        {
            throw new InvalidOperationException(string.Format(Resources.CantChangeLinkProperty, Resources.LinkIsntOrdered));    
        }
        
        //если order = null, то безусловно устанавливаем последний порядок
        var linkOrder = order ?? (await this.Object1.Links.GetAllByDirection(TechObjectsTypesLinkDirection.Down, cancellationToken)).Max(item => item.Order).GetValueOrDefault() + 1;
        
        // With a null order, the new order is one past the highest order among Object1's downward
        // links. For orders 1, 3 and null, Max is 3, giving 4. If no link has an order, or there
        // are no links, Max is null and the order becomes 1.
        var setLinkInput = new SetLinkOrderInputDto
        {
            LinkId = this.Id,
            LinkOrder = linkOrder
        };
        
        // The order is written first and then read back, because the cached value is taken from
        // the server's response.
        await this.Repository.LoodsmanClient.EditObject.SetLinkOrder(setLinkInput);

        // The link is re-read in mode 1 and the server's LinkOrder is cached. If the response is
        // not a mode-1 DTO, Order becomes null.
        var linkWithOrder = await this.Repository.LoodsmanClient.ObjectInfo.GetInfoAboutLinkAsync(this.Id, 1, cancellationToken) as GetInfoAboutLinkMode1OutputDto;
        this.Order = linkWithOrder?.LinkOrder;
    }
    
    /// <inheritdoc />
    async Task ITechObjectsLink.ChangeQuantity(double minValue, double maxValue, CancellationToken cancellationToken)
    {
        await this.ChangeQuantity(minValue, maxValue, cancellationToken);
    }
    
    /// <inheritdoc cref="ITechObjectsLink.ChangeQuantity"/>
    private async Task ChangeQuantity(double minValue, double maxValue, CancellationToken cancellationToken)
    {
        // Non-quantitative link types are rejected before any request.
        if (!this.ObjectsTypesLink.IsQuantity)
        {
            throw new InvalidOperationException(string.Format(Resources.CantChangeLinkProperty, Resources.LinkIsNotQuantitative));    
        }

        // For structural links, the change is refused while any entry is of type AttributeValue. A
        // null entry list skips this check.
        if (this.ObjectsTypesLink.IsStructural)
        {
            var entries = await this.Entries.GetAll(cancellationToken);
            if (entries != null)
            {
                if (entries.Any(item => item.Type == TechObjectsLinkEntryType.AttributeValue))
                {
                    throw new InvalidOperationException(string.Format(Resources.CantChangeLinkProperty, Resources.LinkHasEntries));    
                }
            }
        }
        
        // A single-item batch carries both bounds for this link.
        var linksInputs = new List<UpLinkInputDto>
        {
            new()
            {
                LinkId = this.Id,
                MinQuantity = minValue,
                MaxQuantity = maxValue
            }
        };
        
        await this.Repository.LoodsmanClient.EditObject.UpLinksAsync(new UpLinksInputDto
        {
            ObjectsData = linksInputs
        }, cancellationToken);
        
        // Only maxValue is cached in Quantity; minValue is not kept locally.
        this.Quantity = maxValue;
    }

    #endregion
}
