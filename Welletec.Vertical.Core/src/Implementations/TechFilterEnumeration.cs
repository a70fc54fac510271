namespace Welletec.Vertical.Core.Implementations
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Представляет перечисление фильтров технологической модели.
    /// </summary>
    internal class TechFilterEnumeration : TechEnumeration<ITechFilter>, ITechFilterEnumeration
    {
        /// <summary>
        /// Lookups scan the items in order, and the first match wins.
        /// </summary>
        public TechFilterEnumeration(IEnumerable<ITechFilter> items) : base(items) { }

        /// <summary>
        /// Возвращает фильтр из перечисления по его идентификатору.
        /// </summary>
        /// <param name="id">Идентификатор фильтра.</param>
        /// <returns>Фильтр или <see langword="null"/>, если он не был найден.</returns>
        public ITechFilter GetById(int id) => Items.FirstOrDefault(item => item.Id == id);

        /// <summary>
        /// Возвращает фильтр из перечисления по его имени.
        /// </summary>
        /// <param name="name">Имя фильтра.</param>
        /// <returns>Фильтр или <see langword="null"/>, если он не был найден.</returns>
        public ITechFilter GetByName(string name) => Items.FirstOrDefault(item => item.Name == name);

        /// <summary>
        /// Проверяет наличие фильтра в перечислении.
        /// </summary>
        /// <param name="name">Имя фильтра.</param>
        /// <returns><see langword="true"/>, если фильтр был найден; иначе — <see langword="false"/>.</returns>
        public bool Contains(string name) => GetByName(name) != null;
    }
}
