namespace Welletec.Vertical.Core;

using Resources = Welletec.Pilot.Core.Resources;

/// <summary>
/// Тип применение гатчинга.
/// </summary>
public enum GatheringActionType
{
    /// <summary>
    /// Привязка деталей.
    /// </summary>
    [DisplayName(typeof(Resources), nameof(Resources.Binding))]
    Binding = 0,

    /// <summary>
    /// Сборка.
    /// </summary>
    [DisplayName(typeof(Resources), nameof(Resources.Assembly))]
    Assembly = 1,

    /// <summary>
    /// Разборка.
    /// </summary>
    [DisplayName(typeof(Resources), nameof(Resources.Disassembly))]
    Disassembly = -1,
}
