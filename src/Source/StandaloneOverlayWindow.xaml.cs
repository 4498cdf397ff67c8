/*
 * Movable standalone window on the shared view model. Closing it only hides it, unless it is being
 * replaced. When Standalone turns false, it installs an OverlayWindow as the main window, sets
 * _closing and closes for real.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace WarframeClock
{
	public partial class StandaloneOverlayWindow : Window
	{
		private readonly OverlayWindowViewModel _vm;
		private bool _closing;

		public StandaloneOverlayWindow(OverlayWindowViewModel vm)
		{
			InitializeComponent();
			DataContext = _vm = vm;
			_vm.PropertyChanged += OnVmPropertyChanged;
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			// _closing is set only just before the swap's Close, so any other close request, such
			// as the user's, just hides the window.
			if (!_closing)
			{
				e.Cancel = true;
				Hide();
			}
		}

		protected override void OnClosed(System.EventArgs e)
		{
			base.OnClosed(e);
			_vm.PropertyChanged -= OnVmPropertyChanged;
		}

		private void OnVmPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (nameof(OverlayWindowViewModel.Standalone).Equals(e.PropertyName) && !_vm.Standalone)
			{
				App.Current.MainWindow = new OverlayWindow(_vm);
				App.Current.MainWindow.Show();
				_closing = true;
				Close();
			}
		}

		private void Window_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Pressing the left button anywhere in the window drags it.
			if (e.LeftButton == MouseButtonState.Pressed)
				DragMove();
		}
	}
}
