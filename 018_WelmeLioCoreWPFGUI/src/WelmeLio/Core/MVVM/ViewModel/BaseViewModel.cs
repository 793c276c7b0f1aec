using System;
using WelmeLio.Core.Common;

namespace WelmeLio.Core.MVVM.ViewModel
{
  /// <summary>
  /// Base of every view model: property change notification and a dispose hook.
  /// </summary>
  public abstract class BaseViewModel : NotificationObject, IDisposable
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
