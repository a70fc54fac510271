/*
 * Shows an attribute of a link entry by passing every read and write through to the wrapped link
 * attribute. Id, type, value, display value and external id all come from that link attribute, so
 * the entry has no attribute values of its own.
 */
using Welletec.ComplexValues;

namespace Welletec.Vertical.Core.Loodsman;

/// <summary>
/// An attribute of a link entry, carried by the link attribute of the same type.
/// </summary>
internal class TechObjectsLinkEntryAttribute : ITechObjectsLinkEntryAttribute
{
    private readonly ITechObjectsLinkAttribute _LinkAttribute;

    public TechObjectsLinkEntryAttribute(ITechObjectsLinkAttribute linkAttribute, TechObjectsLinkEntry owner)
    {
        _LinkAttribute = linkAttribute;
        LinkEntry = owner;
    }

    /// <inheritdoc />
    public int Id => _LinkAttribute.Id;

    /// <inheritdoc />
    public ITechObjectsLinkEntry LinkEntry { get; }

    /// <inheritdoc />
    public ITechObjectsTypesLinkAttribute ObjectsTypesLinkAttribute => _LinkAttribute.ObjectsTypesLinkAttribute;

    /// <inheritdoc />
    public ComplexValue Value => _LinkAttribute.Value;

    /// <inheritdoc />
    public string DisplayValue => _LinkAttribute.DisplayValue;

    /// <inheritdoc />
    public string ExternalId => _LinkAttribute.ExternalId;

    /// <inheritdoc />
    public async Task SetValue(ComplexValue value, CancellationToken cancellationToken)
    {
        // Writes to the link attribute itself, not to the entry.
        await _LinkAttribute.SetValue(value, cancellationToken);
    }

    /// <inheritdoc />
    public async Task ClearValue(CancellationToken cancellationToken)
    {
        await _LinkAttribute.ClearValue(cancellationToken);
    }

    /// <inheritdoc />
    public TechObjectsLinkEntryAttributeDto ToDto()
    {
        // A null value stays null in the DTO, and a missing display text or external id becomes an
        // empty string.
        return new TechObjectsLinkEntryAttributeDto
        {
            Id = Id,
            Value = Value != null ? ComplexValueConverter.ToDto(Value) : null,
            DisplayValue = DisplayValue ?? string.Empty,
            ExternalId = ExternalId ?? string.Empty
        };
    }
}
