using System;
using System.Net.Http;

namespace WarframeClock
{
	public static class Clock
	{
		public static long? CetusExpiry  { get; set; }
		/// <summary>
		/// Generate a human-readable expiry string for Plains of Eidolon
		/// </summary>
		/// <returns>Human-readable expiry string</returns>
		public static String CetusExpiryString()
		{
			double utc = GetCurrentTime();

			double cycle = 8998.8748; // seconds, 2hrs 29mins 58.8748s
			// Day fills the first two thirds of the cycle, about 5999.25 s, and night the
			// remaining 2999.62 s.
			double dayPeriod = cycle * 2.0 / 3.0;

			// CetusExpiry is in milliseconds. Subtracting one cycle makes it a cycle start, and
			// the next line moves it to the latest start at or before now.
			double expiry = (CetusExpiry ?? 1548159123053L)/ 1000.0 - cycle;
			expiry += Math.Floor((utc - expiry) / cycle) * cycle;

			if (utc < expiry + dayPeriod) return "Plains: ☀ " + GetReadableTimeSpan(expiry + dayPeriod - utc);
			return "Plains: 🌙 " + GetReadableTimeSpan(expiry + cycle - utc);
		}

		/// <summary>
		/// Generate a human-readable expiry string for Orb Vallis
		/// </summary>
		/// <returns>Human-readable expiry string</returns>
		public static String VallisExpiryString()
		{
			double utc = GetCurrentTime();

			double expiry = 1548148830;
			// Each 1600 s cycle changes at 467, 800 and 1200 seconds past its start.
			expiry += Math.Floor((utc - expiry) / 1600) * 1600;

			if (utc - expiry < 467) return "Vallis: ❄\uFE0F[→☁] " + GetReadableTimeSpan(expiry + 467 - utc);
			if (utc - expiry < 800) return "Vallis: ☁[→☀\uFE0F] " + GetReadableTimeSpan(expiry + 800 - utc);
			if (utc - expiry < 1200) return "Vallis: ☀\uFE0F[→☁] " + GetReadableTimeSpan(expiry + 1200 - utc);
			return "Vallis: ☁[→❄\uFE0F] " + GetReadableTimeSpan(expiry + 1600 - utc);
		}

		public static String OverlayString()
		{
			return CetusExpiryString() + "  " + VallisExpiryString();
		}

		/// <summary>
		/// Gets the current time at UTC in seconds.
		/// </summary>
		private static double GetCurrentTime()
		{
			return (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds / 1000.0;
		}

		/// <summary>
		/// Takes in a timespan and returns it as a human-readable string.
		/// </summary>
		/// <param name="span">The timespan, in seconds</param>
		private static string GetReadableTimeSpan(double span)
		{
			// Minutes are not wrapped into hours, so 5999 s gives "99m59s".
			return string.Format("{0}m{1}s", Math.Floor(span / 60.0), Math.Floor(span % 60.0));
		}
	}
}
