namespace Welletec.Vertical.Core.Implementations.Model
{
    using Welletec.Vertical.Core.DataModels;

    /// <summary>
    /// Представляет аргумент скриптовой функции.
    /// </summary>
    internal class TechScriptFunctionArgument : ITechScriptFunctionArgument
    {
        /// <summary>
        /// Copies the stored name and type name.
        /// </summary>
        public TechScriptFunctionArgument(TechScriptFunctionArgumentDto data, ITechScriptFunction function)
        {
            Function = function;
            Name = data.Name;
            TypeName = data.TypeName;
        }

        #region Implementations

        /// <summary>
        /// Функция скрипта, владеющая аргументом.
        /// </summary>
        public ITechScriptFunction Function { get; }

        /// <summary>
        /// Имя типа.
        /// </summary>
        public string TypeName { get; }

        /// <summary>
        /// Имя аргумента.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Taken from the type name: a nullable type is written with a trailing "?".
        /// </summary>
        public bool IsNullable => TypeName?.TrimEnd().EndsWith('?') == true;

        /// <summary>
        /// Возвращает DTO-объект.
        /// </summary>
        /// <returns>DTO-объект.</returns>
        public TechScriptFunctionArgumentDto ToDto() =>
            new TechScriptFunctionArgumentDto
            {
                Name = Name,
                TypeName = TypeName
            };

        #endregion
    }
}
