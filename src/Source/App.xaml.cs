/*
 * Runs the clock overlay app. Startup builds one view model shared by every window and refreshes
 * it every 100 ms on the UI dispatcher. It then adds a tray icon whose menu opens settings or
 * quits, and shows a standalone or overlay window according to the saved Standalone setting.
 * Terminate stops the timer, closes the current main window and calls Shutdown. When DEBUG is set,
 * trace output goes to a temp file whose path is shown at exit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using MenuItem = System.Windows.Forms.MenuItem;

namespace WarframeClock
{
	public partial class App : Application
	{
		public static readonly string VersionString = $"Warframe Clock Overlay 2019-10-06";
		public static readonly string WebsiteUriString = "https://clockmaker.example/warframe/clock/";
		private static readonly bool DEBUG = false;
		public static readonly Uri WebsiteUri = new Uri(WebsiteUriString);
		public static readonly AppData AppData = new AppData();

		// Instance members
		private string _debugTracePath;
		/// <summary>
		/// Shared by the tray menu, the overlay windows and each settings window, so a change made
		/// in one is seen by all.
		/// </summary>
		private OverlayWindowViewModel _vm;
		private DispatcherTimer _updateTimer;
		private NotifyIcon _notifyIcon;

		// Event handlers

		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);

			// Create trace listener
			if (DEBUG)
			{
				// GetTempFileName creates an empty file, and File.Create then opens it for
				// writing.
				_debugTracePath = Path.GetTempFileName();
				Trace.Listeners.Add(new TextWriterTraceListener(File.Create(_debugTracePath)));
			}

			// Create app view model
			_vm = new OverlayWindowViewModel();

			// Start update loop
			_updateTimer = new DispatcherTimer(
				TimeSpan.FromMilliseconds(100),
				DispatcherPriority.Background,
				(_, __) => _vm.Refresh(),
				Dispatcher.CurrentDispatcher);
			// Background priority lets input and rendering run ahead of each refresh.
			_updateTimer.Start();

			// Create tray icon first so user can exit if something is wrong
			var trayIconContextMenu = new ContextMenu();
			trayIconContextMenu.MenuItems.Add(new MenuItem(App.VersionString) { Enabled = false });
			// Each click makes a new SettingsWindow on the same view model, so repeated clicks
			// open several.
			trayIconContextMenu.MenuItems.Add(new MenuItem("Configure", (_, __) => new SettingsWindow(_vm).Show()));
			trayIconContextMenu.MenuItems.Add(new MenuItem("Quit", (_, __) => Terminate()));

			_notifyIcon = new NotifyIcon
			{
				ContextMenu = trayIconContextMenu,
				Icon        = WarframeClock.Properties.Resources.TrayIcon,
				Text        = $"Warframe Clock - {App.VersionString}",
				Visible     = true
			};
			// This runs after a window has been shown. The overlay windows reassign MainWindow
			// whenever they swap, so the click targets whichever one is current.
			_notifyIcon.Click += (_, __) => MainWindow.Show(); // Showing overlay will bring settings window to the front (even if invisible)

			// Show the main window
			if (Settings.Standalone)
				new StandaloneOverlayWindow(_vm).Show();
			else
				new OverlayWindow(_vm).Show();
		}

		internal void Terminate()
		{
			_updateTimer.Stop();
			// The null check covers Quit being chosen when no main window is set.
			MainWindow?.Close();

			if (DEBUG)
			{
				Trace.Flush();
				MessageBox.Show($"Debug log file is located at: {_debugTracePath}");
			}

			// Without this call the process would keep running, because closing the standalone
			// window cancels the close.
			Shutdown(); // StandaloneOverlayWindow only hides when closed
		}
	}
}
