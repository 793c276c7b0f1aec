using System;
using System.ComponentModel;

namespace WelmeLio.Core.MVVM.Interface
{
  /// <summary>
  /// A view model: notifies property changes and is disposed with its view.
  /// </summary>
  public interface IViewModel : INotifyPropertyChanged, IDisposable
  {
  }
}
