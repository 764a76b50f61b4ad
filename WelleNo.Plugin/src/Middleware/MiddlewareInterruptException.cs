/*
 * An exception type for interrupting middleware; the parameterless form uses an empty message.
 */
using System;


namespace WelleNo.Plugin.Middleware
{
 public sealed class MiddlewareInterruptException : Exception
    {
        public MiddlewareInterruptException():this("")
        {
        }

        public MiddlewareInterruptException(string message):base(message)
        {
        }
    }
}
