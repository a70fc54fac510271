namespace Welletec.Vertical.Core.Implementations
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Представляет перечисление типов состояний технологической модели.
    /// </summary>
    internal class TechStateTypeEnumeration : TechEnumeration<ITechStateType>, ITechStateTypeEnumeration
    {
        /// <summary>
        /// Lookups scan the items in order, and the first match wins.
        /// </summary>
        public TechStateTypeEnumeration(IEnumerable<ITechStateType> items) : base(items) { }

        /// <summary>
        /// Возвращает тип состояния из перечисления по его идентификатору.
        /// </summary>
        /// <param name="id">Идентификатор типа состояния.</param>
        /// <returns>Тип состояния или <see langword="null"/>, если он не был найден.</returns>
        public ITechStateType GetById(int id) => Items.FirstOrDefault(item => item.Id == id);

        /// <summary>
        /// Возвращает тип состояния из перечисления по его внешнему идентификатору.
        /// </summary>
        /// <param name="externalId">Внешний идентификатор типа состояния.</param>
        /// <returns>Тип состояния или <see langword="null"/>, если он не был найден.</returns>
        public ITechStateType GetByExternalId(int externalId) => Items.FirstOrDefault(item => item.ExternalId == externalId);

        /// <summary>
        /// Возвращает тип состояния из перечисления по его имени.
        /// </summary>
        /// <param name="name">Имя типа состояния.</param>
        /// <returns>Тип состояния или <see langword="null"/>, если он не был найден.</returns>
        public ITechStateType GetByName(string name) => Items.FirstOrDefault(item => item.Name == name);

        /// <summary>
        /// Проверяет наличие типа состояния в перечислении.
        /// </summary>
        /// <param name="name">Имя типа состояния.</param>
        /// <returns><see langword="true"/>, если тип состояния был найден; иначе — <see langword="false"/>.</returns>
        public bool Contains(string name) => GetByName(name) != null;
    }
}
