using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace WelleNo.Plugin.Extension
{
    public static class EnumerableExtension
    {
        /// <summary>
        /// Runs the action on each item in order; a null source does nothing.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            if (source == null)
                return;
            foreach (var item in source)
                action(item);
        }

        /// <summary>
        /// Runs the action on each item with its zero-based position.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T, int> action)
        {
            if (source == null)
                return;
            int index = 0;
            foreach (var item in source)
                action(item, index++);
        }

        /// <summary>
        /// Adds every item of items to the collection.
        /// </summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            if (items == null)
                return;
            foreach (var item in items)
                collection.Add(item);
        }

        /// <summary>
        /// Aggregate without a seed that gives default(T) for an empty source instead of throwing.
        /// </summary>
        public static T AggregateOrDefault<T>(this IEnumerable<T> source, Func<T, T, T> func)
        {
            if (source == null)
                return default;
            using (var e = source.GetEnumerator())
            {
                if (!e.MoveNext())
                    return default;
                T result = e.Current;
                while (e.MoveNext())
                    result = func(result, e.Current);
                return result;
            }
        }

        /// <summary>
        /// Union where either side may be null (a null side counts as empty).
        /// </summary>
        public static IEnumerable<T> SafeUnion<T>(this IEnumerable<T> first, IEnumerable<T> second)
        {
            return (first ?? Enumerable.Empty<T>()).Union(second ?? Enumerable.Empty<T>());
        }

        /// <summary>
        /// Distinct by a key selected from each item; the first item of each key is kept.
        /// </summary>
        public static IEnumerable<T> Distinct<T, K>(this IEnumerable<T> source, Func<T, K> keySelector)
        {
            return source.Distinct(new DistinctItem<T, K>(keySelector));
        }

        /// <summary>
        /// Position of the first item that matches, or -1.
        /// </summary>
        public static int IndexOf<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            int index = 0;
            foreach (var item in source)
            {
                if (predicate(item))
                    return index;
                index++;
            }
            return -1;
        }

        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            return new ObservableCollection<T>(source);
        }

        public static LinkedList<T> ToLinkedList<T>(this IEnumerable<T> source)
        {
            return new LinkedList<T>(source);
        }
    }
}
