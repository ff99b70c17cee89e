using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;

namespace GalraLio.MyGym.Logic.Shop.Items
{
    /// <summary>Base for estate items: equipment and decorations.</summary>
    public abstract class EstateShopItem : ShopItem
    {
        /// <summary>Gets mesh prefab.</summary>
        public string MeshPrefab { get; protected set; }

        /// <summary>Gets estate.</summary>
        public EstateType Estate { get; protected set; }

        /// <summary>
        /// Builds a shop entry of type T from one shop config row; the row id must also be a key in
        /// the estate types table.
        /// </summary>
        protected static T PrepareEquipDecor<T>(EquipDecorShopConfig row)
            where T : EstateShopItem, new()
        {
            return new T
            {
                Id = row.Id,
                Name = Loc.Get(row.Name ?? string.Empty),
                Price = new ItemPrice(row.PriceConfig),
                MeshPrefab = row.Mesh,
                Estate = DataTables.instance.estateTypes[row.Id]
            };
        }
    }
}
