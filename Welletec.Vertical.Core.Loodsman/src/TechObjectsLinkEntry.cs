using Welletec.Vertical.Loodsman;

namespace Welletec.Vertical.Core.Loodsman;

/// <summary>
/// One entry of a structural link, as last read from or written to the PLM.
/// </summary>
internal class TechObjectsLinkEntry : ITechObjectsLinkEntry
{
    /// <summary>
    /// Keys as the PLM keeps them, sent back unchanged when the entry is written.
    /// </summary>
    private readonly string _Key;
    private readonly string _FamilyKey;

    public TechObjectsLinkEntry(TechObjectsLinkEntryDto data, TechObjectsLink link)
    {
        Link = link;
        Id = data.Id;
        Type = data.Type;
        _Key = data.Key ?? string.Empty;
        _FamilyKey = data.FamilyKey ?? string.Empty;
        CadKey = data.CadKey;
        CadPlacement = data.CadPlacement;
        MinQuantity = data.MinQuantity;
        MaxQuantity = data.MaxQuantity;
        Attributes = new TechObjectsLinkEntryAttributesSource(this);
    }

    /// <inheritdoc />
    public TechObjectsLink Link { get; }

    /// <inheritdoc />
    public int Id { get; private set; }

    /// <inheritdoc />
    public TechObjectsLinkEntryType Type { get; }

    /// <inheritdoc />
    public Guid? Key => Guid.TryParse(_Key, out var key) ? key : null;

    /// <inheritdoc />
    public Guid? FamilyKey => Guid.TryParse(_FamilyKey, out var key) ? key : null;

    /// <inheritdoc />
    public string CadKey { get; private set; }

    /// <inheritdoc />
    public string CadPlacement { get; private set; }

    /// <inheritdoc />
    public double MinQuantity { get; private set; }

    /// <inheritdoc />
    public double MaxQuantity { get; private set; }

    /// <inheritdoc />
    public TechObjectsLinkEntryAttributesSource Attributes { get; }

    ITechObjectsLink ITechObjectsLinkEntry.Link => Link;

    ITechObjectsLinkEntryAttributesSource ITechObjectsLinkEntry.Attributes => Attributes;

    /// <inheritdoc />
    public async Task<bool> ChangeProperties(string cadKey, string cadPlacement, double? quantity, CancellationToken cancellationToken)
    {
        // A null quantity keeps the present range; false means nothing differs.
        var minQuantity = quantity ?? MinQuantity;
        var maxQuantity = quantity ?? MaxQuantity;
        if (cadKey == CadKey && cadPlacement == CadPlacement && minQuantity == MinQuantity && maxQuantity == MaxQuantity)
        {
            return false;
        }

        // The PLM client has no call changing an entry, so the entry is added anew with the same
        // keys and the new values, and the old one is deleted; the entry gets the new id.
        var editClient = Link.Repository.LoodsmanClient.EditObject;
        var added = await editClient.AddLinkEntriesAsync([new AddLinkEntriesInputDto
        {
            LinkId = Link.Id,
            LinkEntryGuid = _Key,
            FamilyKey = _FamilyKey,
            CadKey = cadKey ?? string.Empty,
            CadPlacement = cadPlacement ?? string.Empty,
            MinQuantity = minQuantity,
            MaxQuantity = maxQuantity
        }], cancellationToken);
        await editClient.DeleteLinkEntriesAsync([Id], cancellationToken);

        Id = added.First().LinkEntryId;
        CadKey = cadKey ?? string.Empty;
        CadPlacement = cadPlacement ?? string.Empty;
        MinQuantity = minQuantity;
        MaxQuantity = maxQuantity;
        return true;
    }

    /// <inheritdoc />
    public TechObjectsLinkEntryDto ToDto()
    {
        return new TechObjectsLinkEntryDto
        {
            Id = Id,
            Type = Type,
            Key = _Key,
            FamilyKey = _FamilyKey,
            CadKey = CadKey,
            CadPlacement = CadPlacement,
            MinQuantity = MinQuantity,
            MaxQuantity = MaxQuantity
        };
    }
}
