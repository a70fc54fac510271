/*
 * Exposes a fixed snapshot of a sequence as a read-only indexed collection. The constructor copies
 * the items once, and the count, indexer, membership test and enumeration all read that copy, so
 * later changes to the source sequence are not seen.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Реализация ITechEnumeration.
    /// </summary>
    public class TechEnumeration<T> : ITechEnumeration<T>
    {
        #region Константы, поля и конструкторы.

        /// <summary>
        /// Перечень объектов.
        /// </summary>
        protected readonly IReadOnlyList<T> Items;

        /// <summary>
        /// Конструктор ITechEnumeration.
        /// </summary>
        /// <param name="items">Перечень объектов.</param>
        public TechEnumeration(IEnumerable<T> items)
        {
            // Copying into a new list detaches the snapshot from the source. A null sequence makes
            // the List constructor throw ArgumentNullException.
            Items = new List<T>(items).AsReadOnly();
        }

        #endregion

        #region Реализация ITechEnumeration.

        public int Count => Items.Count;

        /// <summary>
        /// An index outside 0..Count-1 throws ArgumentOutOfRangeException.
        /// </summary>
        public T this[int index] => Items[index];

        public bool Contains(T item)
        {
            return Items.Contains(item);
        }

        #endregion

        #region Реализация IEnumerable.

        public IEnumerator<T> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion
    }
}
