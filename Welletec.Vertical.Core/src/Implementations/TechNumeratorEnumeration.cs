namespace Welletec.Vertical.Core.Implementations
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Представляет перечисление нумераторов технологической модели.
    /// </summary>
    internal class TechNumeratorEnumeration : TechEnumeration<ITechNumerator>, ITechNumeratorEnumeration
    {
        /// <summary>
        /// Names are compared without regard to case; the first match wins.
        /// </summary>
        public TechNumeratorEnumeration(IEnumerable<ITechNumerator> items) : base(items) { }

        /// <summary>
        /// Возвращает список всех нумераторов.
        /// </summary>
        public IReadOnlyList<ITechNumerator> GetAll() => Items;

        /// <summary>
        /// Возвращает нумератор по идентификатору.
        /// </summary>
        /// <param name="id">Идентификатор нумератора.</param>
        /// <returns>Нумератор или <see langword="null"/>, если он не был найден.</returns>
        public ITechNumerator GetById(int id) => Items.FirstOrDefault(item => item.Id == id);

        /// <summary>
        /// Возвращает нумератор по системному имени без учета регистра.
        /// </summary>
        /// <param name="name">Системное имя нумератора.</param>
        /// <returns>Нумератор или <see langword="null"/>, если он не был найден.</returns>
        public ITechNumerator GetByName(string name) => Items.FirstOrDefault(item => string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// A numerator suits a type when its parent is that type or one of the type's base types.
        /// </summary>
        public IReadOnlyList<ITechNumerator> GetSuitableNumerators(ITechObjectType parent) =>
            Items.Where(item => IsOfType(parent, item.Parent)).ToList();

        /// <summary>
        /// Also requires a parameters set whose children include the child type or one of its base
        /// types.
        /// </summary>
        public IReadOnlyList<ITechNumerator> GetSuitableNumerators(ITechObjectType parent, ITechObjectType child) =>
            Items.Where(item => IsOfType(parent, item.Parent) &&
                                item.Parameters.Any(parameters => parameters.Children.Any(type => IsOfType(child, type)))).ToList();

        /// <summary>
        /// Also requires that the same parameters set names the link type.
        /// </summary>
        public IReadOnlyList<ITechNumerator> GetSuitableNumerators(ITechObjectType parent, ITechObjectType child, ITechLinkType linkType) =>
            Items.Where(item => IsOfType(parent, item.Parent) &&
                                item.Parameters.Any(parameters => parameters.Children.Any(type => IsOfType(child, type)) &&
                                                                  parameters.LinkTypes.Any(type => type.Id == linkType.Id))).ToList();

        /// <summary>
        /// Проверяет наличие нумератора с указанным именем без учета регистра.
        /// </summary>
        /// <param name="name">Системное имя нумератора.</param>
        /// <returns><see langword="true"/>, если нумератор был найден; иначе — <see langword="false"/>.</returns>
        public bool Contains(string name) => GetByName(name) != null;

        private static bool IsOfType(ITechObjectType type, ITechObjectType expected) =>
            expected != null && (type.Id == expected.Id || type.IsDerivedFrom(expected));
    }
}
