/*
 * On its first update, repairs the equipment behind the equip GameObject, optionally selects it,
 * and finishes. The GameObject must carry an IEquipmentActor whose equipmentInfo is an Equipment,
 * otherwise the cast throws.
 */
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using HutongGames.PlayMaker;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.View.Actors;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
	public class RepairEquipmentStep : TutorialStep
	{
		public FsmGameObject equip;

		public bool SelectAfterRepair;

		[Inject]
		public IEquipmentManager EquipmentManager { get; set; }

		public override void OnUpdate()
		{
			base.OnUpdate();
			IEquipmentActor component = this.equip.Value.GetComponent<IEquipmentActor>();
			ItemPrice itemPrice = new ItemPrice();
			// The price passed to the repair carries a single Wrench entry built with 0.
			itemPrice.Resources.Add(new Resource(new Wrench(), 0));
			Equipment equipment = (Equipment)component.equipmentInfo;
			equipment.RepairEquipmentRequest(itemPrice, 0, 0f, true);
			if (this.SelectAfterRepair)
			{
				this.EquipmentManager.SelectEquipmentRequest(equipment.id);
			}
			base.Finish();
		}
	}
}
