/*
 * Save component "TutorialSave". It lists finished tutorial strings under "finishedTutorials" and
 * starts empty.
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
