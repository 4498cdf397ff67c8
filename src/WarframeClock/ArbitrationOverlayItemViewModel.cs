/*
 * Exposes the arbitration node from AppData to the overlay, but only while the setting is on and
 * the node was recorded within the current UTC hour; a change notice is raised only when the node
 * reference changes.
 */
using System;

namespace WarframeClock
{
    public class ArbitrationOverlayItemViewModel : BindableBase, IOverlayItemViewModel
    {
        public WfcdWorldStateData.SolNode SolNode { get; private set; }

        public void Refresh()
        {
            WfcdWorldStateData.SolNode arbitrationSolNode = null;
            if (Settings.ShowArbitration)
            {
                var currentTime = DateTimeOffset.UtcNow;
                var currentTimeHour = new DateTimeOffset(currentTime.Year, currentTime.Month, currentTime.Day, currentTime.Hour, 0, 0, TimeSpan.Zero);
                var nextTimeHour = currentTimeHour.AddHours(1);

                // Example: at 14:20 the next hour is 15:00. An update at 14:05 is 55 minutes away
                // and is shown; one at 13:59 is 61 minutes away and is hidden.
                var timeUntilArbitrationUpdated = nextTimeHour - App.AppData.ArbitrationSolNodeUpdated;

                if (timeUntilArbitrationUpdated <= TimeSpan.FromHours(1))
                {
                    arbitrationSolNode = App.AppData.ArbitrationSolNode;
                }
            }

            if (!ReferenceEquals(SolNode, arbitrationSolNode))
            {
                SolNode = arbitrationSolNode;
                NotifyPropertyChanged(nameof(SolNode));
            }
        }
    }
}
