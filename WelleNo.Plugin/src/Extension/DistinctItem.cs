/*
 * Compares V values by a key taken through func, for example to remove duplicates by key, with
 * hashing on that same key.
 */
using System;
using System.Collections.Generic;

namespace WelleNo.Plugin.Extension
{
    internal class DistinctItem<V, K> : IEqualityComparer<V>
    {
        private readonly Func<V, K> func;
        public DistinctItem(Func<V, K> func)
        {
            this.func= func;
        }

        public bool Equals(V x, V y)
        {
            return func(x).Equals(func(y));
        }

        public int GetHashCode(V obj)
        {
            return func(obj).GetHashCode();
        }

    }
}
