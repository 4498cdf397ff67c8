using System;
using Xunit;

namespace WarframeClock.Tests
{
    public class ClockTests
    {
        [Fact]
        public void ShowsPlainsDayOrNightUntilTheCetusExpiry()
        {
            var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

            // Night is the last 2999.6 s of the cycle: 4000.4 s before the expiry it is still day for 1000.8 s
            Clock.CetusExpiry = now + 4000400;
            Assert.StartsWith("Plains: ☀ 16m", Clock.CetusExpiryString());

            Clock.CetusExpiry = now + 1000400;
            Assert.StartsWith("Plains: 🌙 16m", Clock.CetusExpiryString());

            Assert.Matches(@"^Plains: 🌙 16m\d+s  Vallis: \S+ \d+m\d+s$", Clock.OverlayString());
        }
    }
}
