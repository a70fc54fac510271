/*
 * Defines the JSON shapes of a nested association tree handled through System.Text.Json. A
 * TypeAssociationDto holds TypeBindingDto entries together with independent attribute and
 * link-attribute associations. Each TypeBindingDto holds two binding rules, a state association,
 * and dependent and link associations; each LinkAssociationDto nests its own binding rule and
 * quantity attribute associations. PathObjDto and PropertyObjDto stand apart, and both reference
 * ConceptObjDto. Most nested objects and collections default to fresh instances, so an absent key
 * leaves an empty value rather than null, although a key that is present with a JSON null still
 * sets null.
 */
namespace Welletec.Vertical.Loodsman;

using System.Text.Json.Serialization;

public class IndependentLinkAttrAssociationDto
{
    [JsonPropertyName("allowEdit")]
    public bool AllowEdit { get; set; }

    [JsonPropertyName("typeAndTypeId")]
    public int TypeAndTypeId { get; set; }

    [JsonPropertyName("parentId")]
    public int ParentId { get; set; }

    [JsonPropertyName("linkId")]
    public int LinkId { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Holds a list of IndependentAttrBindingDto, whereas LinkAssociationDto and TypeBindingDto
    /// each carry a single BindingRuleDto.
    /// </summary>
    [JsonPropertyName("bindingRules")]
    public ICollection<IndependentAttrBindingDto> BindingRules { get; set; } = new List<IndependentAttrBindingDto>();

    [JsonPropertyName("parentName")]
    public string ParentName { get; set; } = string.Empty;

    [JsonPropertyName("linkName")]
    public string LinkName { get; set; } = string.Empty;
}

public class LinkAssociationDto
{
    [JsonPropertyName("linkId")]
    public int LinkId { get; set; }

    [JsonPropertyName("linkName")]
    public string LinkName { get; set; } = string.Empty;

    /// <summary>
    /// A bool here, even though GetAllTypeLinksOutputDto carries IsQuantity as an int, so the JSON
    /// for this class must supply true or false.
    /// </summary>
    [JsonPropertyName("isQuantity")]
    public bool IsQuantity { get; set; }

    [JsonPropertyName("childType")]
    public string ChildType { get; set; } = string.Empty;

    [JsonPropertyName("bindingRule")]
    public BindingRuleDto BindingRule { get; set; } = new BindingRuleDto();

    [JsonPropertyName("quantityAttrAssociations")]
    public ICollection<QuantityAttrAssociationDto> QuantityAttrAssociations { get; set; } = new List<QuantityAttrAssociationDto>();
}

public class PathObjDto
{
    [JsonPropertyName("concept")]
    public ConceptObjDto Concept { get; set; } = new ConceptObjDto();

    [JsonPropertyName("link")]
    public LinkObjDto Link { get; set; } = new LinkObjDto();
}

public class PropertyObjDto
{
    [JsonPropertyName("objectType")]
    public int ObjectType { get; set; }

    [JsonPropertyName("concept")]
    public ConceptObjDto Concept { get; set; } = new ConceptObjDto();

    [JsonPropertyName("absoluteCode")]
    public string AbsoluteCode { get; set; } = string.Empty;

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;
}

public class TypeAssociationDto
{
    /// <summary>
    /// Has no initializer, so it stays null when the key is absent, unlike Name.
    /// </summary>
    [JsonPropertyName("server")]
    public string Server { get; set; }

    [JsonPropertyName("id")]
    public int Id { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("isIntegrated")]
    public bool IsIntegrated { get; set; }

    [JsonPropertyName("hasIndependentAttributes")]
    public bool HasIndependentAttributes { get; set; }

    /// <summary>
    /// Nullable, so an absent key or a JSON null remains distinguishable from 0.
    /// </summary>
    [JsonPropertyName("associationType")]
    public int? AssociationType { get; set; }

    /// <summary>
    /// Nullable, so an unset value stays distinct from false and serializes as null.
    /// </summary>
    [JsonPropertyName("allowNonBoObjects")]
    public bool? AllowNonBoObjects { get; set; }

    /// <summary>
    /// The only collection in this class without a default. It is null when the key is absent, so
    /// code that iterates it must check for null first.
    /// </summary>
    [JsonPropertyName("typeBindings")]
    public ICollection<TypeBindingDto> TypeBindings { get; set; }

    [JsonPropertyName("independentAttrAssociations")]
    public ICollection<IndependentAttrAssociationDto> IndependentAttrAssociations { get; set; } = new List<IndependentAttrAssociationDto>();

    [JsonPropertyName("independentLinkAttrAssociations")]
    public ICollection<IndependentLinkAttrAssociationDto> IndependentLinkAttrAssociations { get; set; } = new List<IndependentLinkAttrAssociationDto>();
}

public class TypeBindingDto
{
    [JsonPropertyName("id")]
    public int Id { get; set; }

    [JsonPropertyName("groupName")]
    public string GroupName { get; set; } = string.Empty;

    [JsonPropertyName("conceptName")]
    public string ConceptName { get; set; } = string.Empty;

    [JsonPropertyName("order")]
    public int Order { get; set; }

    [JsonPropertyName("bindingRule")]
    public BindingRuleDto BindingRule { get; set; } = new BindingRuleDto();

    /// <summary>
    /// A separate BindingRuleDto instance from BindingRule. Both start as new objects, so neither
    /// is null before deserialization.
    /// </summary>
    [JsonPropertyName("keyAttrBindingRule")]
    public BindingRuleDto KeyAttrBindingRule { get; set; } = new BindingRuleDto();

    [JsonPropertyName("stateAssociation")]
    public StateAssociationDto StateAssociation { get; set; } = new StateAssociationDto();

    [JsonPropertyName("dependentAttrAssociations")]
    public ICollection<DependentAttrAssociationDto> DependentAttrAssociations { get; set; } = new List<DependentAttrAssociationDto>();

    [JsonPropertyName("dependentLinkAttrAssociations")]
    public ICollection<DependentLinkAttrAssociationDto> DependentLinkAttrAssociations { get; set; } = new List<DependentLinkAttrAssociationDto>();

    [JsonPropertyName("linkAssociations")]
    public ICollection<LinkAssociationDto> LinkAssociations { get; set; } = new List<LinkAssociationDto>();
}
