/*
 * Holds the saved list of person data and a sportsmen storage level, stored under the component
 * name Characters.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using GalraLio.MyGym.Data.Person;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent("Characters")]
    public class CharactersSaveModel : IComponentSave
    {
        [JsonProperty("personsData")] 
        public List<PersonData> PersonsData { get; set; }

        [JsonProperty("sportsmenStorageLevel")]
        public int SportsmenStorageLevel { get; set; }
    }
}
