/*
 * Transparent overlay window bound to the shared view model, with its own 100 ms timer that calls
 * AdjustOverlay. When the view model's Standalone turns true, it installs a
 * StandaloneOverlayWindow as the app's main window and closes itself. While SettingsMode is on,
 * the label can be dragged. Each move docks the label to the nearer half of the window in each
 * axis, stores the margin from that edge in Settings, and asks the view model to reposition.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;

namespace WarframeClock
{
	public partial class OverlayWindow : OverlayWindowBase
	{
		private readonly OverlayWindowViewModel _vm;
		private readonly DispatcherTimer _updateTimer;
		private Point _dragOriginalPosition;
		private bool _dragStarted;
		private Point _dragOffset;

		public OverlayWindow(OverlayWindowViewModel vm)
		{
			InitializeComponent();
			DataContext = _vm = vm;
			_vm.PropertyChanged += OnVmPropertyChanged;
			// Start update loop
			_updateTimer = new DispatcherTimer(
				TimeSpan.FromMilliseconds(100),
				DispatcherPriority.Background,
				(_, __) => AdjustOverlay(),
				Dispatcher.CurrentDispatcher);
		}

		// Overrides

		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);
			// Started here rather than in the constructor, so the first tick comes after the
			// native window handle exists.
			_updateTimer.Start();
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			_updateTimer.Stop();
			// The view model outlives this window, so the handler is removed to stop a closed
			// window from reacting.
			_vm.PropertyChanged -= OnVmPropertyChanged;
		}

		// Event handlers

		private void OnVmPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (nameof(OverlayWindowViewModel.Standalone).Equals(e.PropertyName) && _vm.Standalone)
			{
				// The replacement becomes MainWindow before Close, so the tray click and Terminate
				// act on it.
				App.Current.MainWindow = new StandaloneOverlayWindow(_vm);
				App.Current.MainWindow.Show();
				Close();
			}
		}

		private void OverlayLabelOverlay_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Dragging is allowed only while a settings window has turned SettingsMode on.
			if (!_vm.SettingsMode)
				return;
			_dragStarted = true;
			// The label's top-left corner in window coordinates plus the pointer's start point;
			// MouseMove adds the pointer's movement to this corner.
			_dragOriginalPosition = OverlayLabelOverlay.TranslatePoint(new Point(0, 0), this);
			_dragOffset = e.GetPosition(this);
			((UIElement)sender).CaptureMouse();
		}

		private void OverlayLabelOverlay_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (!_vm.SettingsMode)
				return;
			if (_dragStarted)
			{
				((UIElement)sender).ReleaseMouseCapture();
				_dragStarted = false;
			}
		}

		private void OverlayLabelOverlay_MouseMove(object sender, MouseEventArgs e)
		{
			if (!_vm.SettingsMode)
				return;
			if (_dragStarted)
			{
				var mousePos = e.GetPosition(this);
				var x = _dragOriginalPosition.X + mousePos.X - _dragOffset.X;
				// Example: in a 1920-wide window, a 200-wide label at x = 1500 lies past 960. It
				// docks right with MarginX = 1920 - 1500 - 200 = 220, the gap between the label's
				// right edge and the window's right edge.
				if (x <= ActualWidth / 2)
				{
					Settings.DockToX = Settings.AlignmentX.Left;
					Settings.MarginX = x;
				}
				else
				{
					Settings.DockToX = Settings.AlignmentX.Right;
					Settings.MarginX = ActualWidth - x - OverlayLabelOverlay.ActualWidth;
				}

				var y = _dragOriginalPosition.Y + mousePos.Y - _dragOffset.Y;
				if (y <= ActualHeight / 2)
				{
					Settings.DockToY = Settings.AlignmentY.Top;
					Settings.MarginY = y;
				}
				else
				{
					Settings.DockToY = Settings.AlignmentY.Bottom;
					Settings.MarginY = ActualHeight - y - OverlayLabelOverlay.ActualHeight;
				}

				_vm.RefreshPosition();
			}
		}
	}
}
