/*
 * Represents an equipment shop entry that records the trainer-level requirement of its estate
 * type. It decides its lock from the player's level and the gym's space, asking the injected
 * equipment manager whether the item can be bought. EquipmentManager must therefore be injected
 * before GetLock is called for a known estate type.
 */
using UnityEngine;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.DataProcessing.CSV;

using GalraLio.MyGym.Core.Model.DI;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.Logic.Session;
using GalraLio.MyGym.View.UI.Windows.Locks;
using SessionProfilesExtension = GalraLio.MyGym.Logic.Session.SessionProfilesExtension;

namespace GalraLio.MyGym.Logic.Shop.Items
{
	public class EquipShopItem : EstateShopItem
	{
		#region Fields

		[Inject]
		public IEquipmentManager EquipmentManager { get; set; }

		#endregion

		public EquipShopItem() : base()
		{
		}


		public override ShopItemType Type { get { return ShopItemType.Equip; } }
		public override string Category { get { return "Equipment"; } }

		public int TrainerLevel
		{
			get;
			protected set;
		}

		#region Public Methods

		public static EquipShopItem Prepare(DataRow row)
		{
			EquipShopItem item = PrepareEquipDecor<EquipShopItem>(row);
			item.TrainerLevel = DataTables.instance.estateTypes[item.Id].trainerLevelRequirement;
			
			return item;
		}

		/// <summary>
		/// The checks run in order, so a level shortfall wins: with Cost.level 10 and player level
		/// 7, LevelLock(10) is returned even when the gym is also too small.
		/// </summary>
		public override Lock GetLock()
		{
			if (Cost.level > PlayerProfile.level)
			{
				return new LevelLock(Cost.level);
			}

			int square = NeededSize();
			if (square > 0)
			{
				return new GymSizeLock(square);
			}

			return new NoLock();
		}
		#endregion
		/// <summary>
		/// Returns 0 (no lock) when the id has no estate type or the manager allows the purchase;
		/// otherwise it returns the area the manager reports as needed, and only a positive area
		/// produces a GymSizeLock.
		/// </summary>
		private int NeededSize () {
			EstateType type;
			if (DataTables.instance.estateTypes.TryGetValue(Id, out type)) {
				if (!EquipmentManager.IsCanBuyThis (Id)) {
					return EquipmentManager.SquareNeedForThis(Id);
				}
			}
			return 0;
		}
	}
}
