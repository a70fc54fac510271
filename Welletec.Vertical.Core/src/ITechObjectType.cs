using Welletec.Vertical.Core.DataModels;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// интерфейс для представления типа объекта техдокументов.
    /// </summary>
    public interface ITechObjectType : ITechModelElement, ITechMarkerOwner
    {
        /// <summary>
        /// Идентификатор типа объекта.
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// Внешний идентификатор типа объекта.
        /// </summary>
        public int ExternalId { get; }

        /// <summary>
        /// Имя типа объекта.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Отображаемое имя типа объекта.
        /// </summary>
        public string DisplayName { get; }

        /// <summary>
        /// Псевдоним типа объекта.
        /// </summary>
        public string Alias { get; }

        /// <summary>
        /// Описание типа объекта.
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// Информация системного типа объекта или нет.
        /// </summary>
        public bool IsSystem { get; }

        /// <summary>
        /// Информация типа объекта абстрактного типа или нет.
        /// </summary>
        public bool IsAbstract { get; }

        /// <summary>
        /// Информация хранит ли объекты данного типа версию или нет.
        /// </summary>
        public bool IsVersioned { get; }

        /// <summary>
        /// Идентификатор типа объекта, от которого унаследован этот тип объекта (родительский тип).
        /// </summary>
        public int BaseId { get; }

        /// <summary>
        /// Имя атрибута, который является ключом. 
        /// </summary>
        public string KeyAttributeName { get; }

        /// <summary>
        /// Характеристика отображения технологий и конфигураций в сборке вариантов.
        /// </summary>
        public ITechObjectTypeBinding Binding { get; }

        /// <summary>
        /// Документ или нет.
        /// </summary>
        public bool IsDocument { get; }

        /// <summary>
        /// Атрибуты объекта.
        /// </summary>
        public ITechObjectTypeAttributeEnumeration Attributes { get; }

        /// <summary>
        /// Маркеры типа объекта.
        /// </summary>
        public ITechMarkerEnumeration Markers { get; }

        /// <summary>
        /// Настройки отображения элементов модели типа объекта.
        /// </summary>
        public ITechObjectTypeDecoration Decoration { get; }
        
        /// <summary>
        /// Скриптовая функция - деривация ToString для объектов данного типа.
        /// </summary>
        public ITechScriptFunction ToStringFunction { get; }
                
        /// <summary>
        /// Скриптовая функция - деривация Verify для объектов данного типа.
        /// </summary>
        public ITechScriptFunction VerifyFunction { get; }
        
        /// <summary>
        /// Скриптовые функции, определенные для объекта данного типа.
        /// </summary>
        public ITechScriptFunctionEnumeration Functions { get; }

        /// <summary>
        /// Настройки возможностей вариативных технологий для типа объекта.
        /// </summary>
        public ITechObjectTypeVariativeTechnologyOptions VariativeTechnologyOptions { get; }

        /// <summary>
        /// Возвращает <paramref name="this"/> в виде DTO-модели.
        /// </summary>
        /// <returns>DTO-модель.</returns>
        public TechObjectTypeDto ToDto();

        /// <summary>
        /// Является ли объект производным от указанного типа объекта техдокумента.
        /// </summary>
        /// <param name="type">Тип объекта техдокумента.</param>
        public bool IsDerivedFrom(ITechObjectType type);

        /// <summary>
        /// Является ли объект базовым для указанного типа объекта техдокумента.
        /// </summary>
        /// <param name="type">Тип объекта техдокумента.</param>
        public bool IsBaseFor(ITechObjectType type);
    }
}
