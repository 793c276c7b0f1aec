using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Architecture.ZoneManager
{
    /// <summary>
    /// The objects (view models, documents) the parts of a zone find each other by
    /// </summary>
    public class ModelRegistery
    {
        #region Fields

        private readonly object _objLock = new object();
        private readonly List<object> _lstModels = new List<object>();
        private readonly Dictionary<Type, object> _dictSet = new Dictionary<Type, object>();

        #endregion

        #region Events

        /// <summary>
        /// An object joined the registry
        /// </summary>
        public event Action<object> ModelAdded;

        /// <summary>
        /// An object left the registry
        /// </summary>
        public event Action<object> ModelRemoved;

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds the object and hands it back
        /// </summary>
        public T Add<T>(T model) where T : class
        {
            if (model == null)
                return null;
            lock (_objLock)
                _lstModels.Add(model);
            ModelAdded?.Invoke(model);
            return model;
        }

        /// <summary>
        /// Makes the object the one held for type T, dropping the one held before; null only drops
        /// </summary>
        public T Set<T>(T model) where T : class
        {
            object objOld;
            lock (_objLock)
            {
                if (_dictSet.TryGetValue(typeof(T), out objOld))
                {
                    _dictSet.Remove(typeof(T));
                    _lstModels.Remove(objOld);
                }
                if (model != null)
                {
                    _dictSet[typeof(T)] = model;
                    _lstModels.Add(model);
                }
            }
            if (objOld != null && !ReferenceEquals(objOld, model))
                ModelRemoved?.Invoke(objOld);
            if (model != null && !ReferenceEquals(objOld, model))
                ModelAdded?.Invoke(model);
            return model;
        }

        /// <summary>
        /// The object held for type T, else the latest one that is a T, else null
        /// </summary>
        public T Locate<T>() where T : class
        {
            lock (_objLock)
            {
                object objModel;
                if (_dictSet.TryGetValue(typeof(T), out objModel))
                    return (T)objModel;
                for (int intIndex = _lstModels.Count - 1; intIndex >= 0; intIndex--)
                {
                    T model = _lstModels[intIndex] as T;
                    if (model != null)
                        return model;
                }
            }
            return null;
        }

        #endregion
    }
}
