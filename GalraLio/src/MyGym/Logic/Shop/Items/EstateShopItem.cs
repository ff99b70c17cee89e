/*
 * Base for shop items tied to an estate type, with a helper that builds such an item from a CSV
 * data row.
 */
namespace GalraLio.MyGym.Logic.Shop.Items
{
    using GalraLio.MyGym.Data;
    using GalraLio.MyGym.Data.Estate;
    using GalraLio.MyGym.DataProcessing.CSV;

    /// <summary>Base for estate items e.g. decorations.</summary>
    public abstract class EstateShopItem : ShopItem
    {
        protected EstateShopItem()
            : base()
        {
        }

        /// <summary>Gets mesh prefab.</summary>
        public string MeshPrefab { get; protected set; }

        /// <summary>Gets estate.</summary>
        public EstateType Estate { get; protected set; }

        protected static T PrepareEquipDecor<T>(DataRow row)
            where T : EstateShopItem, new()
        {
            // A missing level column yields -1, so the level falls back to the requirement of the
            // estate type keyed by the same row id. For example, a row without a level for an
            // estate type requiring 5 is priced at level 5.
            int level = row.GetInt("level", -1);
            if (level == -1)
            {
                level = DataTables.instance.estateTypes[row.id].levelRequirement;
            }

            T equipDecor = new T();
            equipDecor.Id = row.id;
            equipDecor.Name = Loc.Get(row.GetString("name", string.Empty));
            // A missing price column gives a price of -1.
            equipDecor.Cost = new Cost(row.GetString("price_type", string.Empty), row.GetInt("price", -1), level);
            equipDecor.MeshPrefab = row.GetString("mesh_prefab", string.Empty);
            equipDecor.Estate = DataTables.instance.estateTypes[row.id];
            return equipDecor;
        }
    }
}
