using System;
using System.Collections.Generic;
using System.Windows;
using WelmeLio.Core.MVVM.ViewModel;

namespace WelmeLio.Core.WPFGUI.Interfaces
{
  /// <summary>
  /// Pairs view models with their windows, and opens, finds and lists them.
  /// </summary>
  public interface IViewManagerService
  {
    /// <summary>
    /// Pairs a view model type with the window type that shows it.
    /// </summary>
    void Register<TModel, TView>() where TModel : BaseViewModel, new() where TView : Window, new();

    /// <summary>
    /// Creates a view model and its window, lets actInitialise set it up, and shows the window
    /// (owned by the owner model's window, if any). Returns the new view model.
    /// </summary>
    TModel ShowView<TModel>(BaseViewModel modelOwner, Action<TModel> actInitialise) where TModel : BaseViewModel;

    /// <summary>
    /// As ShowView, but shows the window as a dialog and returns its dialog result.
    /// </summary>
    bool? ShowViewInline<TModel>(BaseViewModel modelOwner, Action<TModel> actInitialise) where TModel : BaseViewModel;

    /// <summary>
    /// Brings the window of an open view model to the front.
    /// </summary>
    void ShowViewExisting(BaseViewModel model);

    /// <summary>
    /// The first open view model of the type that matches, or null.
    /// </summary>
    TModel FindView<TModel>(Func<TModel, bool> funcMatch) where TModel : BaseViewModel;

    /// <summary>
    /// The open window of the type that shows the view model, or null.
    /// </summary>
    TView FindModelsView<TView>(BaseViewModel model) where TView : Window;

    /// <summary>
    /// Every open view model of the type.
    /// </summary>
    IEnumerable<TModel> IterateViewModels<TModel>() where TModel : BaseViewModel;
  }
}
