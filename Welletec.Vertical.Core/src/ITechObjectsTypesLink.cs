using System;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Направление связи
    /// </summary>
    public enum TechObjectsTypesLinkDirection
    {
        /// <summary>
        /// В обе стороны
        /// </summary>
        Both = 0,
        /// <summary>
        /// Прямое направление
        /// </summary>
        Direct = 1,
        /// <summary>
        /// Обратное направление
        /// </summary>
        Reverse = -1,
        /// <summary>
        /// Не определено.
        /// </summary>
        Unknown = Both,
        /// <summary>
        /// Все.
        /// </summary>
        All = Both,
        /// <summary>
        /// Любое.
        /// </summary>
        Any = Both,
        /// <summary>
        /// Вперёд.
        /// </summary>
        Forward = Direct,
        /// <summary>
        /// Назад.
        /// </summary>
        Backward = Reverse,
        /// <summary>
        /// Исходящее.
        /// </summary>
        Outgoing = Direct,
        /// <summary>
        /// Вверх.
        /// </summary>
        Up = Reverse,
        /// <summary>
        /// Вниз.
        /// </summary>
        Down = Direct,
        /// <summary>
        /// Снизу вверх.
        /// </summary>
        BottomToTop = Reverse,
        /// <summary>
        /// От себя к дочернему.
        /// </summary>
        SelfToChild = Direct,
        /// <summary>
        /// Вправо.
        /// </summary>
        Right = Direct,
        /// <summary>
        /// Этот объект.
        /// </summary>
        This = 13,
        /// <summary>
        /// Иерархическое.
        /// </summary>
        Hierarchical = Direct,
        /// <summary>
        /// Один ко многим.
        /// </summary>
        OneToMany = Reverse,
        /// <summary>
        /// Многие к одному.
        /// </summary>
        ManyToOne = Direct
    }

    /// <summary>
    /// Перечисление ссылок на объекты
    /// </summary>
    public interface ITechObjectsTypesLinkEnumeration : ITechEnumeration<ITechObjectsTypesLink>
    {
        /// <summary>
        /// Возвращает техсвязь типа объекта по идентификатору.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        ITechObjectsTypesLink GetById(int id);

        /// <summary>
        /// Содержит ли перечисление техсвязь с заданными первым и вторым техобъектами и направлением связи
        /// </summary>
        /// <param name="objectTypeId1">Идентификатор первого типа объекта</param>
        /// <param name="objectTypeId2">Идентификатор второго типа объекта</param>
        /// <param name="linkTypeId">Идентификатор типа связи</param>
        /// <param name="direction">Направление связи</param>
        /// <returns></returns>
        bool Contains(int objectTypeId1, int objectTypeId2, int linkTypeId, TechObjectsTypesLinkDirection direction);

        /// <summary>
        /// Содержит ли перечисление техсвязь с заданными первым и вторым техобъектами и направлением связи
        /// </summary>
        /// <param name="objectType1">Первый объект</param>
        /// <param name="objectType2">Второй объект</param>
        /// <param name="linkType"></param>
        /// <param name="direction">Направление связи</param>
        /// <returns></returns>
        bool Contains(ITechObjectType objectType1, ITechObjectType objectType2, ITechLinkType linkType, TechObjectsTypesLinkDirection direction);

        /// <summary>
        /// Возвращает перечисление техсвязей с заданными первым и вторым техобъектами и направлением связи
        /// </summary>
        /// <param name="objectTypeId1">Идентификатор первого типа объекта</param>
        /// <param name="objectTypeId2">Идентификатор второго типа объекта</param>
        /// <param name="linkTypeId">Идентификатор типа связи</param>
        /// <param name="direction">Направление связи</param>
        /// <returns></returns>
        ITechObjectsTypesLinkEnumeration Find(int objectTypeId1, int objectTypeId2, int? linkTypeId = null, TechObjectsTypesLinkDirection? direction = null);

        /// <summary>
        /// Возвращает перечисление техсвязей с заданными первым и вторым техобъектами и направлением связи
        /// </summary>
        /// <param name="objectType1">Первый объект</param>
        /// <param name="objectType2">Второй объект</param>
        /// <param name="linkType"></param>
        /// <param name="direction">Направление связи</param>
        /// <returns></returns>
        ITechObjectsTypesLinkEnumeration Find(ITechObjectType objectType1, ITechObjectType objectType2, ITechLinkType linkType = null, TechObjectsTypesLinkDirection? direction = null);
    }

    /// <summary>
    /// Техсвязь типа объекта
    /// </summary>
    public interface ITechObjectsTypesLink : ITechModelElement, ITechMarkerOwner
    {
        /// <summary>
        /// Идентификатор связи
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Первый сторона связи
        /// </summary>
        ITechObjectType ObjectType1 { get; }

        /// <summary>
        /// Вторая сторона связи
        /// </summary>
        ITechObjectType ObjectType2 { get; }

        /// <summary>
        /// Тип связи
        /// </summary>
        ITechLinkType LinkType { get; }

        /// <summary>
        /// Направление связи
        /// </summary>
        TechObjectsTypesLinkDirection Direction { get; }


        /// <summary>
        /// Количественная
        /// </summary>
        bool IsQuantity { get; }

        /// <summary>
        /// Состав
        /// </summary>
        bool IsStructural { get; }

        /// <summary>
        /// Порядок
        /// </summary>
        bool IsOrdered { get; }

        /// <summary>
        /// Атрибуты связи
        /// </summary>
        ITechObjectsTypesLinkAttributeEnumeration Attributes { get; }

        /// <summary>
        /// Способ отображения на схеме
        /// </summary>
        ITechModelElementDecoration Decoration { get; }

        /// <summary>
        /// Маркеры
        /// </summary>
        ITechMarkerEnumeration Markers { get; }

        /// <inheritdoc />
        DataModels.TechObjectsTypesLinkDto ToDto();
    }

    /// <summary>
    /// Перечисление атрибутов связей
    /// </summary>
    public interface ITechObjectsTypesLinkAttributeEnumeration : ITechEnumeration<ITechObjectsTypesLinkAttribute>
    {
        /// <summary>
        /// Возвращает атрибут с заданным именем
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        ITechObjectsTypesLinkAttribute GetByName(string name);

        /// <summary>
        /// Возвращает атрибут с заданным типом атрибута
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        ITechObjectsTypesLinkAttribute GetByType(ITechAttributeType type);

        /// <summary>
        /// Содержит ли перечисление атрибут с заданным именем
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        bool Contains(string name);

        /// <summary>
        /// Содержит ли перечисление атрибут с заданным типом атрибута
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        bool Contains(ITechAttributeType type);
    }

    /// <summary>
    /// Атрибут в связи типов объектов
    /// </summary>
    public interface ITechObjectsTypesLinkAttribute : ITechMarkerOwner
    {
        /// <summary>
        /// Тип связи, которой принадлежит атрибут
        /// </summary>
        ITechObjectsTypesLink ObjectsTypesLink { get; }

        /// <summary>
        /// Тип атрибута
        /// </summary>
        ITechAttributeType AttributeType { get; }

        /// <summary>
        /// Требуется значение
        /// </summary>
        bool IsValueRequired { get; }

        /// <summary>
        /// Системный
        /// </summary>
        bool IsSystem { get; }

        /// <summary>
        /// Привязка
        /// </summary>
        ITechObjectsTypesLinkAttributeBinding Binding { get; }


        /// <summary>
        /// Ограничения
        /// </summary>
        ITechAttributeRestrictions Restrictions { get; }

        /// <summary>
        /// Маркеры
        /// </summary>
        ITechMarkerEnumeration Markers { get; }


        /// <summary>
        /// Вариативные технологические опции
        /// </summary>
        ITechObjectTypeAttributeVariativeTechnologyOptions VariativeTechnologyOptions { get; }

        /// <summary>
        /// Права доступа
        /// </summary>
        ITechPermissionsSet Permissions { get; }

        /// <inheritdoc />
        DataModels.TechObjectsTypesLinkAttributeDto ToDto();
    }

    /// <summary>
    /// Типы привязки атрибута к атрибуту того же или одного из порожденных типов для связей связей.
    /// Применяется для связей представляющих собой вариативный цепочки
    /// </summary>
    public enum TechAttributeTypeBindingType
    {
        /// <summary>
        /// Запрещена
        /// </summary>
        Forbidden = 0,
        /// <summary>
        /// Обязательная
        /// </summary>
        Strong = 1,
        /// <summary>
        /// Возможная
        /// </summary>
        Weak = 2,
        /// <summary>
        /// Не привязан.
        /// </summary>
        NotBound = 3,
        /// <summary>
        /// Простая.
        /// </summary>
        Simple = 4,
        /// <summary>
        /// К объекту.
        /// </summary>
        Object = 5,
        /// <summary>
        /// Виртуальная.
        /// </summary>
        Virtual = 6,
    }
    
    /// <summary>
    /// Описывает привязку объекта к другому объекту вариативной цепочки.
    /// </summary>
    public interface ITechObjectsTypesLinkAttributeBinding
    {
        /// <summary>
        /// Привязка
        /// </summary>
        TechAttributeTypeBindingType Type { get; set; }

        /// <inheritdoc />
        TechObjectsTypesLinkAttributeBindingDto ToDto();
    }
}
