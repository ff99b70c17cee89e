/*
 * Sport shop state: only shopResources is serialized (OptIn), while the trainer and consumable
 * lists are read from DataTables.instance on each access.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Data.Sport
{
    [JsonObject(MemberSerialization.OptIn)]
    public class SportShopData
    {
        [JsonProperty]
        public SportShopResourceLogic[] shopResources = new SportShopResourceLogic[0];

        public SportEquipConfig[] trainersItems
        {
            get { return DataTables.instance.sportEquipment; }
        }

        public SportResourceConfig[] consumablesItems
        {
            get { return DataTables.instance.sportResources; }
        }
    }
}
