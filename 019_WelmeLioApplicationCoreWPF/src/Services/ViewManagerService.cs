using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WPFGUI.Interfaces;

namespace WelmeLio.ApplicationCore.WPF.Services
{
  /// <summary>
  /// Opens the window registered for a view model, keeps the open windows, tells a window's view
  /// model when the window is activated, and disposes it when the window closes.
  /// </summary>
  public class ViewManagerService : IViewManagerService
  {
    #region Data Members
    private readonly Dictionary<Type, Func<Window>> _dicViewFactories = new Dictionary<Type, Func<Window>>();
    private readonly List<Window> _lstWindows = new List<Window>();
    #endregion

    #region IViewManagerService
    /// <summary>
    /// Pairs a view model type with the window type that shows it.
    /// </summary>
    public void Register<TModel, TView>() where TModel : BaseViewModel, new() where TView : Window, new()
    {
      _dicViewFactories[typeof(TModel)] = () => new TView();
    }

    /// <summary>
    /// Creates a view model and its window and shows the window; returns the view model.
    /// </summary>
    public TModel ShowView<TModel>(BaseViewModel modelOwner, Action<TModel> actInitialise) where TModel : BaseViewModel
    {
      Window window = CreateView(modelOwner, actInitialise, false, out TModel model);
      window.Show();
      return model;
    }

    /// <summary>
    /// Creates a view model and its window and shows the window as a dialog; returns its result.
    /// </summary>
    public bool? ShowViewInline<TModel>(BaseViewModel modelOwner, Action<TModel> actInitialise) where TModel : BaseViewModel
    {
      Window window = CreateView(modelOwner, actInitialise, true, out TModel _);
      return window.ShowDialog();
    }

    /// <summary>
    /// Brings the window of an open view model to the front, restoring it when minimised.
    /// </summary>
    public void ShowViewExisting(BaseViewModel model)
    {
      Window window = FindWindow(model);
      if (window == null)
        return;

      if (window.WindowState == WindowState.Minimized)
        window.WindowState = WindowState.Normal;
      window.Show();
      window.Activate();
    }

    /// <summary>
    /// The first open view model of the type that matches, or null.
    /// </summary>
    public TModel FindView<TModel>(Func<TModel, bool> funcMatch) where TModel : BaseViewModel
    {
      return IterateViewModels<TModel>().FirstOrDefault(funcMatch);
    }

    /// <summary>
    /// The open window of the type that shows the view model, or null.
    /// </summary>
    public TView FindModelsView<TView>(BaseViewModel model) where TView : Window
    {
      return FindWindow(model) as TView;
    }

    /// <summary>
    /// Every open view model of the type, in the order the windows opened.
    /// </summary>
    public IEnumerable<TModel> IterateViewModels<TModel>() where TModel : BaseViewModel
    {
      // A copy, so a caller may close windows while iterating.
      return _lstWindows.Select(w => w.DataContext).OfType<TModel>().ToList();
    }
    #endregion

    #region Private Functions
    private Window CreateView<TModel>(BaseViewModel modelOwner, Action<TModel> actInitialise, bool bDialog, out TModel model) where TModel : BaseViewModel
    {
      if (!_dicViewFactories.TryGetValue(typeof(TModel), out Func<Window> funcView))
        throw new InvalidOperationException("No window is registered for " + typeof(TModel).FullName + ".");

      model = (TModel)Activator.CreateInstance(typeof(TModel));
      actInitialise?.Invoke(model);

      Window window = funcView();
      window.DataContext = model;

      // Owned by the owner's window; a dialog without one by the active window, so it opens in
      // front. A window shown alone stays independent.
      Window windowOwner = FindWindow(modelOwner);
      if (windowOwner == null && bDialog)
        windowOwner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
      if (windowOwner != null && windowOwner != window)
        window.Owner = windowOwner;
      // A window shown with an owner has its zone inside the owner's, so its messages bubble up
      // to the owner.
      if (modelOwner is BaseWindowViewModel modelOwnerWindow && model is BaseWindowViewModel modelWindow)
        modelWindow.AreaZone.Parent = modelOwnerWindow.AreaZone;

      window.Activated += View_Activated;
      window.Closed += View_Closed;
      _lstWindows.Add(window);

      return window;
    }

    private Window FindWindow(BaseViewModel model)
    {
      if (model == null)
        return null;

      return _lstWindows.FirstOrDefault(w => ReferenceEquals(w.DataContext, model));
    }

    private void View_Activated(object sender, EventArgs e)
    {
      (((Window)sender).DataContext as IViewActivation)?.ViewActivated();
    }

    private void View_Closed(object sender, EventArgs e)
    {
      Window window = (Window)sender;
      window.Activated -= View_Activated;
      window.Closed -= View_Closed;
      _lstWindows.Remove(window);

      // The view model lives as long as its window.
      (window.DataContext as IDisposable)?.Dispose();
    }
    #endregion
  }
}
