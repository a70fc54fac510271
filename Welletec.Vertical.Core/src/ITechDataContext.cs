namespace Welletec.Vertical.Core;

/// <summary>
/// Интерфейс описывает контекст приложения, в котором работает менеджер данных.
/// </summary>
public interface ITechDataContext
{
    /// <summary>
    /// Идентификатор выборки для работы с объектами этого типа.
    /// </summary>
    int CheckoutId { get; }

    /// <summary>
    /// Тип техпроцесса.
    /// </summary>
    int TypeId { get; }

    /// <summary>
    /// Идентификатор основного объекта для работы с данным экземпляром менеджера данных.
    /// </summary>
    int ObjectId { get; }

    /// <summary>
    /// Параметры динамического режима.
    /// </summary>
    ITechDataDynamicModeSettings DynamicModeSettings { get; }

    /// <summary>
    /// Информацию о текущем пользователе.
    /// </summary>
    ITechUserInfo UserInfo { get; }
}
