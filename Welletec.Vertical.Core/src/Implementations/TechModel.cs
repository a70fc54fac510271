namespace Welletec.Vertical.Core.Implementations
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Welletec.Vertical.Core.DataModels;
    using Welletec.Vertical.Core.Implementations.Model;
    using Welletec.Vertical.Core.Scripting;

    /// <summary>
    /// Класс, представляющий технологическую модель.
    /// </summary>
    internal class TechModel : ITechModel
    {
        /// <summary>
        /// The assembly is checked first, so missing script code fails before any element is built.
        /// </summary>
        public TechModel(TechModelDto data)
        {
            if (data.Assembly == null)
            {
                throw new ArgumentException(Resources.NotFoundAssembly);
            }

            this.Version = new TechVersionInfo(data.Version);
            // The Select calls are deferred. Each element is built when its enumeration reads the
            // items, and this may happen again on every later pass.
            this.AttributesTypes = new TechAttributeTypeEnumeration(data.Attributes.Select(item => new TechAttributeType(item, this)));
            this.MarkersTypes = new TechMarkerTypeEnumeration(data.Markers.Select(item => new TechMarkerType(item, this)));
            this.LinksTypes = new TechLinkTypeEnumeration(data.Links.Select(item => new TechLinkType(item, this)));
            // Object types are set before filters, because a filter constructor reads
            // model.ObjectsTypes. If this order is swapped, filters see no types.
            this.ObjectsTypes = new TechObjectTypeEnumeration(data.Types.Select(item => new TechObjectType(item, this)));
            this.ObjectsTypesLinks = new TechObjectsTypesLinkEnumeration(data.TypesLinks.Select(item => new TechObjectsTypesLink(item, this)));
            this.StatesTypes = new TechStateTypeEnumeration(data.States.Select(item => new TechStateType(item, this)));
            this.ObjectsTypesStates = new TechObjectTypeStateEnumeration(data.TypesStates.Select(item => new TechObjectTypeState(item, this)));
            // Filters resolve their type ids against ObjectsTypes, which was assigned above.
            this.Filters = new TechFilterEnumeration(data.Filters.Select(item => new TechFilter(item, this)));
            this.Constants = new Core.Model.TechConstantEnumeration(data.Constants.Select(item => new Core.Model.TechConstant(item, this)));
            this.Numerators = new TechNumeratorEnumeration(data.Numerators.Select(item => new TechNumerator(item, this)));
            // Each stored function is wrapped twice: a script function bound to this model, then a
            // global function that runs it through ScriptEngine.
            this.Functions = new TechGlobalFunctionEnumeration(data.Functions.Select(item => new TechGlobalFunction(new TechScriptFunction(item, this), this)));
            // Copies CustomData into a new dictionary, so later changes to the data's dictionary
            // do not reach the model. The byte arrays themselves are shared.
            this.CustomData = new Dictionary<Guid, byte[]>(data.CustomData);
            // The engine is created last. Functions use it only when they run, and that happens
            // after construction ends.
            this.ScriptEngine = new CsScriptEngine(data.Assembly);
        }

        #region Implementations

        /// <summary>
        /// Версия технологической модели.
        /// </summary>
        public TechVersionInfo Version { get; }

        /// <summary>
        /// Типы атрибутов, определенные в технологической модели.
        /// </summary>
        public ITechAttributeTypeEnumeration AttributesTypes { get; }

        /// <summary>
        /// Типы объектов, определенные в технологической модели.
        /// </summary>
        public ITechObjectTypeEnumeration ObjectsTypes { get; }

        /// <summary>
        /// Типы связей, определенные в технологической модели.
        /// </summary>
        public ITechLinkTypeEnumeration LinksTypes { get; }

        /// <summary>
        /// Связи между типами объектов, определенные в технологической модели.
        /// </summary>
        public ITechObjectsTypesLinkEnumeration ObjectsTypesLinks { get; }

        /// <summary>
        /// Состояния, определенные в технологической модели.
        /// </summary>
        public ITechStateTypeEnumeration StatesTypes { get; }

        /// <summary>
        /// Возможные состояния для типов объектов.
        /// </summary>
        public ITechObjectTypeStateEnumeration ObjectsTypesStates { get; }

        /// <summary>
        /// Типы маркеров, определенные в технологической модели.
        /// </summary>
        public ITechMarkerTypeEnumeration MarkersTypes { get; }

        /// <summary>
        /// Нумераторы, определенные в технологической модели.
        /// </summary>
        public ITechNumeratorEnumeration Numerators { get; }

        /// <summary>
        /// Фильтры, определенные в технологической модели.
        /// </summary>
        public ITechFilterEnumeration Filters { get; }

        /// <summary>
        /// Константы, определенные в технологической модели
        /// </summary>
        public ITechConstantEnumeration Constants { get; }

        /// <summary>
        /// Глобальные скрипты, определенные в технологической модели.
        /// </summary>
        public ITechGlobaltFunctionEnumeration Functions { get; }

        /// <summary>
        /// Кастомные данные
        /// </summary>
        public IReadOnlyDictionary<Guid, byte[]> CustomData { get; }

        /// <summary>
        /// Интерпретатор скриптов.
        /// </summary>
        public ITechScriptEngine ScriptEngine { get; }

        /// <summary>
        /// Возвращает DTO-объект.
        /// </summary>
        /// <returns>DTO-объект.</returns>
        public TechModelDto ToDto()
        {
            // Every collection becomes a new list. Functions are saved through their inner script
            // function, and CustomData is copied again so the returned data does not share the
            // model's dictionary.
            return new()
            {
                Version = Version.ToDto(),
                Attributes = AttributesTypes.Select(item => item.ToDto()).ToList(),
                Types = ObjectsTypes.Select(item => item.ToDto()).ToList(),
                Links = LinksTypes.Select(item => item.ToDto()).ToList(),
                TypesLinks = ObjectsTypesLinks.Select(item => item.ToDto()).ToList(),
                States = StatesTypes.Select(item => item.ToDto()).ToList(),
                TypesStates = ObjectsTypesStates.Select(item => item.ToDto()).ToList(),
                Filters = Filters.Select(item => item.ToDto()).ToList(),
                Constants = Constants.Select(item => item.ToDto()).ToList(),
                Numerators = Numerators.Select(item => item.ToDto()).ToList(),
                Markers = MarkersTypes.Select(item => item.ToDto()).ToList(),
                Functions = Functions.Select(item => item.Function.ToDto()).ToList(),
                CustomData = new Dictionary<Guid, byte[]>(CustomData.ToList())
            };
        }

        #endregion
    }
}
