/*
 * Centers the camera on club equipment matching the injected shop item. It asks for an available
 * locked static slot of that item's id in the club and maps that slot to the equipment placed
 * there. It then finds the equipment's actor through the scene presenter and centers on its
 * position. If no slot or no actor is found, it stops without moving the camera.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.Presentation.Base;
using UnityEngine;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Data.Estate.Static;

namespace GalraLio.MyGym.Core.Strange.Commands.Technical
{
	public class CenterCameraOnSportEquip : Command
	{
		[Inject] public IEquipmentManager EquipmentManager { get; set; }
		[Inject] public EstateShopItem Data { get; set; }
		public override void Execute()
		{
            StaticEquipmentID? foundEquipmentID = EquipmentManager.FindAvailableLockedStaticEquipment(RoomType.Club, Data.Id);
            
			if(foundEquipmentID == null)
			{
				return;
			}
			var equipmentID = EquipmentManager.FindStaticEquipmentInRoom(foundEquipmentID.Value);
			var tutorialProvider = Object.FindObjectOfType<BasePresenter>().equipmentInteractionProvider;
			var equipActor = tutorialProvider.GetEquipmentActor(equipmentID);

			if (equipActor != null)
			{
				CameraController.instance.CenterCameraOn(equipActor.gameObject.transform.position);
			}
		}
	}
}
