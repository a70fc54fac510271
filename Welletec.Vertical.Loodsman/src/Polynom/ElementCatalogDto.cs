namespace Welletec.Vertical.Polynom;

/// <summary>
/// Catalogue of elements found by its location.
/// </summary>
public class ElementCatalogDto : IdentifiableObjectDto
{
}
