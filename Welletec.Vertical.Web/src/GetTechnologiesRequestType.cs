namespace Welletec.Vertical.Web;

/// <summary>
/// Тип запроса в методе получения технологических карт
/// </summary>
public enum GetTechnologiesRequestType
{
    /// <summary>
    /// Получение активной схемы
    /// </summary>
    InWork = 0,

    /// <summary>
    /// Получение схемы в совместной разработке
    /// </summary>
    CollectiveDevelopment = 1
}
