/*
 * Plain JSON shape of the file written by FileLocalDataSaver, with property names fixed
 * explicitly.
 */
namespace GalraLio.MyGym.Logic.Core.Saves
{
    public class LocalDataSave
    {
        [Newtonsoft.Json.JsonProperty("ClientId")]
        public string ClientId { get; set; }
        
        [Newtonsoft.Json.JsonProperty("ProfileId")]
        public string ProfileId { get; set; }
    }
}
