/*
 * Equality comparer whose equality test is a delegate given at construction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Welletec.Vertical.Web.Server
{
    internal class GenericComparer<T>(Func<T, T, bool> compareFunc) : IEqualityComparer<T>
    {
        private readonly Func<T, T, bool> _CompareFunc = compareFunc ?? throw new ArgumentNullException(nameof(compareFunc));

        public bool Equals(T? x, T? y)
        {
            return _CompareFunc.Invoke(x!, y!);
        }

        public int GetHashCode([DisallowNull] T obj)
        {
            // Hash sets and dictionaries compare these hashes before calling Equals, so values the
            // delegate deems equal match only if their own hash codes also agree.
            return obj.GetHashCode();
        }
    }
}
