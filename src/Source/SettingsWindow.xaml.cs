/*
 * Settings dialog on the shared view model. Once its content renders it turns on SettingsMode,
 * which lets the overlay label be dragged. On closing it saves Settings and turns the mode off.
 * The font button converts between the stored size and the dialog's point size.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Navigation;
using FontDialog = System.Windows.Forms.FontDialog;
using Font = System.Drawing.Font;
using FontFamily = System.Drawing.FontFamily;

namespace WarframeClock
{
	public partial class SettingsWindow : Window
	{
		private readonly OverlayWindowViewModel _vm;

		public SettingsWindow(OverlayWindowViewModel vm)
		{
			DataContext = _vm = vm;
			InitializeComponent();
		}

		// Overrides

		protected override void OnContentRendered(EventArgs e)
		{
			base.OnContentRendered(e);
			_vm.SettingsMode = true;
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing(e);
			// Saving here writes the drag and font changes to the config file in one step.
			Settings.Save();
			_vm.SettingsMode = false;
		}

		// Event handlers

		private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e) => Process.Start(e.Uri.AbsoluteUri);

		private void FontSettingsButton_Click(object sender, RoutedEventArgs e)
		{
			var fontDialog = new FontDialog { Font = new Font(new FontFamily(Settings.FontFamilyName), (float)(Settings.FontSize * 72.0 / 96.0)) };
			if (fontDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				Settings.FontFamilyName = fontDialog.Font.FontFamily.Name;
				Settings.FontSize       = fontDialog.Font.SizeInPoints / 72.0 * 96.0;
				_vm.RefreshFont();
			}
			// Disposed on both the OK and cancel paths.
			fontDialog.Dispose();
		}
	}
}
