using Welletec.Vertical.Core.Loodsman.Documentation;
using Welletec.Vertical.Loodsman;
using Welletec.Vertical.Polynom;

namespace Welletec.Vertical.Core.Loodsman;

/// <summary>
/// Менеджер данных над PLM: держит клиентов, модель и контекст и строит источники данных.
/// </summary>
internal class TechDataRepository : ITechDataRepository
{
    private TechCheckoutsSource? _Checkouts;
    private TechTemplateManager? _TemplateManager;
    private ITechCustomDataManager? _CustomDataManager;
    private ITechBatchOperations? _BatchOperations;
    private ITechDocumentationManager? _DocumentationManager;
    private ITechTaggedTextLinkResolver? _TaggedTextLinkResolver;
    private ITechGatheringManager? _GatheringManager;

    /// <summary>
    /// Конструктор. Источники данных строятся сразу; менеджеры, которые могут читать константы модели,
    /// строятся при первом обращении, чтобы менеджер данных открывался и для модели без констант.
    /// </summary>
    public TechDataRepository(LoodsmanClient loodsmanClient, PolynomClient? polynomClient, ITechModel model,
        TechDataContextDto context, TechUserInfoDto user)
    {
        LoodsmanClient = loodsmanClient;
        PolynomClient = polynomClient;
        Model = model;
        Context = new TechDataContext(context, user, this);
        // Сеанс PLM работает в выборке контекста только после подключения к ней.
        if (Context.CheckoutId > 0)
        {
            loodsmanClient.CheckOut.ConnectToCheckOutAsync(Context.CheckoutId.ToString(), string.Empty, CancellationToken.None).GetAwaiter().GetResult();
        }

        Objects = new TechObjectsSource(this);
        ObjectsStaticLinks = new TechObjectsStaticLinksSource(this);
        ObjectsDynamicLinks = new TechObjectsDynamicLinksSource(this);
        // Связи учитывают динамические настройки только когда они заданы.
        ObjectsLinks = Context.DynamicModeSettings.IsEmpty ? ObjectsStaticLinks : ObjectsDynamicLinks;
        ObjectsConfigurations = new TechObjectsConfigurationsSource(this);
    }

    /// <inheritdoc />
    public event EventHandler<TechDataChangedEventArgs>? DataChanged;

    /// <summary>
    /// Клиент PLM.
    /// </summary>
    public LoodsmanClient LoodsmanClient { get; }

    /// <summary>
    /// Клиент справочных данных (может отсутствовать).
    /// </summary>
    public PolynomClient? PolynomClient { get; }

    /// <inheritdoc />
    public ITechModel Model { get; }

    /// <summary>
    /// Контекст запуска менеджера данных.
    /// </summary>
    public TechDataContext Context { get; }

    /// <summary>
    /// Источник данных объектов техпроцесса.
    /// </summary>
    public TechObjectsSource Objects { get; }

    /// <summary>
    /// Источник связей: динамический при заданных динамических настройках, иначе статический.
    /// </summary>
    public TechObjectsLinksSourceBase ObjectsLinks { get; }

    /// <summary>
    /// Источник статических связей.
    /// </summary>
    public TechObjectsStaticLinksSource ObjectsStaticLinks { get; }

    /// <summary>
    /// Источник динамических связей.
    /// </summary>
    public TechObjectsDynamicLinksSource ObjectsDynamicLinks { get; }

    /// <inheritdoc />
    public ITechObjectsConfigurationsSource ObjectsConfigurations { get; }

    /// <summary>
    /// Источник выборок.
    /// </summary>
    public TechCheckoutsSource Checkouts => _Checkouts ??= new TechCheckoutsSource(this);

    /// <summary>
    /// Менеджер управления шаблонами.
    /// </summary>
    public TechTemplateManager TemplateManager => _TemplateManager ??= new TechTemplateManager(this);

    /// <inheritdoc />
    public ITechCustomDataManager CustomDataManager => _CustomDataManager ??= new TechCustomDataManager(this);

    /// <inheritdoc />
    public ITechBatchOperations BatchOperations => _BatchOperations ??= new TechBatchOperations(this);

    /// <inheritdoc />
    public ITechDocumentationManager DocumentationManager => _DocumentationManager ??= new TechDocumentationManager(this);

    /// <inheritdoc />
    public ITechTaggedTextLinkResolver TaggedTextLinkResolver => _TaggedTextLinkResolver ??= new TechTaggedTextLinkResolver(this);

    /// <inheritdoc />
    public ITechGatheringManager GatheringManager => _GatheringManager ??= new TechGatheringManager(this);

    /// <summary>
    /// Сообщает подписчикам об изменении данных.
    /// </summary>
    internal void OnDataChanged(TechDataChangedEventArgs e)
    {
        DataChanged?.Invoke(this, e);
    }

    ITechDataContext ITechDataRepository.Context => Context;

    ITechObjectsSource ITechDataRepository.Objects => Objects;

    ITechObjectsLinksSource ITechDataRepository.ObjectsLinks => ObjectsLinks;

    ITechObjectsDynamicLinksSource ITechDataRepository.ObjectsDynamicLinks => ObjectsDynamicLinks;

    ITechObjectsLinksSource ITechDataRepository.ObjectsStaticLinks => ObjectsStaticLinks;

    ITechCheckoutsSource ITechDataRepository.Checkouts => Checkouts;

    ITechTemplateManager ITechDataRepository.TemplateManager => TemplateManager;
}
