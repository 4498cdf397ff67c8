using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace WarframeClock.Tests
{
    public class AppDataTests
    {
        private static readonly string EeLogPath;

        static AppDataTests()
        {
            // EeLogParser reads its path once, before the first AppData starts its timers
            var dataHome = Path.Combine(Path.GetTempPath(), "WarframeClock.Tests." + Guid.NewGuid());
            Directory.CreateDirectory(dataHome);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            EeLogPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Warframe\\EE.log";
        }

        [Fact]
        public void TakesTheCetusSyndicateExpiryFromTheWorldState()
        {
            using (var server = new HttpListener())
            {
                var port = FreePort();
                server.Prefixes.Add($"http://127.0.0.1:{port}/");
                server.Start();
                Settings.WorldStateUrl = $"http://127.0.0.1:{port}/dynamic/worldState.php";

                var (initial, fetched) = FetchOnce(server, 200, $"{{\"SyndicateMissions\":[{Mission("SolarisSyndicate", 1600000000000)},{Mission("CetusSyndicate", 1600000123456)}]}}");
                Assert.Equal(DateTimeOffset.FromUnixTimeMilliseconds(1600000123456), fetched);

                (initial, fetched) = FetchOnce(server, 200, $"{{\"SyndicateMissions\":[{Mission("SolarisSyndicate", 1600000000000)}]}}");
                Assert.Equal(initial, fetched);

                (initial, fetched) = FetchOnce(server, 500, "");
                Assert.Equal(initial, fetched);
            }
        }

        [Fact]
        public void ReadsBountyResetsAndMissionNodesFromTheEeLog()
        {
            var start = DateTimeOffset.FromUnixTimeSeconds(DateTimeOffset.UtcNow.AddHours(-1).ToUnixTimeSeconds());
            Settings.WorldStateUrl = "http://127.0.0.1:9/"; // no world state here

            WriteLog(start,
                "syncing world state jobs in 4200",
                "syncing world state jobs in 60", // a reset in the past: ignored
                "EliteAlertMission at SolNode43 (Pluto)",
                "EliteAlertMission at SolNodeUnknown (Nowhere)",
                "KuvaMission6 at SolNode302 (Lua - Tycho)",
                "KuvaMission12 at SolNodeUnknown (Nowhere - Nothing)",
                "KuvaMission7 at SolNode43 (Pluto - Cerberus)");
            using (var appData = new AppData())
            {
                Assert.True(WaitFor(() => appData.KuvaFloodSolNode != null));
                Assert.Equal(start.AddSeconds(1 + 4200), appData.NextBountiesReset);
                Assert.Equal("Cerberus (Pluto)", appData.ArbitrationSolNode.Location);
                Assert.Equal(start.AddSeconds(3), appData.ArbitrationSolNodeUpdated);
                Assert.Equal("Tycho (Lua)", appData.KuvaFloodSolNode.Location);
                Assert.Equal(start.AddSeconds(5), appData.KuvaFloodSolNodeUpdated);

                // The game truncates its log when it starts again
                WriteLog(start);
                Assert.True(WaitFor(() => appData.NextBountiesReset == null));
            }

            WriteLog(start,
                "syncing world state jobs in 4200",
                "Background: world state refreshed from db",
                "EliteAlertMission at SolNode43 (Pluto)");
            using (var appData = new AppData())
            {
                Assert.True(WaitFor(() => appData.ArbitrationSolNode != null));
                Assert.Null(appData.NextBountiesReset);
            }
        }

        // Serves one request of a new AppData's world state timer and returns its value before and after
        private static (DateTimeOffset, DateTimeOffset) FetchOnce(HttpListener server, int status, string body)
        {
            using (var appData = new AppData())
            {
                var initial = appData.NextBountiesResetByWorldState;
                var request = server.GetContextAsync();
                Assert.True(request.Wait(TimeSpan.FromSeconds(10)));
                var response = request.Result.Response;
                response.StatusCode = status;
                var bytes = Encoding.UTF8.GetBytes(body);
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
                WaitFor(() => appData.NextBountiesResetByWorldState != initial, 1);
                return (initial, appData.NextBountiesResetByWorldState);
            }
        }

        private static string Mission(string tag, long expiry) =>
            $"{{\"Tag\":\"{tag}\",\"Expiry\":{{\"$date\":{{\"$numberLong\":\"{expiry}\"}}}}}}";

        // Writes a log that starts at the given time, one line a second, and ends with a line that completes the last
        private static void WriteLog(DateTimeOffset start, params string[] contents)
        {
            var time = start.ToString("ddd MMM dd HH:mm:ss yyyy", CultureInfo.InvariantCulture);
            var lines = new[] { $"Current time: {time} [UTC: {time}]" }.Concat(contents).Concat(new[] { "end" })
                .Select((content, i) => $"{i}.000 Sys [Info]: {content}\r\n");
            File.WriteAllText(EeLogPath, string.Concat(lines), Encoding.ASCII);
        }

        private static bool WaitFor(Func<bool> condition, int seconds = 10)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition() && DateTime.UtcNow < deadline)
                Thread.Sleep(50);
            return condition();
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
