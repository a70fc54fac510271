namespace Welletec.Vertical.Web.Server;

/// <summary>
/// Сбор основных объектов содержимого техпроцесса: объектов, для которых строятся документы ТД.
/// </summary>
internal class TechnologyContentHelper
{
    private readonly ITechDataRepository _Repository;

    [TechConstant]
    private readonly string _COMMON_TECHNOLOGY_TYPE = string.Empty;

    [TechConstant]
    private readonly string _COMMON_WORKSHOP_TYPE = string.Empty;

    /// <summary>
    /// <see cref="TechnologyContentHelper"/>
    /// </summary>
    /// <param name="repository">Репозиторий технологических данных.</param>
    public TechnologyContentHelper(ITechDataRepository repository)
    {
        _Repository = repository ?? throw new ArgumentNullException(nameof(repository));
        _Repository.Model.Constants.FillConstantFieldsValues(this);
    }

    /// <summary>
    /// Собирает пары (техпроцесс, основной объект) по содержимому техпроцесса. Основные объекты —
    /// дочерние объекты техпроцесса (операции); содержимое цехов относится к техпроцессу, в который
    /// они входят; вложенный техпроцесс сам является основным объектом, а его содержимое относится к нему.
    /// Каждый объект учитывается один раз.
    /// </summary>
    /// <param name="technology">Техпроцесс.</param>
    /// <param name="cancellationToken">Токен отмены операции.</param>
    /// <returns>Список пар (техпроцесс, основной объект).</returns>
    public async Task<List<(ITechObject technology, ITechObject operation)>> CollectMainObjects(ITechObject technology, CancellationToken cancellationToken)
    {
        if (technology == null)
        {
            throw new ArgumentNullException(nameof(technology));
        }

        var result = new List<(ITechObject technology, ITechObject operation)>();
        await CollectContent(technology, technology, result, [technology.Id], cancellationToken);
        return result;
    }

    private async Task CollectContent(ITechObject parent, ITechObject technology, List<(ITechObject technology, ITechObject operation)> result, HashSet<int> visited, CancellationToken cancellationToken)
    {
        var links = await parent.Links.GetAllByDirection(TechObjectsTypesLinkDirection.Outgoing, cancellationToken);
        foreach (var child in links.Select(link => link.Object2))
        {
            if (!visited.Add(child.Id))
            {
                continue;
            }

            if (!string.IsNullOrEmpty(_COMMON_WORKSHOP_TYPE) && child.IsInstanceOf(_COMMON_WORKSHOP_TYPE))
            {
                await CollectContent(child, technology, result, visited, cancellationToken);
            }
            else if (!string.IsNullOrEmpty(_COMMON_TECHNOLOGY_TYPE) && child.IsInstanceOf(_COMMON_TECHNOLOGY_TYPE))
            {
                result.Add((child, child));
                await CollectContent(child, child, result, visited, cancellationToken);
            }
            else
            {
                result.Add((technology, child));
            }
        }
    }
}
