using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using WelmeLio.Core.Common;
using WelmeLio.Core.MVVM.Interface;

namespace WelmeLio.Core.MVVM.ViewModel
{
  /// <summary>
  /// Base of every view model: property change notification and a dispose hook.
  /// </summary>
  public abstract class BaseViewModel : NotificationObject, IViewModel
  {
    #region Data Members
    private bool _bDisposed = false;
    #endregion

    #region Constructors
    protected BaseViewModel()
    {
    }
    #endregion

    #region Protected Functions
    /// <summary>
    /// Assigns a changed value, disposes the value it replaces (when disposable) and raises
    /// PropertyChanged; false when the value is unchanged.
    /// </summary>
    protected bool SetAndNotifyDispose<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
      if (EqualityComparer<T>.Default.Equals(field, value))
        return false;

      T valueOld = field;
      field = value;
      (valueOld as IDisposable)?.Dispose();
      RaisePropertyChanged(propertyName);
      return true;
    }

    /// <summary>
    /// Releases what the view model holds; called once, by Dispose.
    /// </summary>
    protected virtual void DisposeObject()
    {
    }
    #endregion

    #region IDisposable
    /// <summary>
    /// Disposes the view model once.
    /// </summary>
    public void Dispose()
    {
      if (_bDisposed)
        return;

      _bDisposed = true;
      DisposeObject();
      GC.SuppressFinalize(this);
    }
    #endregion
  }
}
