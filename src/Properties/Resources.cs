using System.Drawing;
using System.IO;

namespace WarframeClock.Properties
{
	/// <summary>
	/// Resources embedded in the executable (see WarframeClock.csproj).
	/// </summary>
	internal static class Resources
	{
		/// <summary>
		/// The tray icon: a blank placeholder until the program's art is added.
		/// </summary>
		internal static Icon TrayIcon => new Icon(Open("TrayIcon.ico"));

		/// <summary>
		/// WFCD's solNodes.json, from the npm package warframe-worldstate-data.
		/// </summary>
		internal static byte[] solNodes
		{
			get
			{
				using (var stream = Open("solNodes.json"))
				using (var bytes = new MemoryStream())
				{
					stream.CopyTo(bytes);
					return bytes.ToArray();
				}
			}
		}

		private static Stream Open(string name) => typeof(Resources).Assembly.GetManifestResourceStream("WarframeClock.Properties." + name);
	}
}
