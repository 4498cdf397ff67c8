using System;
using System.Configuration;
using System.Globalization;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WarframeClock.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SavedValueIsWhatTheNextStartReads()
        {
            var marginX = new Random().Next(1000) + 0.5;
            Settings.MarginX = marginX;
            Settings.Save();

            var saved = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings[nameof(Settings.MarginX)];
            Assert.Equal(marginX, double.Parse(saved.Value, CultureInfo.InvariantCulture));
        }
    }
}
