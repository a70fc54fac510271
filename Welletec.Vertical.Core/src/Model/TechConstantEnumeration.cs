namespace Welletec.Vertical.Core.Model
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Представляет перечисление констант в технологической модели.
    /// </summary>
    internal class TechConstantEnumeration : TechEnumeration<ITechConstant>, ITechConstantEnumeration
    {
        /// <summary>
        /// The sequence is kept as passed. Lookups below run over it with a linear scan.
        /// </summary>
        public TechConstantEnumeration(IEnumerable<ITechConstant> items) : base(items) { }

        /// <summary>
        /// Возвращает константу из перечисления по наименованию.
        /// </summary>
        /// <param name="name">Наименование константы.</param>
        /// <returns>Константа или <see langword="null"/>, если она не найдена.</returns>
        public ITechConstant GetByName(string name) => Items.FirstOrDefault(item => item.Name == name);

        /// <summary>
        /// Возвращает константы из перечисления по имени группы.
        /// </summary>
        /// <param name="groupName">Имя группы.</param>
        /// <returns>Перечисление.</returns>
        public ITechConstantEnumeration GetByGroupName(string groupName) => new TechConstantEnumeration(Items.Where(item => item.GroupName == groupName));

        /// <summary>
        /// Проверяет наличие константы в перечислении.
        /// </summary>
        /// <param name="name">Имя константы.</param>
        /// <returns><see langword="true"/>, если константа была найдена; иначе — <see langword="false"/>.</returns>
        public bool Contains(string name) => GetByName(name) != null;
    }
}
