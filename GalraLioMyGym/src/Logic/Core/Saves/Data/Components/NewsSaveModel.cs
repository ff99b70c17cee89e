/*
 * Save component "InGameNews" holding the news entries, null until assigned.
 */
using System.Collections.Generic;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent("InGameNews")]
    public class NewsSaveModel : IComponentSave
    {
        public List<NewsEntrySaveModel> News { get; set; }
    }
}
