/*
 * Binding source for the overlay window. It owns the three item view models and refreshes them
 * together, exposes layout and font values computed from Settings on every read, and wraps several
 * Settings flags as properties that write through and notify. The computed values read Settings
 * directly, so RefreshPosition or RefreshFont must be called after those settings change, or
 * bindings keep the old values.
 */
using System.Windows;
using System.Windows.Media;

namespace WarframeClock
{
    public class OverlayWindowViewModel : BindableBase
    {
        public PlainsTimeOverlayItemViewModel PlainsTimeOverlayItemViewModel { get; } = new PlainsTimeOverlayItemViewModel();
        public ArbitrationOverlayItemViewModel ArbitrationOverlayItemViewModel { get; } = new ArbitrationOverlayItemViewModel();
        public KuvaFloodOverlayItemViewModel KuvaFloodOverlayItemViewModel { get; } = new KuvaFloodOverlayItemViewModel();

        private bool _settingsMode;
        public bool SettingsMode
        {
            get { return _settingsMode; }
            set
            {
                _settingsMode = value;
                NotifyPropertyChanged(nameof(SettingsMode));
            }
        }

        /// <summary>
        /// A new FontFamily is created on each read from the current name in Settings.
        /// </summary>
        public FontFamily FontFamily => new FontFamily(Settings.FontFamilyName);
        public double FontSize => Settings.FontSize;
        /// <summary>
        /// Example: a FontSize of 30 gives 12 for the tiny size and 15 for the small size.
        /// </summary>
        public double FontSizeTiny => Settings.FontSize * 0.4;
        public double FontSizeSmall => Settings.FontSize * 0.5;
        public HorizontalAlignment HorizontalAlignment => Settings.DockToX == Settings.AlignmentX.Left ? HorizontalAlignment.Left : HorizontalAlignment.Right;
        public VerticalAlignment VerticalAlignment => Settings.DockToY == Settings.AlignmentY.Top ? VerticalAlignment.Top : VerticalAlignment.Bottom;
        /// <summary>
        /// The margin is applied only on the docked sides. Docked right and top with MarginX 10 and
        /// MarginY 20 gives Thickness(0, 20, 10, 0).
        /// </summary>
        public Thickness Margin => new Thickness(
            Settings.DockToX == Settings.AlignmentX.Left ? Settings.MarginX : 0,
            Settings.DockToY == Settings.AlignmentY.Top ? Settings.MarginY : 0,
            Settings.DockToX == Settings.AlignmentX.Right ? Settings.MarginX : 0,
            Settings.DockToY == Settings.AlignmentY.Bottom ? Settings.MarginY : 0);

        public void RefreshPosition()
        {
            NotifyPropertyChanged(nameof(HorizontalAlignment));
            NotifyPropertyChanged(nameof(VerticalAlignment));
            NotifyPropertyChanged(nameof(Margin));
        }

        public void RefreshFont()
        {
            NotifyPropertyChanged(nameof(FontFamily));
            NotifyPropertyChanged(nameof(FontSize));
            NotifyPropertyChanged(nameof(FontSizeSmall));
            NotifyPropertyChanged(nameof(FontSizeTiny));
        }

        public bool ShowArbitration
        {
            get { return Settings.ShowArbitration; }
            // These setters notify on every assignment, even when the value is unchanged.
            set
            {
                // ArbitrationOverlayItemViewModel reads this same setting on its next Refresh, so
                // the node appears or clears then.
                Settings.ShowArbitration = value;
                NotifyPropertyChanged(nameof(ShowArbitration));
            }
        }

        public bool ShowKuvaFlood
        {
            get { return Settings.ShowKuvaFlood; }
            set
            {
                Settings.ShowKuvaFlood = value;
                NotifyPropertyChanged(nameof(ShowKuvaFlood));
            }
        }

        public bool Standalone
        {
            get { return Settings.Standalone; }
            set
            {
                Settings.Standalone = value;
                NotifyPropertyChanged(nameof(Standalone));
            }
        }

        public bool StandaloneAlwaysOnTop
        {
            get { return Settings.StandaloneAlwaysOnTop; }
            set
            {
                Settings.StandaloneAlwaysOnTop = value;
                NotifyPropertyChanged(nameof(StandaloneAlwaysOnTop));
            }
        }

        /// <summary>
        /// Each item view model raises its own change notices, and only when its displayed value
        /// differs.
        /// </summary>
        public void Refresh()
        {
            PlainsTimeOverlayItemViewModel.Refresh();
            ArbitrationOverlayItemViewModel.Refresh();
            KuvaFloodOverlayItemViewModel.Refresh();
        }
    }
}
