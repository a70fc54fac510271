using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Binding rule: the path of concepts and links in the catalog and the property it ends in
/// </summary>
public class BindingRuleDto
{
    [JsonPropertyName("path")]
    public ICollection<PathObjDto> Path { get; set; } = new List<PathObjDto>();

    [JsonPropertyName("property")]
    public PropertyObjDto Property { get; set; } = new PropertyObjDto();
}

/// <summary>
/// Concept of the catalog
/// </summary>
public class ConceptObjDto
{
    [JsonPropertyName("objectId")]
    public int ObjectId { get; set; }

    [JsonPropertyName("absoluteCode")]
    public string AbsoluteCode { get; set; } = string.Empty;

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;
}

/// <summary>
/// Link of the catalog
/// </summary>
public class LinkObjDto
{
    [JsonPropertyName("objectId")]
    public int ObjectId { get; set; }

    [JsonPropertyName("absoluteCode")]
    public string AbsoluteCode { get; set; } = string.Empty;

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;
}

/// <summary>
/// Maps the state of the object to the catalog
/// </summary>
public class StateAssociationDto
{
    [JsonPropertyName("bindingRule")]
    public BindingRuleDto BindingRule { get; set; } = new BindingRuleDto();
}

/// <summary>
/// Maps an attribute of the type within a type binding
/// </summary>
public class DependentAttrAssociationDto
{
    [JsonPropertyName("attrId")]
    public int AttrId { get; set; }

    [JsonPropertyName("attrName")]
    public string AttrName { get; set; } = string.Empty;

    [JsonPropertyName("allowEdit")]
    public bool AllowEdit { get; set; }

    [JsonPropertyName("bindingRule")]
    public BindingRuleDto BindingRule { get; set; } = new BindingRuleDto();
}

/// <summary>
/// Maps a link attribute within a type binding
/// </summary>
public class DependentLinkAttrAssociationDto
{
    [JsonPropertyName("linkId")]
    public int LinkId { get; set; }

    [JsonPropertyName("linkName")]
    public string LinkName { get; set; } = string.Empty;

    [JsonPropertyName("attrName")]
    public string AttrName { get; set; } = string.Empty;

    [JsonPropertyName("allowEdit")]
    public bool AllowEdit { get; set; }

    [JsonPropertyName("bindingRule")]
    public BindingRuleDto BindingRule { get; set; } = new BindingRuleDto();
}

/// <summary>
/// Attribute mapping that is not tied to one type binding
/// </summary>
public class IndependentAttrAssociationDto
{
    [JsonPropertyName("attrId")]
    public int AttrId { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("allowEdit")]
    public bool AllowEdit { get; set; }

    [JsonPropertyName("bindingRules")]
    public ICollection<IndependentAttrBindingDto> BindingRules { get; set; } = new List<IndependentAttrBindingDto>();
}

/// <summary>
/// One binding rule of an independent attribute
/// </summary>
public class IndependentAttrBindingDto
{
    [JsonPropertyName("id")]
    public int Id { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("bindingRule")]
    public BindingRuleDto BindingRule { get; set; } = new BindingRuleDto();
}

/// <summary>
/// Maps a quantity attribute of a link
/// </summary>
public class QuantityAttrAssociationDto
{
    [JsonPropertyName("attrName")]
    public string AttrName { get; set; } = string.Empty;

    [JsonPropertyName("bindingRule")]
    public BindingRuleDto BindingRule { get; set; } = new BindingRuleDto();
}
