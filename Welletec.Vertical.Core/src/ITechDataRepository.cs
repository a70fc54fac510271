using Welletec.Vertical.Core.DataModels;

namespace Welletec.Vertical.Core;

using System;

/// <summary>
/// Менеджер данных для работы с моделью, справочника и техпроцесса
/// </summary>
public interface ITechDataRepository
{
    /// <summary>
    /// Изменение данных.
    /// </summary>
    event EventHandler<TechDataChangedEventArgs> DataChanged;

    /// <summary>
    /// Модель данных для работы с элементами библиотеки.
    /// </summary>
    ITechModel Model { get; }

    /// <summary>
    /// Источник данных объектов техпроцесса.
    /// </summary>
    ITechObjectsSource Objects { get; }

    /// <summary>
    /// Источник данных для работы со связями объектов техпроцесса.
    /// </summary>
    ITechObjectsLinksSource ObjectsLinks { get; }

    /// <summary>
    /// Источник данных для работы с динамическими связями объектов техпроцесса.
    /// </summary>
    /// <remarks>
    /// Связи возвращаются с учётом динамических настроек.
    /// </remarks>
    ITechObjectsDynamicLinksSource ObjectsDynamicLinks { get; }

    /// <summary>
    /// Источник данных для работы со статическими связями объектов техпроцесса.
    /// </summary>
    /// <remarks>
    /// Связи возвращаются без учёта динамических настроек.
    /// </remarks>
    ITechObjectsLinksSource ObjectsStaticLinks { get; }

    /// <summary>
    /// Источник заменяемости объектов техпроцесса.
    /// </summary>
    ITechObjectsConfigurationsSource ObjectsConfigurations { get; }

    /// <summary>
    /// Источник объектов выборок.
    /// </summary>
    ITechCheckoutsSource Checkouts { get; }

    /// <summary>
    /// Контекст запуска менеджера данных.
    /// </summary>
    ITechDataContext Context { get; }

    /// <summary>
    /// Менеджер управления шаблонами.
    /// </summary>
    ITechTemplateManager TemplateManager { get; }

    /// <summary>
    /// Менеджер пользовательских данных.
    /// </summary>
    ITechCustomDataManager CustomDataManager { get; }

    /// <summary>
    /// Множественные операции.
    /// </summary>
    ITechBatchOperations BatchOperations { get; }

    /// <summary>
    /// Менеджер документации.
    /// </summary>
    ITechDocumentationManager DocumentationManager { get; }
    /// <summary>
    /// Resolver for links inside tagged text. Like the other services here, it comes from the
    /// repository instance that ITechDataRepositoryFactory.Open returned for one parameter string.
    /// </summary>
    ITechTaggedTextLinkResolver TaggedTextLinkResolver { get; }

    /// <summary>
    /// Менеджер гатчинга.
    /// </summary>
    ITechGatheringManager GatheringManager { get; }
}
