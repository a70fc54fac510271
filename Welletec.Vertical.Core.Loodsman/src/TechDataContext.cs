namespace Welletec.Vertical.Core.Loodsman;

/// <summary>
/// Контекст, в котором работает менеджер данных.
/// </summary>
internal class TechDataContext : ITechDataContext
{
    private readonly TechDataRepository _Repository;
    private int? _TypeId;

    public TechDataContext(TechDataContextDto context, TechUserInfoDto user, TechDataRepository repository)
    {
        _Repository = repository;
        CheckoutId = context.CheckoutId;
        ObjectId = context.ObjectId;
        DynamicModeSettings = new TechDataDynamicModeSettings(context.DynamicMode ?? new TechDataDynamicModeSettingsDto());
        UserInfo = new TechUserInfo(user ?? new TechUserInfoDto());
    }

    /// <summary>
    /// Идентификатор выборки.
    /// </summary>
    public int CheckoutId { get; }

    /// <summary>
    /// Тип основного объекта; читается из PLM при первом обращении, 0 без объекта или если он не найден.
    /// </summary>
    public int TypeId => _TypeId ??= ObjectId > 0
        ? _Repository.Objects.GetById(ObjectId, CancellationToken.None).GetAwaiter().GetResult()?.Type.Id ?? 0
        : 0;

    /// <summary>
    /// Идентификатор основного объекта.
    /// </summary>
    public int ObjectId { get; }

    /// <summary>
    /// Параметры динамического режима.
    /// </summary>
    public TechDataDynamicModeSettings DynamicModeSettings { get; }

    /// <summary>
    /// Информация о текущем пользователе.
    /// </summary>
    public TechUserInfo UserInfo { get; }

    ITechDataDynamicModeSettings ITechDataContext.DynamicModeSettings => DynamicModeSettings;

    ITechUserInfo ITechDataContext.UserInfo => UserInfo;
}
