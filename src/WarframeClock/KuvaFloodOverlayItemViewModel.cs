/*
 * Mirrors the arbitration item for the Kuva flood node: it shows the node only while the setting
 * is on and the node was recorded within the current UTC hour, and it notifies only when the node
 * reference changes.
 */
using System;

namespace WarframeClock
{
    public class KuvaFloodOverlayItemViewModel : BindableBase, IOverlayItemViewModel
    {
        public WfcdWorldStateData.SolNode SolNode { get; private set; }

        public void Refresh()
        {
            WfcdWorldStateData.SolNode solNode = null;
            if (Settings.ShowKuvaFlood)
            {
                var currentTime = DateTimeOffset.UtcNow;
                var currentTimeHour = new DateTimeOffset(currentTime.Year, currentTime.Month, currentTime.Day, currentTime.Hour, 0, 0, TimeSpan.Zero);
                var nextTimeHour = currentTimeHour.AddHours(1);

                var timeUntilKuvaFloodUpdated = nextTimeHour - App.AppData.KuvaFloodSolNodeUpdated;

                // The difference is at most one hour only if the update happened at or after the
                // start of the current UTC hour.
                if (timeUntilKuvaFloodUpdated <= TimeSpan.FromHours(1))
                {
                    solNode = App.AppData.KuvaFloodSolNode;
                }
            }

            if (!ReferenceEquals(SolNode, solNode))
            {
                SolNode = solNode;
                NotifyPropertyChanged(nameof(SolNode));
            }
        }
    }
}
