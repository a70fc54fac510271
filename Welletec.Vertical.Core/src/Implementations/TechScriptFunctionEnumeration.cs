namespace Welletec.Vertical.Core.Implementations
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Представляет перечисление скриптовых функций.
    /// </summary>
    internal class TechScriptFunctionEnumeration : TechEnumeration<ITechScriptFunction>, ITechScriptFunctionEnumeration
    {
        /// <summary>
        /// Lookups scan the items in order, and the first match wins.
        /// </summary>
        public TechScriptFunctionEnumeration(IEnumerable<ITechScriptFunction> items) : base(items) { }

        /// <summary>
        /// Возвращает функцию по идентификатору.
        /// </summary>
        /// <param name="id">Идентификатор функции.</param>
        /// <returns>Функция или <see langword="null"/>, если она не была найдена.</returns>
        public ITechScriptFunction GetById(int id) => Items.FirstOrDefault(item => item.Id == id);

        /// <summary>
        /// Возвращает функцию по имени.
        /// </summary>
        /// <param name="name">Имя функции.</param>
        /// <returns>Функция или <see langword="null"/>, если она не была найдена.</returns>
        public ITechScriptFunction GetByName(string name) => Items.FirstOrDefault(item => item.Name == name);

        /// <summary>
        /// Accepts the plain name or the owner path and name, joined by "." or "/", with or
        /// without the argument list in parentheses; the argument list itself is not compared.
        /// </summary>
        public bool Contains(string name)
        {
            var callName = name.Replace('/', '.').Split('(')[0].Trim();
            return Items.Any(item => item.Name == callName || item.Signature.Split('(')[0] == callName);
        }
    }
}
