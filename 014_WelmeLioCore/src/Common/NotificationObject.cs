using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace WelmeLio.Core.Common
{
    /// <summary>
    /// Base for models that tell listeners when a property changes
    /// </summary>
    public abstract class NotificationObject : INotifyPropertyChanged
    {
        #region Events

        /// <summary>
        /// Raised after a property has changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Methods

        /// <summary>
        /// Sets the field and raises PropertyChanged when the value differs; returns whether it changed
        /// </summary>
        protected bool SetAndNotify<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Sets the field and raises PropertyChanged for the property the expression reads when the
        /// value differs; returns whether it changed
        /// </summary>
        protected bool SetAndNotify<T>(ref T field, T value, Expression<Func<T>> exprProperty)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            RaisePropertyChanged(exprProperty);
            return true;
        }

        /// <summary>
        /// As SetAndNotify, but first hands the property name and old value to fnChanging
        /// </summary>
        protected bool SetAndNotifyChanging<T>(ref T field, T value, string propertyName, Action<string, object> fnChanging)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            T oldValue = field;
            field = value;
            fnChanging?.Invoke(propertyName, oldValue);
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Raises PropertyChanged for the named property
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises PropertyChanged for the property the expression reads, e.g. () => Title
        /// </summary>
        protected void RaisePropertyChanged<T>(Expression<Func<T>> exprProperty)
        {
            MemberExpression exprMember = exprProperty.Body as MemberExpression;
            if (exprMember == null)
                throw new ArgumentException("The expression reads a property", nameof(exprProperty));
            RaisePropertyChanged(exprMember.Member.Name);
        }

        #endregion
    }
}
