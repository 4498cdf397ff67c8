/*
 * Holds the shared timing and mission-node data that the overlay view models read, and keeps it
 * current with two thread-pool timers started by the constructor. One timer polls WorldState every
 * ten minutes and stores the expiry of the CetusSyndicate missions. The other calls an EeLogParser
 * every five seconds and reacts to its entries: it sets or clears NextBountiesReset and records
 * the arbitration and Kuva flood nodes with the log time they were seen. Timer threads write these
 * properties and other code reads them without locking. Dispose stops and releases both timers.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;

namespace WarframeClock
{
    public class AppData : IDisposable
    {
        private Timer _worldStateFetchTimer;
        private Timer _eeLogFetchTimer;

        // From worldState.php API
        public DateTimeOffset NextBountiesResetByWorldState { get; set; } = DateTimeOffset.FromUnixTimeMilliseconds(1548159123053);

        // From EE.log logger
        public DateTimeOffset? NextBountiesReset { get; set; }

        // From EE.log logger
        public WfcdWorldStateData.SolNode ArbitrationSolNode { get; set; }
        /// <summary>
        /// Starts at the Unix epoch, so the view models' freshness check, which wants an update
        /// within the current UTC hour, hides the node until a log entry sets this.
        /// </summary>
        public DateTimeOffset ArbitrationSolNodeUpdated { get; set; } = DateTimeOffset.FromUnixTimeMilliseconds(0);

        public WfcdWorldStateData.SolNode KuvaFloodSolNode { get; set; }
        public DateTimeOffset KuvaFloodSolNodeUpdated { get; set; } = DateTimeOffset.FromUnixTimeMilliseconds(0);

        public AppData()
        {
            // Both timers have a zero due time, so the first fetch and the first log read start at
            // once on thread-pool threads rather than after one period.
            StartWorldStateFetchTimer();
            StartEeLogFetchTimer();
        }

        public void Dispose()
        {
            // Change(-1, -1) stops further callbacks before the timer is released; a callback
            // already running can still finish.
            _worldStateFetchTimer.Change(-1, -1);
            _worldStateFetchTimer.Dispose();

            _eeLogFetchTimer.Change(-1, -1);
            _eeLogFetchTimer.Dispose();
        }

        private void StartWorldStateFetchTimer()
        {
            _worldStateFetchTimer = new Timer(
                state =>
                {
                    try
                    {
                        // Result blocks this timer thread until the fetch completes, and a failed
                        // fetch surfaces as an exception caught below. Only the first mission
                        // tagged CetusSyndicate is used.
                        var cetusSyndicateMissions = WorldState.Fetch().Result.SyndicateMissions.FirstOrDefault(mi => mi.Tag == "CetusSyndicate");

                        if (cetusSyndicateMissions == null)
                        {
                            Trace.WriteLine($"WorldState: CetusSyndicate missions not found");

                            // Leaves the previous value in place, so the overlay keeps projecting
                            // from the last known expiry or the initial default.
                            return;
                        }

                        var cetusSyndicateMissionsExpiryTimestamp = cetusSyndicateMissions.Expiry.Date.NumberLong;
                        Trace.WriteLine($"WorldState: CetusSyndicate missions expire at {cetusSyndicateMissionsExpiryTimestamp}");

                        // The expiry is a millisecond Unix timestamp.
                        // PlainsTimeOverlayItemViewModel moves it forward by whole cycles, so a
                        // value already in the past still gives a usable countdown.
                        NextBountiesResetByWorldState = DateTimeOffset.FromUnixTimeMilliseconds(cetusSyndicateMissionsExpiryTimestamp);
                    }
                    catch (Exception ex)
                    {
                        // Catching here keeps an exception from escaping the timer callback, where
                        // it would end the process; the next tick retries.
                        Trace.WriteLine($"WorldState: Failed to fetch or parse worldState.php: {ex}");
                        Trace.WriteLine(ex.StackTrace);
                    }
                },
                null,
                TimeSpan.Zero,
                TimeSpan.FromMinutes(10));
        }

        private void StartEeLogFetchTimer()
        {
            // The parser is created once and captured by the closures below, so its read position
            // and time base carry over between ticks.
            var parser = new EeLogParser();
            var regexSyncingWorldStateJobs = new Regex(@"^syncing world state jobs in ([0-9.]+)$");
            var regexWorldStateRefreshedFromDb = new Regex(@"^Background: world state refreshed from db$");

            var regexCetusJoin = new Regex(@"^IRC out: JOIN #H_CETUSHUB4_(.+)$");
            var regexArbitration = new Regex(@"^EliteAlertMission at (.+) \(.+\)$");
            var regexKuvaFlood = new Regex(@"^KuvaMission(\d+) at (.+)\((.+) - (.+)\)$");

            // Patterns are tried in order, and the first match handles the entry and returns;
            // entries matching none are ignored.
            parser.OnLogEntry += (sender, args) =>
            {
                Match m;

                if ((m = regexSyncingWorldStateJobs.Match(args.Content)).Success)
                {
                    var bountiesResetTimespan = double.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);

                    // Example: an entry logged at 12:00:00 UTC that reads 'in 90.5' gives a reset
                    // at 12:01:30.5.
                    var resetTime = args.DateTime.AddSeconds(bountiesResetTimespan);

                    // The first read starts at the beginning of the file and replays old entries,
                    // so resets that are already past are dropped here.
                    if (resetTime < DateTimeOffset.UtcNow)
                    {
                        //Ignore stale events
                        return;
                    }

                    NextBountiesReset = resetTime;

                    Trace.WriteLine($"EE.log: 'syncing world state jobs in'; next bounties reset: {resetTime}");

                    return;
                }

                if ((m = regexWorldStateRefreshedFromDb.Match(args.Content)).Success)
                {
                    // Only a set value is cleared and traced, so repeats of this entry change
                    // nothing.
                    if (NextBountiesReset == null)
                    {
                        return;
                    }

                    NextBountiesReset = null;
                    Trace.WriteLine($"EE.log: 'world state refreshed from db'; resetting next bounties reset");

                    return;
                }

                if ((m = regexCetusJoin.Match(args.Content)).Success)
                {
                    Trace.WriteLine($"EE.log: Loaded Cetus: {m.Groups[1].Value}");

                    return;
                }

                if ((m = regexArbitration.Match(args.Content)).Success)
                {
                    Trace.WriteLine($"EE.log: Arbitration: {m.Groups[1].Value}");

                    try
                    {
                        var solNode = WfcdWorldStateData.GetSolNode(m.Groups[1].Value);

                        // The time is stored only after the node lookup succeeds, so a failed
                        // lookup keeps both the old node and its timestamp.
                        ArbitrationSolNodeUpdated = args.DateTime;
                        ArbitrationSolNode = solNode;
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine($"EE.log: Unknown SolNode");
                        Trace.WriteLine(ex);
                    }
                    return;
                }

                if ((m = regexKuvaFlood.Match(args.Content)).Success)
                {
                    // Only mission numbers 6 and 12 update the Kuva flood node; other KuvaMission
                    // entries are consumed without any change.
                    if (m.Groups[1].Value == "6" ||
                        m.Groups[1].Value == "12")
                    {
                        Trace.WriteLine($"EE.log: Arbitration: {m.Groups[1].Value}");

                        try
                        {
                            Trace.WriteLine($"EE.log: Kuva Flood: {m.Groups[2].Value} ({m.Groups[3].Value} - {m.Groups[4].Value})");

                            // Groups 3 and 4 are the two names inside the parentheses, so
                            // 'KuvaMission6 at X(A - B)' passes A and B.
                            var solNode = WfcdWorldStateData.GetSolNodeByName(m.Groups[3].Value, m.Groups[4].Value);

                            KuvaFloodSolNodeUpdated = args.DateTime;
                            KuvaFloodSolNode = solNode;
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine($"EE.log: Unknown SolNode");
                            Trace.WriteLine(ex);
                        }
                    }
                    return;
                }

                return;
            };

            parser.OnLogFileReset += (sender, args) =>
            {
                // The log has shrunk and restarted, so a reset time taken from the old content is
                // dropped.
                NextBountiesReset = null;
            };

            _eeLogFetchTimer = new Timer(
                state =>
                {
                    try
                    {
                        // Exceptions from reading or parsing, such as FileNotFoundException when
                        // the log file is absent, are logged, and the next tick tries again.
                        parser.Update();
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine($"EE.log: Failed to parse EE.log: {ex}");
                        Trace.WriteLine(ex.StackTrace);
                    }
                },
                null,
                TimeSpan.Zero,
                TimeSpan.FromSeconds(5));
        }
    }
}
