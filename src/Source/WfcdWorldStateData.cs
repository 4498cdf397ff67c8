using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text.RegularExpressions;

namespace WarframeClock
{
	/// <summary>
	/// Provides access to WFCD's WorldState data from local JSON files.
	/// 
	/// Requires: solNodes.json.
	/// </summary>
	public static class WfcdWorldStateData
	{
		/// <summary>
		/// Keys are solNode tags. An unknown tag makes GetSolNode throw KeyNotFoundException.
		/// </summary>
		private static readonly Dictionary<string, SolNode> SolNodes;

		/// <summary>
		/// The table is parsed once from the embedded resource. The simple dictionary format maps
		/// JSON object keys straight to dictionary keys.
		/// </summary>
		static WfcdWorldStateData()
		{
			var settings = new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true };
			var serializer = new DataContractJsonSerializer(typeof(Dictionary<string, SolNode>), settings);
			using (var stream = new MemoryStream(Properties.Resources.solNodes))
				SolNodes = (Dictionary<string, SolNode>)serializer.ReadObject(stream);
		}

		/// <summary>
		/// A solNode can be anywhere a mission can take place. Use this function to get information about a node's location, faction, or mission type, where applicable.
		/// </summary>
		/// <remarks>
		/// Used in standard-alerts, nightmare-alerts, baro-void, void-trader and possibly other states.
		/// </remarks>
		/// <param name="solNodeName">A solNode tag as found in the WorldState.</param>
		/// <returns>A <see cref="SolNode"/> object with the requested information.</returns>
		public static SolNode GetSolNode(string solNodeName) => SolNodes[solNodeName];

		/// <summary>
		/// Gets a solNode object from a planet and mission name.
		/// </summary>
		/// <param name="planet">A planet in the solar system, e.g. "Earth"</param>
		/// <param name="nodeName">A name for a node located on the specified planet, e.g. "Tycho"</param>
		public static SolNode GetSolNodeByName(string planet, string nodeName)
			=> SolNodes.Values.First(n => n.Location == nodeName + " (" + planet + ")");

		/// <summary>
		/// GetSolNodeByName throws when nothing matches and returns the first match on duplicates.
		/// </summary>
		[DataContract]
		public class SolNode
		{
			/// <summary>
			/// Gets the name of the solar system's location, e.g. "Cerberus (Pluto)"
			/// </summary>
			[DataMember(Name = "value")]
			public string Location { get; private set; }

			/// <summary>
			/// "Cerberus (Pluto)" becomes "Pluto/Cerberus". Text without the "name (planet)" shape
			/// is returned unchanged, and a null Location throws.
			/// </summary>
			public string LocationCompact => Regex.Replace(Location, @"^(.+) \((.+)\)$", @"$2/$1");

			/// <summary>
			/// Gets the name of the controlling faction at the solar system's location.
			/// </summary>
			[DataMember(Name = "enemy")]
			public string Faction { get; private set; }

			/// <summary>
			/// Gets the mission type that typically takes place at the solar system's location.
			/// </summary>
			[DataMember(Name = "type")]
			public string MissionType { get; private set; }

			/// <summary>
			/// The private constructor blocks outside construction. The serializer fills the
			/// private setters without calling it.
			/// </summary>
			private SolNode() {}
		}
	}
}
