using System;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Common.EventArgs;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.MVVM.ViewModelList;

namespace WelmeLio.Core.MVVM.ListSync
{
  /// <summary>
  /// Keeps a bound list in step with an observable collection of models until disposed.
  /// </summary>
  public class ObservableToBoundAdaptor<T, TItem> : IDisposable
  {
    #region Data Members
    private IObservableCollectionIndexed<T> _colSource;
    private readonly IBoundItemCollection<T> _colTarget;
    #endregion

    #region Constructors
    /// <summary>
    /// Follows the source into the target; bLoad first copies the source's models.
    /// </summary>
    public ObservableToBoundAdaptor(IObservableCollectionIndexed<T> colSource, IBoundItemCollection<T> colTarget, bool bLoad)
    {
      _colSource = colSource ?? throw new ArgumentNullException(nameof(colSource));
      _colTarget = colTarget ?? throw new ArgumentNullException(nameof(colTarget));

      if (bLoad)
        _colTarget.Load(_colSource);
      _colSource.CollectionChanged += Source_CollectionChanged;
    }
    #endregion

    #region Public Functions
    /// <summary>
    /// Copies the source's models into the target again.
    /// </summary>
    public void Refresh()
    {
      if (_colSource != null)
        _colTarget.Load(_colSource);
    }
    #endregion

    #region IDisposable
    /// <summary>
    /// Stops following the source.
    /// </summary>
    public void Dispose()
    {
      if (_colSource == null)
        return;
      _colSource.CollectionChanged -= Source_CollectionChanged;
      _colSource = null;
    }
    #endregion

    #region Event Handlers
    private void Source_CollectionChanged(IObservableCollectionIndexed<T> sender, CollectionChangeEventIndexedEventArgs<T> args)
    {
      // An add is reported with the model in place, a removal while it still is, a move after it.
      if (args.ChangeAction.HasFlag(CollectionChangeAction.Clear))
        _colTarget.Clear();
      else if (args.ChangeAction.HasFlag(CollectionChangeAction.Add))
        _colTarget.InsertModel(args.Index, args.Item);
      else if (args.ChangeAction.HasFlag(CollectionChangeAction.Remove))
        _colTarget.Remove(args.Item);
      else if (args.ChangeAction.HasFlag(CollectionChangeAction.MoveTo) || args.ChangeAction.HasFlag(CollectionChangeAction.Move))
        _colTarget.MoveModel(args.Index, args.OtherIndex);
      else if (args.ChangeAction.HasFlag(CollectionChangeAction.Update))
      {
        _colTarget.Remove(args.Item);
        _colTarget.InsertModel(args.Index, args.Item);
      }
    }
    #endregion
  }
}
