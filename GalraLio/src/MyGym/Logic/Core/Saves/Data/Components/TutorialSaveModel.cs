/*
 * Stores the names of finished tutorials as strings, starting with an empty list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent("TutorialSave")]
    public class TutorialSaveModel : IComponentSave
    {
        [JsonProperty("finishedTutorials")] 
        public List<string> FinishedTutorials = new List<string>();
    }
}
