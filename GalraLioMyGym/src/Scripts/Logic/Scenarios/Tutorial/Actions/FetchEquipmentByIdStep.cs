/*
 * Polls each update for equipment whose estate type id equals Id. It stores that equipment's scene
 * actor GameObject in equip, optionally selects it, and finishes. If no actor exists yet, the step
 * retries on later frames.
 */
using GalraLio.MyGym.Logic.Estate.Facade;
using HutongGames.PlayMaker;
using GalraLio.MyGym.View.Actors;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
	/// <summary>
	/// Получить объект оборудования клееза по идентификатору типа.
	/// </summary>
	public class FetchEquipmentByIdStep : TutorialStep
	{
		public FsmInt Id;

		public FsmGameObject equip;

		public bool SelectAfterFetch;

		[Inject]
		public IEquipmentManager EquipmentManager { get; set; }

		public override void OnUpdate()
		{
			base.OnUpdate();
			foreach (GalraLio.MyGym.Logic.Estate.Equipment current in this.EquipmentManager.Equipments.Values)
			{
				if (current.estateType.id == this.Id.Value)
				{
					// When the actor is not available, the null-conditional stores null and the
					// loop continues to the next match.
					GameObject gameObject = Presenter.equipmentInteractionProvider.GetEquipmentActor(current.id)?.gameObject;
					this.equip.Value = gameObject;
					if (this.equip.Value != null)
					{
						if (this.SelectAfterFetch)
						{
							this.EquipmentManager.SelectEquipmentRequest(current.id);
						}
						base.Finish();
						break;
					}
				}
			}
		}
	}
}
