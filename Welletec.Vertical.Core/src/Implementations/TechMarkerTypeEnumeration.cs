using System.Collections.Generic;
using System.Linq;

namespace Welletec.Vertical.Core.Implementations
{
    /// <summary>
    /// Представляет перечисление типов маркеров технологической модели.
    /// </summary>
    internal class TechMarkerTypeEnumeration : TechEnumeration<ITechMarkerType>, ITechMarkerTypeEnumeration
    {
        /// <summary>
        /// Lookups scan the items in order, and the first match wins.
        /// </summary>
        public TechMarkerTypeEnumeration(IEnumerable<ITechMarkerType> items) : base(items) { }

        /// <summary>
        /// Возвращает тип маркера из перечисления по его уникальному идентификатору.
        /// </summary>
        /// <param name="id">Уникальныйт идентификатор типа маркера.</param>
        /// <returns>Тип маркера или <see langword="null"/>, если он не был найден.</returns>
        public ITechMarkerType GetById(int id) => Items.FirstOrDefault(item => item.Id == id);

        /// <summary>
        /// Возвращает тип маркера из перечисления по его имени.
        /// </summary>
        /// <param name="name">Имя типа маркера.</param>
        /// <returns>Тип маркера или <see langword="null"/>, если он не был найден.</returns>
        public ITechMarkerType GetByName(string name) => Items.FirstOrDefault(item => item.Name == name);

        /// <summary>
        /// Проверяет наличие типа маркера в перечислении.
        /// </summary>
        /// <param name="name">Имя типа маркера.</param>
        /// <returns><see langword="true"/>, если тип маркера найден; иначе — <see langword="false"/>.</returns>
        public bool Contains(string name) => GetByName(name) != null;
    }
}
