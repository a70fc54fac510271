// Stand-in for the PLM server: the metadata part of its in-memory store (type associations and what a type inherits).
using Welletec.Vertical.Loodsman;

namespace StandInServer.Plm;

public partial class PlmStore
{
    /// <summary>
    /// The bindings of object types to the reference-data catalog (seed key "typeAssociations").
    /// </summary>
    public List<TypeAssociationDto> TypeAssociations { get; set; } = new();

    /// <summary>
    /// The attributes objects of the type may have: those of its base types first, then its own (a key attribute among them).
    /// </summary>
    public List<AttributeRecord> AttributesOfType(int typeId) =>
        TypeAndBases(typeId).Reverse().SelectMany(type => type.Attributes.Prepend(type.KeyAttributeName)).Where(name => !string.IsNullOrEmpty(name)).Distinct()
            .Select(name => Attributes.FirstOrDefault(item => item.Name == name)).Where(item => item != null).ToList();

    /// <summary>
    /// The states objects of the type may take: its own, or those of its nearest base type that has some.
    /// </summary>
    public List<StateRecord> StatesOfType(int typeId) =>
        (TypeAndBases(typeId).FirstOrDefault(type => type.States.Count > 0)?.States ?? new List<int>())
            .Select(id => States.FirstOrDefault(item => item.Id == id)).Where(item => item != null).ToList();
}
