/*
 * Save component tagged "Characters" whose two properties serialize through Newtonsoft.Json under
 * the names personsData and sportsmenStorageLevel.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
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
