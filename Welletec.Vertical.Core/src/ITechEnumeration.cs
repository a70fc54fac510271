namespace Welletec.Vertical.Core;

using System.Collections.Generic;

/// <summary>
/// Перечисление типов объектов.
/// </summary>
public interface ITechEnumeration<T> : IEnumerable<T>
{
    /// <summary>
    /// Gets the number of elements contained in the collection.
    /// </summary>
    int Count { get; }

    /// <summary>
    /// Returns a typed enumerator object by index.
    /// </summary>
    /// <param name="index">The element's index.</param>
    /// <returns>Enumerator.</returns>
    T this[int index] { get; }

    /// <summary>
    /// Определяет, содержит ли коллекция типов элементов библиотеки указанное значение.
    /// </summary>
    /// <param name="item">Экземпляр типа элемента.</param>
    /// <returns>Возвращает <c>true</c>, если коллекция содержит указанное значение.</returns>
    bool Contains(T item);
}
