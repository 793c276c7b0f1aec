/*
 * Code-behind for the link view; it takes focus on mouse down and binds no routed commands of its
 * own, though its empty collection is still added to CommandBindings.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelmeLio.ApplicationCore.WPF.Commands;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;
using Linker.WPFGUI.WindowViewModel.Main.PanelLink;

namespace Linker.WPFGUI.WindowView.Main.PanelLink {
	/// <summary>
	/// Interaction logic for LinkView
	/// </summary>
	public partial class LinkView : UserControl, IViewModelContainer {

		#region Private Variables

		CommandBindingCollection _routedCommandBindings;

		#endregion

		#region Constructors

		public LinkView() {
			InitializeComponent();

			this.CommandBindings.AddRange(RoutedCommandBindings);
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Uses a direct cast, so a DataContext of another type throws InvalidCastException, while
		/// LocalViewModel returns null in that case.
		/// </summary>
		public LinkViewModel ViewModel {
			get { return (LinkViewModel)this.DataContext; }
		}

		public BaseViewModel LocalViewModel {
			get { return this.DataContext as LinkViewModel; }
		}

		public CommandBindingCollection RoutedCommandBindings {
			get {
				if (_routedCommandBindings == null) {
					_routedCommandBindings = new CommandBindingCollection {
					};
				}

				return _routedCommandBindings;
			}
		}

		#endregion

		#region Event Override

		protected override void OnMouseDown(MouseButtonEventArgs e) {
			Focus();

			base.OnMouseDown(e);
		}

		#endregion

	}
}
