using System.Collections.Generic;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Содержит все совместимые функции для данного объекта.
    /// </summary>
    public interface ITechObjectFunctionSource
    {
        /// <summary>
        /// Список совместимых функций.
        /// </summary>
        public IReadOnlyList<ITechObjectFunction> GetAll();
        /// <summary>
        /// Поиск функции по имени.
        /// </summary>
        /// <param name="name">Имя функции.</param>
        public ITechObjectFunction GetByName(string name);
    }
}
