namespace Welletec.Vertical.Core;

using System.Threading.Tasks;
using System.Threading;
using System.Collections.Generic;

/// <summary>
/// Менеджер гатчинга.
/// </summary>
public interface ITechGatheringManager
{
    /// <summary>
    /// Осуществляет связывание объекта (привязка детали, сборка или разборка).
    /// </summary>
    /// <param name="obj">Редактируемый объект.</param>
    /// <param name="targetLink">Родительская связь целевого объекта.</param>
    /// <param name="targetGatheringPath">Путь гатчинга целевой связи (или не задан, если добавление связи произошло в текущую технологию).</param>
    /// <param name="sourceLink">Связь источника гатчинга.</param>
    /// <param name="sourceGatheringPaths">Путь гатчинга источника гатчинга.</param>
    /// <param name="linkType">Тип связи.</param>
    /// <param name="gatheringActionType">Тип применения гатчинга.</param>
    /// <param name="linkAttributes">Атрибуты создаваемой связи.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Результат добавления гатчинга.</returns>
    Task<AddGatheringResult> AddGathering(ITechObject obj, ITechObjectsLink targetLink, IReadOnlyList<int> targetGatheringPath, ITechObjectsLink sourceLink, IReadOnlyList<List<int>> sourceGatheringPaths,
        ITechLinkType linkType, GatheringActionType gatheringActionType, IReadOnlyList<ITechObjectsLinkAttribute> linkAttributes, CancellationToken cancellationToken);
}
