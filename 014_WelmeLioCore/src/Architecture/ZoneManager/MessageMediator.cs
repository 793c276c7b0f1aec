using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Architecture.ZoneManager
{
    /// <summary>
    /// Passes messages between the parts of a zone: each owner registers handlers by message type;
    /// a handler answers true when it has dealt with the message
    /// </summary>
    public class MessageMediator
    {
        #region Fields

        private readonly object _objLock = new object();
        private readonly List<Tuple<object, Type, Func<object, object, bool>>> _lstHandlers = new List<Tuple<object, Type, Func<object, object, bool>>>();

        #endregion

        #region Public Methods

        /// <summary>
        /// Registers the owner's handler for messages of type T
        /// </summary>
        public void Register<T>(object owner, Func<object, T, bool> handler)
        {
            lock (_objLock)
                _lstHandlers.Add(Tuple.Create<object, Type, Func<object, object, bool>>(owner, typeof(T), (sender, message) => handler(sender, (T)message)));
        }

        /// <summary>
        /// Drops every handler of the owner
        /// </summary>
        public void Unregister(object owner)
        {
            lock (_objLock)
                _lstHandlers.RemoveAll(entry => ReferenceEquals(entry.Item1, owner));
        }

        /// <summary>
        /// Hands the message to the handlers in their order until one deals with it; true when one did
        /// </summary>
        public bool SendOne<T>(object sender, T message)
        {
            foreach (Func<object, object, bool> handler in HandlersFor(message))
            {
                if (handler(sender, message))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Hands the message to every handler; true when any dealt with it
        /// </summary>
        public bool SendAll<T>(object sender, T message)
        {
            bool bHandled = false;
            foreach (Func<object, object, bool> handler in HandlersFor(message))
                bHandled |= handler(sender, message);
            return bHandled;
        }

        #endregion

        #region Private Methods

        private List<Func<object, object, bool>> HandlersFor(object message)
        {
            List<Func<object, object, bool>> lstFound = new List<Func<object, object, bool>>();
            if (message == null)
                return lstFound;
            lock (_objLock)
            {
                foreach (Tuple<object, Type, Func<object, object, bool>> entry in _lstHandlers)
                {
                    if (entry.Item2.IsInstanceOfType(message))
                        lstFound.Add(entry.Item3);
                }
            }
            return lstFound;
        }

        #endregion
    }
}
