/*
 * Gathers the script functions available to a tech object by walking its type and then each base
 * type, wrapping each one in a TechObjectFunction bound to that owner. GetByName rebuilds this
 * whole list on every call and returns the first match, or null.
 */
namespace Welletec.Vertical.Core.Loodsman
{
    /// <summary>
    /// Источник функций тех. объекта.
    /// </summary>
    internal class TechObjectFunctionSource : ITechObjectFunctionSource
    {
        private readonly TechObject _Owner;

        public TechObjectFunctionSource(TechObject owner)
        {
            _Owner = owner;
        }

        /// <summary>
        /// Возвращает список функций.
        /// </summary>
        /// <returns>Список функций.</returns>
        public IReadOnlyList<ITechObjectFunction> GetAll()
        {
            var items = new List<TechObjectFunction>();
            var nameCheckSet = new HashSet<string>();

            // The next type is looked up by BaseId in the model; the loop ends once that yields
            // null, which also happens when ObjectsTypes is null.
            for (var type = _Owner.Type; type != null; type = _Owner.Repository.Model.ObjectsTypes?.GetById(type.BaseId))
            {
                foreach (var function in type.Functions)
                {
                    // Derived types are visited first, so if a type and its base both define
                    // "Calc", only the type's own "Calc" is kept.
                    if (nameCheckSet.Contains(function.Name))
                        continue;

                    items.Add(new TechObjectFunction(function, _Owner));
                    nameCheckSet.Add(function.Name);
                }
            }

            return items;
        }

        /// <summary>
        /// Возвращает функцию по имени.
        /// </summary>
        /// <param name="name">Имя.</param>
        /// <returns>Функция.</returns>
        public ITechObjectFunction GetByName(string name)
        {
            return GetAll().FirstOrDefault(item => item.Function.Name == name);
        }

        #region ITechObjectFunctionSource

        IReadOnlyList<ITechObjectFunction> ITechObjectFunctionSource.GetAll() => GetAll();

        ITechObjectFunction ITechObjectFunctionSource.GetByName(string name) => GetByName(name);

        #endregion
    }
}
