/*
 * Downloads the game's world state from Settings.WorldStateUrl and deserializes only
 * SyndicateMissions, each with a tag and an expiry. The nested classes mirror the JSON shape
 * {"$date": {"$numberLong": n}}. Fetch throws on a non-success status, and the HttpClient is
 * disposed after parsing.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;

namespace WarframeClock
{
	[DataContract]
	public class WorldState
	{
		/// <summary>
		/// Only this member is read; other JSON fields are ignored by the serializer.
		/// </summary>
		[DataMember(Name = "SyndicateMissions")]
		public List<WorldStateSyndicateMission> SyndicateMissions;

		// Class method

		public static async Task<WorldState> Fetch()
		{
			// Start HTTP client
			using (var httpClient = new HttpClient())
			{
				// Start request
				var response = await httpClient.GetAsync(Settings.WorldStateUrl);

				// Verify response
				if (!response.IsSuccessStatusCode)
					throw new System.Exception("WorldState: Could not fetch worldState.php");

				// Download content
				var responseStream = await response.Content.ReadAsStreamAsync();

				// Parse JSON
				return (WorldState)new DataContractJsonSerializer(typeof(WorldState)).ReadObject(responseStream);
			}
		}

		// Classes

		/// <summary>
		/// The following is only a subset of the WorldState data structure.
		/// </summary>
		[DataContract]
		public class WorldStateSyndicateMission
		{
			[DataMember(Name = "Tag")]
			public string Tag { get; set; }

			[DataMember(Name = "Expiry")]
			public WorldStateDate Expiry { get; set; }
		}

		[DataContract]
		public class WorldStateDate
		{
			/// <summary>
			/// The JSON key names start with "$", so DataMember names map them onto plain C#
			/// properties.
			/// </summary>
			[DataMember(Name = "$date")]
			public WorldStateNumberLong Date { get; set; }
		}

		[DataContract]
		public class WorldStateNumberLong
		{
			[DataMember(Name = "$numberLong")]
			public long NumberLong { get; set; }
		}
	}
}
