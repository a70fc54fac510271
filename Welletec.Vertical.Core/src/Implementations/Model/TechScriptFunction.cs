namespace Welletec.Vertical.Core.Implementations.Model
{
    using System.Linq;
    using Welletec.Vertical.Core.DataModels;

    /// <summary>
    /// Представляет скриптовую функцию технологической модели.
    /// </summary>
    internal class TechScriptFunction : ITechScriptFunction
    {
        /// <summary>
        /// The owner decides which generated script class runs the function: the model for global
        /// functions, an object type or a numerator.
        /// </summary>
        public TechScriptFunction(TechScriptFunctionDto data, object owner)
        {
            Owner = owner;
            Id = data.Id;
            Name = data.Name;
            DisplayName = data.DisplayName;
            Description = data.Description;
            ReturnType = data.ReturnType;
            Body = data.Body;
            Arguments = new TechEnumeration<ITechScriptFunctionArgument>(data.Arguments.Select(item => new TechScriptFunctionArgument(item, this)));
        }

        #region Implementations

        /// <summary>
        /// Объект владелец скрипта.
        /// </summary>
        public object Owner { get; }

        /// <summary>
        /// Идентификатор скрипта.
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// Имя скрипта.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Отображаемое имя скрипта.
        /// </summary>
        public string DisplayName { get; }

        /// <summary>
        /// Описание скрипта.
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// Тип возвращаемого значения.
        /// </summary>
        public string ReturnType { get; }

        /// <summary>
        /// Аргументы функции.
        /// </summary>
        public ITechEnumeration<ITechScriptFunctionArgument> Arguments { get; }

        /// <summary>
        /// Тело скрипта.
        /// </summary>
        public string Body { get; }

        /// <summary>
        /// Built on each read as "Owner.Name(Type arg, ...)": the owner part is the name of the
        /// object type or numerator and is left out for global functions.
        /// </summary>
        public string Signature
        {
            get
            {
                var ownerPath = Owner switch
                {
                    ITechObjectType type => type.Name,
                    ITechNumerator numerator => numerator.Name,
                    _ => null
                };
                var arguments = string.Join(", ", Arguments.Select(item => $"{item.TypeName} {item.Name}"));
                return string.IsNullOrEmpty(ownerPath) ? $"{Name}({arguments})" : $"{ownerPath}.{Name}({arguments})";
            }
        }

        /// <summary>
        /// Возвращает DTO-объект.
        /// </summary>
        /// <returns>DTO-объект.</returns>
        public TechScriptFunctionDto ToDto() =>
            new TechScriptFunctionDto
            {
                Id = Id,
                Name = Name,
                DisplayName = DisplayName,
                Description = Description,
                ReturnType = ReturnType,
                Arguments = Arguments.Select(item => item.ToDto()).ToList(),
                Body = Body
            };

        #endregion
    }
}
