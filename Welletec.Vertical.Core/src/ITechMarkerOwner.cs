namespace Welletec.Vertical.Core;

/// <summary>
/// Интерфейс владельца отметок (тип объекта, атрибут, связь типов объектов).
/// </summary>
public interface ITechMarkerOwner
{
}
