/*
 * A mutable list of middleware factories, each taking a RequestHandler and returning a new one,
 * kept in registration order. Every member forwards to the private List, which MiddlewareEngine
 * walks in reverse to build the chain. The collection itself accepts nulls and duplicates; only
 * the engine's Add filters out null.
 */
#nullable disable
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;

namespace WelleNo.Plugin.Middleware
{
    public sealed class MiddlewareCollection : IList<Func<RequestHandler,RequestHandler>>
    {
        private readonly List<Func<RequestHandler, RequestHandler>> middlewares = new();

        public Func<RequestHandler, RequestHandler> this[int index] { get => middlewares[index]; set => middlewares[index] = value; }

        public int Count => middlewares.Count;

        public bool IsReadOnly => false;

        public void Add(Func<RequestHandler, RequestHandler> item)
        {
            middlewares.Add(item);
        }

        public void Clear()
        {
            middlewares.Clear();
        }

        public bool Contains(Func<RequestHandler, RequestHandler> item)
        {
            return middlewares.Contains(item);
        }

        public void CopyTo(Func<RequestHandler, RequestHandler>[] array, int arrayIndex)
        {
            middlewares.CopyTo(array, arrayIndex);
        }

        public IEnumerator<Func<RequestHandler, RequestHandler>> GetEnumerator()
        {
            // The boxed List enumerator already implements the generic interface, so the as cast
            // yields it.
            return middlewares.GetEnumerator() as IEnumerator<Func<RequestHandler, RequestHandler>>;
        }

        public int IndexOf(Func<RequestHandler, RequestHandler> item)
        {
            return middlewares.IndexOf(item);
        }

        public void Insert(int index, Func<RequestHandler, RequestHandler> item)
        {
            middlewares.Insert(index, item);
        }

        public bool Remove(Func<RequestHandler, RequestHandler> item)
        {
            return middlewares.Remove(item);
        }

        public void RemoveAt(int index)
        {
            middlewares.RemoveAt(index);
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return middlewares.GetEnumerator();
        }
    }
}
