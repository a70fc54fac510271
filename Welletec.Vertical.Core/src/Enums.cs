using Welletec.ComplexValues;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Тип владельца прав доступа
    /// </summary>
    public enum PermissionOwnerType
    {
        /// <summary>
        /// Не определен
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Подразделение
        /// </summary>
        Unit = 1,
        /// <summary>
        /// Должность
        /// </summary>
        Post = 2,
        /// <summary>
        /// Роль
        /// </summary>
        Role = 4,
        /// <summary>
        /// Пользователь
        /// </summary>
        User = 8,
        /// <summary>
        /// Подразделение (то же, что <see cref="Unit"/>).
        /// </summary>
        Department = Unit,
        /// <summary>
        /// Группа – должность (то же, что <see cref="Post"/>).
        /// </summary>
        Group = Post,
    }

    /// <summary>
    /// Типы шаблонированных объектов.
    /// </summary>
    public enum TechTemplatedType
    {
        /// <summary>
        /// Авторский объект.
        /// </summary>
        Normal,
        /// <summary>
        /// Шаблон.
        /// </summary>
        Template,
        /// <summary>
        /// Единственный объект в технологии (не шаблон и не разветвляется в рамках технологии).
        /// </summary>
        Single,
        /// <summary>
        /// Не шаблонированный объект (нет технологии).
        /// </summary>
        None = Normal,
        /// <summary>
        /// Не шаблонированный.
        /// </summary>
        NotTemplated = Normal,
        /// <summary>
        /// Не шаблонированный (то же, что <see cref="NotTemplated"/>).
        /// </summary>
        Nontemplated = NotTemplated,
        /// <summary>
        /// Не определено.
        /// </summary>
        Undefined = 5,
        /// <summary>
        /// Прототип.
        /// </summary>
        Prototype = 6,
        /// <summary>
        /// Вариант.
        /// </summary>
        Variant = 7,
        /// <summary>
        /// Вариативная технология.
        /// </summary>
        Variative = Prototype,
        /// <summary>
        /// Простая технология.
        /// </summary>
        Simple = Variant,
        /// <summary>
        /// Производная технология.
        /// </summary>
        Derived = 10,
        /// <summary>
        /// Версия.
        /// </summary>
        Version = 11,
        /// <summary>
        /// Единственная версия.
        /// </summary>
        SingleVersion = 12,
        /// <summary>
        /// Базовая технология.
        /// </summary>
        BaseTechnology = Variant,
        /// <summary>
        /// По шаблону.
        /// </summary>
        ByTemplate = 14,
        /// <summary>
        /// Данные в базе.
        /// </summary>
        Database = 15,
        /// <summary>
        /// Удалён.
        /// </summary>
        Del = 16,
        /// <summary>
        /// Единичный технологический процесс.
        /// </summary>
        Etp = 17,
        /// <summary>
        /// Типовой технологический процесс.
        /// </summary>
        Ttp = 18,
        /// <summary>
        /// Операционный шаблон технологии.
        /// </summary>
        OperationalTechTemplate = 19,
        /// <summary>
        /// Параметрический шаблон технологии.
        /// </summary>
        ParametricTechTemplate = 20,
    }

    /// <summary>
    /// Статусы объекта в вариативной вариации.
    /// </summary>
    public enum TechObjectTemplatedStates
    {
        /// <summary>
        /// Не определено.
        /// </summary>
        Undefined = -1,

        /// <summary>
        /// Оригинальный объект или объект необходим в оригинальной вариации технологии.
        /// </summary>
        Original = 0,

        /// <summary>
        /// Измененный объект – оригинальный объект, изменившийся в рамках вариации.
        /// </summary>
        Changed = 1,

        /// <summary>
        /// Новый объект – объект, добавленный в рамках вариации.
        /// </summary>
        New = 2,

        /// <summary>
        /// Объект для новой версии вариации, готовой нужен последующим вариациям.
        /// Объект вариативной вариации не относится к оригинальной вариации, но существует в вариативной вариации, так как такой объект создан при создании новой версии в рамках вариативной вариации.
        /// </summary>
        NoPrototype = 3,

        /// <summary>
        /// Связь, которая была удалена в данной вариации, и объект в вариативной вариации исключается.
        /// </summary>
        Excluded = 4,
        /// <summary>
        /// Не определено (то же, что <see cref="Undefined"/>).
        /// </summary>
        Unknown = Undefined,
        /// <summary>
        /// Изменённый объект (то же, что <see cref="Changed"/>).
        /// </summary>
        Modified = Changed,
        /// <summary>
        /// Исключённый объект (то же, что <see cref="Excluded"/>).
        /// </summary>
        Exclude = Excluded,
        /// <summary>
        /// Объект создан в типовом технологическом процессе.
        /// </summary>
        CreatedInTtp = 5,
        /// <summary>
        /// Объект создан в единичном технологическом процессе.
        /// </summary>
        CreatedInEtp = 6,
        /// <summary>
        /// Объект не существует.
        /// </summary>
        NotExist = 7,
        /// <summary>
        /// Объект в изменении.
        /// </summary>
        ObjectInChanged = Changed,
    }


    /// <summary>
    /// Уровень доступа к техническому объекту
    /// </summary>
    public enum TechObjectAccessLevel
    {
        /// <summary>
        /// Нет доступа
        /// </summary>
        None,
        /// <summary>
        /// Только чтение
        /// </summary>
        ReadOnly,
        /// <summary>
        /// Чтение и запись.
        /// </summary>
        ReadWrite,
        /// <summary>
        /// Полный доступ
        /// </summary>
        FullAccess,
        /// <summary>
        /// Чтение (то же, что <see cref="ReadOnly"/>).
        /// </summary>
        Read = ReadOnly,
    }

    /// <summary>
    /// Тип привязки типа объекта к типу другого объекта вариативной цепочки.
    /// </summary>
    public enum TechObjectTypeBindingType
    {
        /// <summary>
        /// Запрещена
        /// </summary>
        Forbidden = 0,
        /// <summary>
        /// Обязательная
        /// </summary>
        Required = 1,
        /// <summary>
        /// Возможная
        /// </summary>
        Possible = 2,
        /// <summary>
        /// Нет привязки.
        /// </summary>
        None = 3,
        /// <summary>
        /// Привязка к группе понятий.
        /// </summary>
        ConceptGroup = 4,
        /// <summary>
        /// Основная привязка.
        /// </summary>
        MainBinding = 5,
        /// <summary>
        /// Внешняя привязка.
        /// </summary>
        ExternalBinding = 6,
        /// <summary>
        /// Привязка к категории.
        /// </summary>
        Category = 7,
        /// <summary>
        /// Привязка к объекту.
        /// </summary>
        Object = 8,
        /// <summary>
        /// Привязка к модели.
        /// </summary>
        Model = 9,
    }

    /// <summary>
    /// Тип привязки объекта к другому объекту вариативной цепочки.
    /// </summary>
    public enum TechObjectTypeBindingAssociationType
    {
        /// <summary>
        /// Один к одному.
        /// </summary>
        OneToOne = TechObjectTypeBindingType.Required,

        /// <summary>
        /// Один ко многим.
        /// </summary>
        ManyToOne = TechObjectTypeBindingType.Possible,
        /// <summary>
        /// По типу.
        /// </summary>
        UseType = 3,
        /// <summary>
        /// С объектом.
        /// </summary>
        Object = 4,
        /// <summary>
        /// Никогда не внешний.
        /// </summary>
        NeverExternal = 5,
        /// <summary>
        /// Настраиваемая.
        /// </summary>
        Customizable = 6,
    }

    /// <summary>
    /// Доступные типы вариации.
    /// </summary>
    public enum RootVariativeVersionCreationType
    {
        /// <summary>
        /// Только версия оригинальной вариации.
        /// </summary>
        PrototypeVersion = 1,

        /// <summary>
        /// Только версии в рамках вариативных вариаций.
        /// </summary>
        VariantsVersions = 2,

        /// <summary>
        /// Версии в рамках оригинальный и вариативных вариаций.
        /// </summary>
        PrototypeAndVariantsVersions = RootVariativeVersionCreationType.PrototypeVersion | RootVariativeVersionCreationType.VariantsVersions,
    }

    /// <summary>
    /// Доступные типы создаваемых версий в рамках вариаций.
    /// </summary>
    public enum VariativeVersionCreationType
    {
        /// <summary>
        /// Только новые версии оригинальных объектов.
        /// </summary>
        OriginalVersions = 1,

        /// <summary>
        /// Только новые версии изменённых объектов.
        /// </summary>
        ChangedVersions = 2,

        /// <summary>
        /// Новые версии как оригинальных, так и изменившихся объектов.
        /// </summary>
        OriginalAndChangedVersions = VariativeVersionCreationType.OriginalVersions | VariativeVersionCreationType.ChangedVersions,
    }

    /// <summary>
    /// Параметры поиска техобъектов.
    /// </summary>
    public enum TechObjectsTreeModelItemFilterType
    {
        /// <summary>
        /// Фильтр - вложенный список анд/или фильтров.
        /// </summary>
        Filter,
        /// <summary>
        /// Идентификаторы типов техобъектов.
        /// </summary>
        TypesIds,
        /// <summary>
        /// Тип техобъектов на другом конце связи.
        /// </summary>
        LinkedTypes,
    }

    /// <summary>
    /// Тип параметра правила динамического режима данных.
    /// </summary>
    public enum TechDataDynamicModeRuleParameterType
    {
        /// <summary>
        /// Состояние версии.
        /// </summary>
        VersionState = 0,
        /// <summary>
        /// Атрибут.
        /// </summary>
        Attribute = 1,
        /// <summary>
        /// Тип атрибута.
        /// </summary>
        AttributeType = 2,
        /// <summary>
        /// Применяемость.
        /// </summary>
        Effectivity = 3,
    }

    /// <summary>
    /// Состояние элемента модели.
    /// </summary>
    public enum TechElementState
    {
        /// <summary>
        /// Без изменений.
        /// </summary>
        Normal = 0,
        /// <summary>
        /// Новый.
        /// </summary>
        New = 1,
        /// <summary>
        /// Изменён.
        /// </summary>
        Changed = 2,
        /// <summary>
        /// Уничтожен.
        /// </summary>
        Destroyed = 3,
    }

    /// <summary>
    /// Ориентация связи.
    /// </summary>
    public enum TechLinkOrientation
    {
        /// <summary>
        /// Вертикальная.
        /// </summary>
        Vertical = 0,
        /// <summary>
        /// Горизонтальная.
        /// </summary>
        Horizontal = 1,
    }

    /// <summary>
    /// Тип значения маркера.
    /// </summary>
    public enum TechMarkerValueType
    {
        /// <summary>
        /// Без значения.
        /// </summary>
        None = 0,
        /// <summary>
        /// Логическое.
        /// </summary>
        Boolean = 1,
        /// <summary>
        /// Целое.
        /// </summary>
        Integer = 2,
        /// <summary>
        /// Вещественное.
        /// </summary>
        Double = 3,
        /// <summary>
        /// Строковое.
        /// </summary>
        String = 4,
        /// <summary>
        /// Двоичное.
        /// </summary>
        Binary = 5,
    }

    /// <summary>
    /// Тип вхождения в связь объектов.
    /// </summary>
    public enum TechObjectsLinkEntryType
    {
        /// <summary>
        /// Служебное.
        /// </summary>
        Service = 0,
        /// <summary>
        /// Дискретное.
        /// </summary>
        Discrete = 1,
        /// <summary>
        /// По умолчанию.
        /// </summary>
        Default = 2,
        /// <summary>
        /// Вхождение.
        /// </summary>
        Entry = 3,
        /// <summary>
        /// Техсвязь.
        /// </summary>
        TechLink = 4,
        /// <summary>
        /// Значение атрибута.
        /// </summary>
        AttributeValue = 5,
    }
}
