namespace Welletec.Vertical.Core;

/// <summary>
/// Интерфейс элемента модели.
/// </summary>
public interface ITechModelElement
{
    /// <summary>
    /// Модель.
    /// </summary>
    ITechModel Model { get; }
}
