/*
 * JSON-bound flag for whether ad eCPM values are sent to Firebase.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data {
	
	[JsonObject]
	public class TechnicalSettings {
		[JsonProperty("sendAdECPMToFirebase")]
		public bool SendAdEcpmToFirebase { get; set; }
	}
}
