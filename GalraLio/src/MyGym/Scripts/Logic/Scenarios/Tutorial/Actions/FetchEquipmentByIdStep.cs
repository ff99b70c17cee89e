/*
 * Polls each update for equipment whose type id equals Id, stores the first one that has a view
 * actor into equip, optionally selects it, and finishes. Equipment without an actor yet is
 * skipped, so the step keeps waiting until one is shown.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions;
using GalraLio.MyGym.View.Actors;
using GalraLio.Utils;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class FetchEquipmentByIdStep : TutorialStep
    {
        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }
        
        public FsmInt Id;
        public FsmGameObject equip;
        public bool SelectAfterFetch;

		public override void OnUpdate()
		{
			base.OnUpdate();

			foreach (Equipment equipment in EquipmentManager.equipment.Values)
			{
				if (equipment.estateType.id == Id.Value)
				{
					IEquipmentActor actor = Presenter.equipmentInteractionProvider.GetEquipmentActor(equipment.id);
					// A missing actor leaves equip null and the search moves on.
					equip.Value = actor?.gameObject;
					if (equip.Value != null)
					{
						if (SelectAfterFetch)
						{
							EquipmentManager.SelectEquipmentRequest(equipment.id);
						}

						Finish();
						return;
					}
				}
			}

		}
	}
}
