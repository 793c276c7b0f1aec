using System;
using System.Windows.Input;

namespace WelmeLio.Core.MVVM.Helper
{
  /// <summary>
  /// Command that relays Execute and CanExecute to delegates.
  /// </summary>
  public class RelayCommand : ICommand
  {
    #region Data Members
    private readonly Action<object> _actExecute;
    private readonly Predicate<object> _preCanExecute;
    #endregion

    #region Constructors
    /// <summary>
    /// Command running actExecute, enabled when preCanExecute (if any) answers true.
    /// </summary>
    public RelayCommand(Action<object> actExecute, Predicate<object> preCanExecute = null)
    {
      _actExecute = actExecute ?? throw new ArgumentNullException(nameof(actExecute));
      _preCanExecute = preCanExecute;
    }
    #endregion

    #region ICommand
    /// <summary>
    /// Raised when WPF re-queries commands.
    /// </summary>
    public event EventHandler CanExecuteChanged
    {
      add { CommandManager.RequerySuggested += value; }
      remove { CommandManager.RequerySuggested -= value; }
    }

    /// <summary>
    /// Whether the command may run with the parameter.
    /// </summary>
    public bool CanExecute(object objParameter)
    {
      return _preCanExecute == null || _preCanExecute(objParameter);
    }

    /// <summary>
    /// Runs the command with the parameter.
    /// </summary>
    public void Execute(object objParameter)
    {
      _actExecute(objParameter);
    }
    #endregion
  }
}
