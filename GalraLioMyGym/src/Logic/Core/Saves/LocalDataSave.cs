/*
 * JSON model for the client and profile identifiers, serialized by Newtonsoft under the names
 * ClientId and ProfileId.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalraLio.MyGym.Logic.Core.Saves
{
    public class LocalDataSave
    {
	    [UsedImplicitly]
	    [JsonProperty("ClientId")]
	    public string ClientId { get; set; }

	    [UsedImplicitly]
	    [JsonProperty("ProfileId")]
	    public string ProfileId { get; set; }
    }
}
