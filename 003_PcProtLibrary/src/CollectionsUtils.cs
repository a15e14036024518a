/*
 * Emptiness checks treat null as empty and use Count when one exists; IsGenericList tests for
 * ICollection<T>.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PcProtLibrary
{
    public static class CollectionsUtils
    {
        public static bool IsEmpty(this IEnumerable list)
        {
            if (list == null) return true;
            if (list is ICollection) return ((ICollection)list).Count == 0;
            // This can consume one item from a sequence that is evaluated lazily; the enumerator
            // is disposed, so the sequence's cleanup runs.
            IEnumerator e = list.GetEnumerator();
            using (e as IDisposable)
                return !e.MoveNext();
        }

        /// <summary>
        /// Without a Count, Any() stops at the first item.
        /// </summary>
        public static bool IsEmpty<T>(this IEnumerable<T> list)
        {
            if (list == null) return true;
            if (list is ICollection<T>) return ((ICollection<T>)list).Count == 0;
            return !list.Any();
        }

        /// <summary>
        /// Arrays, lists and dictionaries match. The interface ICollection&lt;int&gt; itself gives
        /// false, since GetInterfaces lists only what it inherits.
        /// </summary>
        public static bool IsGenericList(Type type)
        {
            if (type == null) return false;

            foreach (var t in type.GetInterfaces())
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(ICollection<>))
                    return true;
            }
            return false;
        }
    }
}
