namespace Welletec.Vertical.Core.Implementations.Model
{
    using System.Linq;
    using Welletec.Vertical.Core.DataModels;

    /// <summary>
    /// Представляет тип объекта в технологической модели.
    /// </summary>
    internal class TechObjectType : ITechObjectType
    {
        /// <summary>
        /// Needs model.AttributesTypes and model.MarkersTypes to be filled before this runs. The base
        /// type is looked up through model.ObjectsTypes only when it is asked for, because the types
        /// are built before that enumeration is set.
        /// </summary>
        public TechObjectType(TechObjectTypeDto data, ITechModel model)
        {
            this.Model = model;
            this.Id = data.Id;
            this.ExternalId = data.ExternalId;
            this.Name = data.Name;
            this.DisplayName = data.DisplayName;
            this.Alias = data.Alias;
            this.Description = data.Description;
            this.IsSystem = data.IsSystem;
            this.IsAbstract = data.IsAbstract;
            this.IsVersioned = data.IsVersioned;
            this.BaseId = data.BaseId;
            this.KeyAttributeName = data.KeyAttributeName;
            this.IsDocument = data.IsDocument;
            this.Binding = new TechObjectTypeBinding(data.Binding, this);
            this.Attributes = new TechObjectTypeAttributeEnumeration(data.Attributes.Select(item => new TechObjectTypeAttribute(item, this, model)));
            this.Markers = new TechMarkerEnumeration(data.Markers.Select(item => new TechMarker(item, this, model.MarkersTypes.GetById(item.MarkerTypeId))));
            this.Decoration = new TechObjectTypeDecoration(data.Decoration, this);
            // The type's scripts are owned by the type, so they run in its script class.
            this.ToStringFunction = new TechScriptFunction(data.ToStringFunction, this);
            this.VerifyFunction = new TechScriptFunction(data.VerifyFunction, this);
            this.Functions = new TechScriptFunctionEnumeration(data.Functions.Select(item => new TechScriptFunction(item, this)));
            this.VariativeTechnologyOptions = new TechObjectTypeVariativeTechnologyOptions(data.VariativeTechnologyOptions);
        }

        #region Implementations

        /// <summary>
        /// Технологическая модель, к которой относится объект.
        /// </summary>
        public ITechModel Model { get; }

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
        /// Признак системного типа.
        /// </summary>
        public bool IsSystem { get; }

        /// <summary>
        /// Признак абстрактного типа.
        /// </summary>
        public bool IsAbstract { get; }

        /// <summary>
        /// Признак версионности объектов типа.
        /// </summary>
        public bool IsVersioned { get; }

        /// <summary>
        /// Идентификатор родительского типа.
        /// </summary>
        public int BaseId { get; }

        /// <summary>
        /// Имя ключевого атрибута.
        /// </summary>
        public string KeyAttributeName { get; }

        /// <summary>
        /// Характеристики привязки.
        /// </summary>
        public ITechObjectTypeBinding Binding { get; }

        /// <summary>
        /// Признак документа.
        /// </summary>
        public bool IsDocument { get; }

        /// <summary>
        /// Атрибуты, определенные в типе.
        /// </summary>
        public ITechObjectTypeAttributeEnumeration Attributes { get; }

        /// <summary>
        /// Маркеры типа объекта.
        /// </summary>
        public ITechMarkerEnumeration Markers { get; }

        /// <summary>
        /// Оформление типа объекта.
        /// </summary>
        public ITechObjectTypeDecoration Decoration { get; }

        /// <summary>
        /// Функция строкового представления объектов типа.
        /// </summary>
        public ITechScriptFunction ToStringFunction { get; }

        /// <summary>
        /// Функция проверки объектов типа.
        /// </summary>
        public ITechScriptFunction VerifyFunction { get; }

        /// <summary>
        /// Функции объектов типа.
        /// </summary>
        public ITechScriptFunctionEnumeration Functions { get; }

        /// <summary>
        /// Настройки вариативных технологий.
        /// </summary>
        public ITechObjectTypeVariativeTechnologyOptions VariativeTechnologyOptions { get; }

        /// <summary>
        /// Возвращает DTO-объект.
        /// </summary>
        /// <returns>DTO-объект.</returns>
        public TechObjectTypeDto ToDto() =>
            new TechObjectTypeDto
            {
                Id = Id,
                ExternalId = ExternalId,
                Name = Name,
                DisplayName = DisplayName,
                Alias = Alias,
                Description = Description,
                BaseId = BaseId,
                IsDocument = IsDocument,
                IsAbstract = IsAbstract,
                IsVersioned = IsVersioned,
                IsSystem = IsSystem,
                KeyAttributeName = KeyAttributeName,
                Binding = Binding.ToDto(),
                Attributes = Attributes.Select(item => item.ToDto()).ToList(),
                Markers = Markers.Select(item => item.ToDto()).ToList(),
                Decoration = Decoration.ToDto(),
                ToStringFunction = ToStringFunction.ToDto(),
                VerifyFunction = VerifyFunction.ToDto(),
                Functions = Functions.Select(item => item.ToDto()).ToList(),
                VariativeTechnologyOptions = VariativeTechnologyOptions.ToDto()
            };

        /// <summary>
        /// Walks the chain of base types by BaseId, starting with the type itself, which counts as derived from
        /// itself. The walk stops at a base id with no type in the model.
        /// </summary>
        public bool IsDerivedFrom(ITechObjectType type)
        {
            // The type itself counts: callers ask "is this a technology" with the base type of technologies.
            ITechObjectType current = this;
            while (current != null)
            {
                if (current.Id == type.Id)
                {
                    return true;
                }

                current = Model.ObjectsTypes.GetById(current.BaseId);
            }

            return false;
        }

        /// <summary>
        /// Является ли тип базовым для указанного типа.
        /// </summary>
        public bool IsBaseFor(ITechObjectType type) => type.IsDerivedFrom(this);

        #endregion
    }
}
