/*
 * Collects middleware factories and composes them around a final RequestHandler.
 */
#nullable disable
using System;
using System.Linq;
using System.Net.Http;

namespace WelleNo.Plugin.Middleware
{
    public sealed class MiddlewareEngine
    {
        internal readonly MiddlewareCollection Middlewares = new();

        public void Add(Func<RequestHandler, RequestHandler> handler)
        {
            if(handler is not null)
            {
                Middlewares.Add(handler);
            }
        }

        public RequestHandler Build(RequestHandler request)
        {
            // Applying in reverse makes the first-added outermost: with A then B added, Build(h)
            // returns A(B(h)); an empty engine returns h unchanged.
            foreach (Func<RequestHandler, RequestHandler> middleware in Middlewares.Reverse())
            {
                request=middleware(request);
            }
            return request;
        }
    }
}
