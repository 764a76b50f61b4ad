// Stand-in for the DevExpress MVVM service container (DevExpress.Mvvm IServiceContainer, ServiceContainer,
// ISupportServices): services registered on a view model and looked up by type, the last registered first.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Mvvm
{
    public interface IServiceContainer
    {
        void RegisterService(object service);
        void UnregisterService(object service);
        object GetService(Type type);
        T GetService<T>() where T : class;
    }

    public interface ISupportServices
    {
        IServiceContainer ServiceContainer { get; }
    }

    public class ServiceContainer : IServiceContainer
    {
        private readonly List<object> services = new List<object>();

        public ServiceContainer(object owner)
        {
            Owner = owner;
        }

        public object Owner { get; }

        public void RegisterService(object service)
        {
            if (service == null) throw new ArgumentNullException(nameof(service));
            services.Remove(service);
            services.Add(service);
        }

        public void UnregisterService(object service) => services.Remove(service);

        public object GetService(Type type) => services.LastOrDefault(type.IsInstanceOfType);

        public T GetService<T>() where T : class => (T)GetService(typeof(T));
    }
}
