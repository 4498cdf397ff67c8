/*
 * Computes the overlay's day and night countdown from the world-state reset time. When the log has
 * given a future reset, it also computes how far that reset sits from the projected one. Both
 * results are published only when they change.
 */
using System;

namespace WarframeClock
{
    public class PlainsTimeOverlayItemViewModel : BindableBase, IOverlayItemViewModel
    {
        public string Remaining { get; private set; }
        public double EEDelay { get; private set; }

        public void Refresh()
        {
            var currentTime = DateTimeOffset.UtcNow;

            // The phase change falls 2999.624933333333 s before the cycle end, which is one third
            // of the 8998.8748 s cycle. Before it the sun shows with the time to the change; after
            // it the moon shows with the time to the end.
            string FormatPlainsText(DateTimeOffset cetusEnd)
            {
                var cetusPhaseChange = cetusEnd.AddSeconds(-2999.624933333333);

                string sunOrMoon;
                TimeSpan remaining;

                if (currentTime < cetusPhaseChange)
                {
                    sunOrMoon = "☀";
                    remaining = cetusPhaseChange.Subtract(currentTime);
                }
                else
                {
                    sunOrMoon = "🌙";
                    remaining = cetusEnd.Subtract(currentTime);
                }

                if (remaining.TotalHours >= 1)
                {
                    // Example: 1 h 5 m 9 s left shows as '1h05m09s'; under an hour the hour field
                    // is dropped.
                    return $"{sunOrMoon} {remaining:h'h'mm'm'ss's'}";
                }
                else
                {
                    return $"{sunOrMoon} {remaining:mm'm'ss's'}";
                }
            }

            var nextReset = App.AppData.NextBountiesResetByWorldState;
            var timeToReset = currentTime.Subtract(nextReset);
            // Moves the anchor by whole cycles to the first boundary strictly after now. At 100 s
            // past the anchor, floor(0.01)+1 = 1 cycle ahead; at 500 s before it, floor(-0.06)+1 =
            // 0, which gives the anchor itself.
            nextReset = nextReset.AddSeconds((Math.Floor(timeToReset.TotalSeconds / 8998.8748) + 1) * 8998.8748);

            double timeToEeReset = 0;
            // A null log reset compares false, which leaves the delay at 0.
            if(App.AppData.NextBountiesReset > currentTime)
            {
                timeToEeReset = App.AppData.NextBountiesReset.Value.Subtract(nextReset).TotalSeconds;
                // Wraps the difference into half a cycle either side, e.g. 8990 s becomes -8.87 s;
                // only one wrap is applied.
                if (timeToEeReset > 4499.4374) timeToEeReset -= 8998.8748;
                else if (timeToEeReset < -4499.4374) timeToEeReset += 8998.8748;
            }

            string remainingText = FormatPlainsText(nextReset);

            if (Remaining != remainingText)
            {
                Remaining = remainingText;
                NotifyPropertyChanged(nameof(Remaining));
            }

            if (EEDelay != timeToEeReset)
            {
                EEDelay = timeToEeReset;
                NotifyPropertyChanged(nameof(EEDelay));
            }
        }
    }
}
