using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace WarframeClock
{
	/// <summary>
	/// Provides access to application settings.
	/// </summary>
	public static class Settings
	{
		// Data
		public enum AlignmentX { Left, Right }
		public enum AlignmentY { Top, Bottom }

		// Static
		private static AlignmentX    _dockToX;             // Horizontal overlay alignment (left/right)
		private static AlignmentY    _dockToY;             // Vertical overlay alignment (top/bottom)
		private static double        _marginX;             // Margin size from the horizontal overlay alignment
		private static double        _marginY;             // Margin size from the vertical overlay alignment
		private static string        _fontFamilyName;      // Font family name
		private static double        _fontSize;            // Font size in device-independent units
		private static bool          _showArbitration;     // Whether or not to show the Arbitration mission in nightwave section
		private static bool          _showKuvaFlood;       // Whether or not to show the Kuva Flood mission
		private static bool          _standalone;          // Whether or not to run as a standalone window
		private static bool          _standaloneAlwaysOnTop; // Whether or not to keep standalonewindow on the top
		private static string        _worldStateUrl;       // Address of the game's worldState.php
		private static readonly Configuration ExeConfiguration;

		// Accessor properties

		public static AlignmentX DockToX
		{
			get => _dockToX;
			// Each setter updates the field and the in-memory config, and only Save() writes to
			// disk. CallerMemberName makes the key the property name, matching the nameof lookups
			// in the static constructor. Renaming a property therefore orphans its stored value.
			set => SetValue((_dockToX = value).ToString());
		}

		public static AlignmentY DockToY
		{
			get => _dockToY;
			set => SetValue((_dockToY = value).ToString());
		}

		public static double MarginX
		{
			get => _marginX;
			// The invariant culture keeps the written text parseable by the invariant TryParse at
			// startup, whatever the user's locale.
			set => SetValue((_marginX = value).ToString(CultureInfo.InvariantCulture));
		}

		public static double MarginY
		{
			get => _marginY;
			set => SetValue((_marginY = value).ToString(CultureInfo.InvariantCulture));
		}

		public static string FontFamilyName
		{
			get => _fontFamilyName;
			set => SetValue(_fontFamilyName = value);
		}

		public static double FontSize
		{
			get => _fontSize;
			set => SetValue((_fontSize = value).ToString(CultureInfo.InvariantCulture));
		}

		public static bool ShowArbitration
		{
			get => _showArbitration;
			set => SetValue((_showArbitration = value).ToString());
		}

		public static bool ShowKuvaFlood
		{
			get => _showKuvaFlood;
			set => SetValue((_showKuvaFlood = value).ToString());
		}

		public static bool Standalone
		{
			get => _standalone;
			set => SetValue((_standalone = value).ToString());
		}

		public static bool StandaloneAlwaysOnTop
		{
			get => _standaloneAlwaysOnTop;
			set => SetValue((_standaloneAlwaysOnTop = value).ToString());
		}

		public static string WorldStateUrl
		{
			get => _worldStateUrl;
			set => SetValue(_worldStateUrl = value);
		}

		// Constructors

		static Settings()
		{
			// Writes go through ExeConfiguration. Startup reads come from
			// ConfigurationManager.AppSettings, which only sees saved values after Save refreshes
			// the section.
			ExeConfiguration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
			var appSettings = ConfigurationManager.AppSettings;
			// A missing or unparsable entry falls back to the default: Left, Bottom, 20, 20, Segoe
			// UI, 13.
			_dockToX               = Enum.TryParse(appSettings.Get(nameof(DockToX)), out AlignmentX dockX)               ? dockX            : AlignmentX.Left;
			_dockToY               = Enum.TryParse(appSettings.Get(nameof(DockToY)), out AlignmentY dockY)               ? dockY            : AlignmentY.Bottom;
			_marginX               = double.TryParse(appSettings.Get(nameof(MarginX)), NumberStyles.Float, CultureInfo.InvariantCulture, out double marginX)   ? marginX  : 20;
			_marginY               = double.TryParse(appSettings.Get(nameof(MarginY)), NumberStyles.Float, CultureInfo.InvariantCulture, out double marginY)   ? marginY  : 20;
			_fontFamilyName        = appSettings.Get(nameof(FontFamilyName)) ?? "Segoe UI";
			_fontSize              = double.TryParse(appSettings.Get(nameof(FontSize)), NumberStyles.Float, CultureInfo.InvariantCulture, out double fontSize) ? fontSize : 13;
			// A failed TryParse leaves the out value false, so a missing or invalid flag such as
			// "yes" reads as false.
			_showArbitration       = bool.TryParse(appSettings.Get(nameof(ShowArbitration)), out bool showArbitration)   &  showArbitration;
			_showKuvaFlood         = bool.TryParse(appSettings.Get(nameof(ShowKuvaFlood)), out bool showKuvaFlood)       &  showKuvaFlood;
			_standalone            = bool.TryParse(appSettings.Get(nameof(Standalone)), out bool standalone)             &  standalone;
			// Unlike the other flags, this one defaults to true when missing or invalid.
			_standaloneAlwaysOnTop = bool.TryParse(appSettings.Get(nameof(StandaloneAlwaysOnTop)), out bool alwaysOnTop) ?  alwaysOnTop    : true;
			_worldStateUrl         = appSettings.Get(nameof(WorldStateUrl)) ?? "http://content.warframe.com/dynamic/worldState.php";
		}

		// Methods

		/// <summary>
		/// Sets an application setting to a new value by key. 
		/// Works like ConfigurationManager.AppSettings but doesn't need to reload to read new value.
		/// </summary>
		private static void SetValue(string value, [CallerMemberName] string key = null)
		{
			// Null is only reachable when a caller passes it explicitly.
			if (key == null) throw new ArgumentNullException(nameof(key));
			// Removing before adding leaves the key with exactly this one value.
			ExeConfiguration.AppSettings.Settings.Remove(key);
			ExeConfiguration.AppSettings.Settings.Add(key, value);
		}

		/// <summary>
		/// Permanently saves app settings.
		/// </summary>
		public static void Save()
		{
			// Full mode writes every setting. The refresh makes later AppSettings reads see the
			// saved file.
			ExeConfiguration.Save(ConfigurationSaveMode.Full);
			ConfigurationManager.RefreshSection("appSettings");
		}
	}
}
