using System.ComponentModel;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.MVVM.Interface.DragDrop;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;

namespace WelmeLio.Core.MVVM.ViewModel.BoundTypesSync
{
  /// <summary>
  /// A keyed model bound into a synchronised list (a drop target); follows the model's own
  /// changes.
  /// </summary>
  public class ItemSelectSync<TKey, T> : ItemSelect<T>, IDropableElement where T : IIdenifiable<TKey>
  {
    #region Constructors
    public ItemSelectSync(T tModel) : base(tModel)
    {
      if (tModel is INotifyPropertyChanged notifyModel)
        notifyModel.PropertyChanged += Model_PropertyChanged;
    }
    #endregion

    #region Properties
    /// <summary>
    /// Key of the model.
    /// </summary>
    public TKey ID => Model.ID;
    #endregion

    #region Protected Functions
    /// <summary>
    /// A property of the model changed; by default the change is raised on the item too.
    /// </summary>
    protected virtual void OnModelPropertyChanged(string strPropertyName)
    {
      RaisePropertyChanged(strPropertyName);
    }
    #endregion

    #region Internal Functions
    /// <summary>
    /// Stops following the model, once the item leaves its list.
    /// </summary>
    internal void Release()
    {
      if (Model is INotifyPropertyChanged notifyModel)
        notifyModel.PropertyChanged -= Model_PropertyChanged;
    }
    #endregion

    #region Event Handlers
    private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      OnModelPropertyChanged(e.PropertyName);
    }
    #endregion
  }
}
