namespace Welletec.Vertical.Core.Loodsman;

/// <summary>
/// Attributes of a link entry. The PLM client has no call reading or writing the attribute values
/// of an entry, so an entry shows the attribute values of its link.
/// </summary>
internal class TechObjectsLinkEntryAttributesSource : ITechObjectsLinkEntryAttributesSource
{
    private readonly TechObjectsLinkEntry _Owner;

    public TechObjectsLinkEntryAttributesSource(TechObjectsLinkEntry owner)
    {
        _Owner = owner;
    }

    /// <inheritdoc />
    public async Task<IReadOnlyList<ITechObjectsLinkEntryAttribute>> GetAll(CancellationToken cancellationToken)
    {
        var attributes = await _Owner.Link.Attributes.GetAll(cancellationToken);
        return attributes.Select(item => new TechObjectsLinkEntryAttribute(item, _Owner) as ITechObjectsLinkEntryAttribute).ToList();
    }

    /// <inheritdoc />
    public async Task<ITechObjectsLinkEntryAttribute> GetByName(string name, CancellationToken cancellationToken)
    {
        return (await GetAll(cancellationToken)).FirstOrDefault(item => item.ObjectsTypesLinkAttribute.AttributeType.Name == name);
    }
}
