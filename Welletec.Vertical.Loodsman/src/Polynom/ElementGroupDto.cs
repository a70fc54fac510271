namespace Welletec.Vertical.Polynom;

/// <summary>
/// Group of elements found by its location.
/// </summary>
public class ElementGroupDto : IdentifiableObjectDto
{
}
