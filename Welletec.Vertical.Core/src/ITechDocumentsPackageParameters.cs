namespace Welletec.Vertical.Core;

/// <summary>
/// Опции создания пакета документов.
/// </summary>
public interface ITechDocumentsPackageParameters
{
    /// <summary>
    /// Индикация того, что необходимо генерировать пакет документов ("создать" и "не обновлять").
    /// </summary>
    bool GeneratePackage { get; }

    /// <summary>
    /// Индикация того, что необходимо объединить операционные документы ("объединять" и "без объединения").
    /// </summary>
    bool CombineOperationalDocuments { get; }

    /// <summary>
    /// [Не используется] Признак использования сквозной нумерации страниц.
    /// </summary>
    bool UseEndToEndNumbering { get; }

    /// <summary>
    /// [Не используется] Номер страницы, с которого начинается сквозная нумерация страниц.
    /// </summary>
    int EndToEndNumberingStart { get; }

    /// <summary>
    /// Индикация того, что заполнять блок изменений (не оставлять пустым).
    /// </summary>
    bool FillChangesBlocks { get; }

    /// <summary>
    /// [Не используется] Признак создания сквозного документа.
    /// </summary>
    bool CreateEndToEndDocument { get; }

    /// <summary>
    /// [Не используется] Признак перенумерации сквозного документа.
    /// </summary>
    bool RenumberEndToEndDocument { get; }

    /// <summary>
    /// Выбранные шаблоны для генерации пакета операционной документации
    /// </summary>
    IEnumerable<ITechReportTemplateLink> Templates { get; }

    /// <summary>
    /// [Не используется] Включать в сборки переходов содержимое базовых операций.
    /// </summary>
    bool IncludeBaseOperationsContent { get; }

    /// <summary>
    /// Децимальные записи для комплекта
    /// </summary>
    IEnumerable<ITechDocumentDesignation> Designations { get; }

    /// <summary>
    /// Получить DTO параметров создания пакета документов.
    /// </summary>
    /// <returns>DTO параметров создания пакета документов.</returns>
    TechDocumentsPackageParametersDto ToDto();
}
