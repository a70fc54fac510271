namespace Welletec.Vertical.Core.Implementations
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Представляет перечисление глобальных скриптов указанного уровня.
    /// </summary>
    internal class TechGlobalFunctionEnumeration : TechEnumeration<ITechGlobalFunction>, ITechGlobaltFunctionEnumeration
    {
        #region Constructors

        /// <summary>
        /// Lookups scan the items in order, and the first match wins.
        /// </summary>
        public TechGlobalFunctionEnumeration(IEnumerable<ITechGlobalFunction> items) : base(items) { }

        #endregion

        #region Implementations

        /// <summary>
        /// Возвращает глобальный скрипт из перечисления по его уникальному идентификатору.
        /// </summary>
        /// <param name="id">Уникальных идентификатор глобального скрипта.</param>
        /// <returns>Глобальный скрипт или <see langword="null"/>, если он не был найден.</returns>
        public ITechGlobalFunction GetById(int id) => Items.FirstOrDefault(item => item.Function.Id == id);

        /// <summary>
        /// Возвращает глобальный скрипт из перечисления по его имени.
        /// </summary>
        /// <param name="name">Имя глобального скрипта.</param>
        /// <returns>Глобальный скрипт или <see langword="null"/>, если он не был найден.</returns>
        public ITechGlobalFunction GetByName(string name) => Items.FirstOrDefault(item => item.Function.Name == name);

        /// <summary>
        /// Проверяет наличие глобального скрипта в перечислении.
        /// </summary>
        /// <param name="name">Имя глобального скрипта.</param>
        /// <returns><see langword="true"/>, если глобальный скрипт был найден; иначе — <see langword="false"/>.</returns>
        public bool Contains(string name) => GetByName(name) != null;

        #endregion
    }
}
