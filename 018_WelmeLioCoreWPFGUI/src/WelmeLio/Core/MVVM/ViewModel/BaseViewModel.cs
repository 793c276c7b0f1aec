using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace WelmeLio.Core.MVVM.ViewModel
{
  /// <summary>
  /// Base of every view model: property change notification and a dispose hook.
  /// </summary>
  public abstract class BaseViewModel : INotifyPropertyChanged, IDisposable
  {
    #region Data Members
    private bool _bDisposed = false;
    #endregion

    #region Events
    /// <summary>
    /// Raised when a bound property changes.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;
    #endregion

    #region Constructors
    protected BaseViewModel()
    {
    }
    #endregion

    #region Properties
    /// <summary>
    /// True once the view model has been disposed.
    /// </summary>
    public bool IsDisposed => _bDisposed;
    #endregion

    #region Protected Functions
    /// <summary>
    /// Raises PropertyChanged for the named property (the caller's name when omitted).
    /// </summary>
    protected void RaisePropertyChanged([CallerMemberName] string strPropertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(strPropertyName));
    }

    /// <summary>
    /// Raises PropertyChanged for the property named by the expression.
    /// </summary>
    protected void RaisePropertyChanged<T>(Expression<Func<T>> expProperty)
    {
      MemberExpression expMember = expProperty.Body as MemberExpression;
      if (expMember == null && expProperty.Body is UnaryExpression expUnary)
        expMember = expUnary.Operand as MemberExpression;

      if (expMember == null)
        throw new ArgumentException("The expression does not name a property.", nameof(expProperty));

      RaisePropertyChanged(expMember.Member.Name);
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
