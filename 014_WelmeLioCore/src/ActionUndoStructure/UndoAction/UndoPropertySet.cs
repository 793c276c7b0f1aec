using System;
using System.Reflection;
using WelmeLio.Core.ActionUndoStructure.Interfaces;

namespace WelmeLio.Core.ActionUndoStructure.UndoAction
{
    /// <summary>
    /// A property change, recorded with the value the property had before; undo and redo swap
    /// that value with the current one through the property's setter.
    /// </summary>
    public class UndoPropertySet : IActionUndo
    {
        private readonly object _objTarget;
        private readonly PropertyInfo _propertyInfo;
        private object _objValue;

        /// <summary>
        /// Records that the named property of the target had oldValue before the change.
        /// </summary>
        public UndoPropertySet(object objTarget, string strPropertyName, object objOldValue)
        {
            _objTarget = objTarget;
            _propertyInfo = _FindProperty(objTarget.GetType(), strPropertyName);
            _objValue = objOldValue;
        }

        /// <summary>
        /// Puts the recorded value back, keeping the current one for Redo.
        /// </summary>
        public void Undo()
        {
            _Swap();
        }

        /// <summary>
        /// Puts the value from before the Undo back, keeping the current one for Undo.
        /// </summary>
        public void Redo()
        {
            _Swap();
        }

        private void _Swap()
        {
            object objCurrent = _propertyInfo.GetValue(_objTarget);
            _propertyInfo.SetValue(_objTarget, _objValue);
            _objValue = objCurrent;
        }

        /// <summary>
        /// The most derived writable property of that name, public or not.
        /// </summary>
        private static PropertyInfo _FindProperty(Type type, string strPropertyName)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type typeSearch = type; typeSearch != null; typeSearch = typeSearch.BaseType)
            {
                PropertyInfo propertyInfo = typeSearch.GetProperty(strPropertyName, flags);
                if (propertyInfo != null && propertyInfo.CanWrite)
                    return propertyInfo;
            }
            throw new MissingMemberException(type.FullName, strPropertyName);
        }
    }
}
