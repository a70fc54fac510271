using Welletec.Vertical.Loodsman;
using Welletec.Vertical.Polynom;

namespace Welletec.Vertical.Core.Loodsman;

/// <summary>
/// Открывает менеджер данных над PLM.
/// </summary>
public static class TechDataRepositoryFactory
{
    /// <summary>
    /// Открыть менеджер данных для клиентов, модели, контекста и пользователя.
    /// </summary>
    public static ITechDataRepository Open(LoodsmanClient loodsmanClient, PolynomClient? polynomClient, ITechModel model,
        TechDataContextDto context, TechUserInfoDto user)
    {
        return new TechDataRepository(loodsmanClient, polynomClient, model, context, user);
    }
}
