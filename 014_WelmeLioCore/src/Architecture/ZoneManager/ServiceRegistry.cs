using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Architecture.ZoneManager
{
    /// <summary>
    /// Services registered by the interface they offer
    /// </summary>
    public class ServiceRegistry
    {
        #region Fields

        private readonly Dictionary<Type, Lazy<object>> _dicServices = new Dictionary<Type, Lazy<object>>();

        private readonly Dictionary<Type, Type> _dicImplementations = new Dictionary<Type, Type>();

        #endregion

        #region Methods

        /// <summary>
        /// Register the implementation of a service interface, replacing any earlier one; the
        /// service is created now, or on first use when bDelayCreate is set
        /// </summary>
        public void RegisterService<TInterface, TImplementation>(bool bDelayCreate)
            where TImplementation : TInterface, new()
        {
            Lazy<object> service = new Lazy<object>(() => new TImplementation());
            lock (_dicServices)
            {
                _dicServices[typeof(TInterface)] = service;
                _dicImplementations[typeof(TInterface)] = typeof(TImplementation);
            }

            if (!bDelayCreate)
            {
                _ = service.Value;
            }
        }

        /// <summary>
        /// The registered service, or null when there is none
        /// </summary>
        public T FindFirst<T>() where T : class
        {
            Lazy<object> service;
            lock (_dicServices)
            {
                if (!_dicServices.TryGetValue(typeof(T), out service))
                {
                    return null;
                }
            }
            return (T)service.Value;
        }

        /// <summary>
        /// Every registered service whose implementation is a T (each once, in registration
        /// order), e.g. the services that take part in the application's scope
        /// </summary>
        public List<T> FindAll<T>() where T : class
        {
            List<Lazy<object>> lstMatches = new List<Lazy<object>>();
            lock (_dicServices)
            {
                foreach (KeyValuePair<Type, Lazy<object>> entry in _dicServices)
                {
                    if (typeof(T).IsAssignableFrom(_dicImplementations[entry.Key]))
                    {
                        lstMatches.Add(entry.Value);
                    }
                }
            }

            List<T> lstServices = new List<T>();
            foreach (Lazy<object> service in lstMatches)
            {
                T item = (T)service.Value;
                if (!lstServices.Contains(item))
                {
                    lstServices.Add(item);
                }
            }
            return lstServices;
        }

        /// <summary>
        /// The registered service; throws when there is none
        /// </summary>
        public T Locate<T>() where T : class
        {
            return FindFirst<T>() ?? throw new InvalidOperationException($"No service registered for {typeof(T).FullName}.");
        }

        /// <summary>
        /// Remove the service registered for an interface, if any
        /// </summary>
        public void Remove<T>()
        {
            lock (_dicServices)
            {
                _dicServices.Remove(typeof(T));
                _dicImplementations.Remove(typeof(T));
            }
        }

        #endregion
    }
}
