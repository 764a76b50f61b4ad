/*
 * Creates a WebServiceIpcClient from Api, Namespace and Version, where Version is "1.2" unless it
 * is set.
 */
using System;

namespace WelleNo.Plugin.Ipc.WebService
{
    internal class WebServiceIpcClientBuilder<T> : IpcClientBuilder<T> where T : class
    {
        internal string Api { get; set; }
        internal string Namespace { get; set; }
        internal string Version { get; set; } = "1.2";
        public override IIpcClient<T> Build()
        {
            return new WebServiceIpcClient<T>(Api, Version, Namespace);
        }
    }
}
