// Stand-in for Microsoft.Practices.CompositeUI (CAB): WorkItem with its Items and Services, and [ServiceDependency].
// Items.AddNew builds the object and fills its [ServiceDependency] properties from the WorkItem's services,
// as CAB's ObjectBuilder does; a missing service is an error (CAB's ServiceMissingException).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Microsoft.Practices.CompositeUI
{
    /// <summary>Marks a property that the WorkItem fills with the service of the property's type.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public sealed class ServiceDependencyAttribute : Attribute
    {
    }

    public class WorkItem
    {
        public WorkItem()
        {
            Services = new ServiceCollection();
            Items = new ManagedObjectCollection(this);
        }

        public ManagedObjectCollection Items { get; private set; }

        public ServiceCollection Services { get; private set; }
    }

    public class ServiceCollection
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void Add(Type serviceType, object serviceInstance)
        {
            if (serviceType == null) throw new ArgumentNullException("serviceType");
            if (serviceInstance == null) throw new ArgumentNullException("serviceInstance");
            if (!serviceType.IsInstanceOfType(serviceInstance))
                throw new ArgumentException(string.Format("Object of type '{0}' is not a '{1}'.", serviceInstance.GetType(), serviceType));
            services.Add(serviceType, serviceInstance);
        }

        public void Add<TService>(TService serviceInstance)
        {
            Add(typeof(TService), serviceInstance);
        }

        public object Get(Type serviceType)
        {
            object service;
            return services.TryGetValue(serviceType, out service) ? service : null;
        }

        public TService Get<TService>()
        {
            return (TService)Get(typeof(TService));
        }
    }

    public class ManagedObjectCollection
    {
        private readonly WorkItem workItem;
        private readonly List<object> items = new List<object>();

        internal ManagedObjectCollection(WorkItem workItem)
        {
            this.workItem = workItem;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public TItem AddNew<TItem>()
        {
            return (TItem)AddNew(typeof(TItem));
        }

        public object AddNew(Type typeToBuild)
        {
            object item = Activator.CreateInstance(typeToBuild);
            foreach (PropertyInfo property in typeToBuild.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanWrite && property.IsDefined(typeof(ServiceDependencyAttribute), true))
                {
                    object service = workItem.Services.Get(property.PropertyType);
                    if (service == null)
                        throw new InvalidOperationException(string.Format("Service '{0}' is missing for property '{1}' of '{2}'.",
                            property.PropertyType, property.Name, typeToBuild));
                    property.SetValue(item, service, null);
                }
            }
            items.Add(item);
            return item;
        }
    }
}
