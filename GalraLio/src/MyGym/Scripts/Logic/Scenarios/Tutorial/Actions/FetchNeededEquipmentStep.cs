/*
 * Finds equipment the character's visitor quest can use and stores its actor's object in equip,
 * then finishes. The character must be a visitor; the first usable equipment in the manager's
 * collection wins.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.View.Actors;
using GalraLio.Utils;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
		public class FetchNeededEquipmentStep : TutorialStep
		{
				[Inject]
				public IEquipmentManager EquipmentManager { get; set; }

				public FsmGameObject character;
				public FsmGameObject equip;

				public override void OnEnter()
				{
						base.OnEnter();

						Equipment equipment = GetTargetEquip();

						// GetTargetEquip returns null when the visitor can use no equipment, and
						// the step then finishes without a target.
						if (equipment == null)
						{
								Finish();
								return;
						}
						IEquipmentActor actor = Presenter.equipmentInteractionProvider.GetEquipmentActor(equipment.id);
						equip.Value = actor.gameObject;

						Finish();
				}

				private Equipment GetTargetEquip()
				{
						// The cast fails if the character's person info is not a PersonVisitor.
						PersonVisitor visitor = (PersonVisitor) character.Value.GetComponent<ICharacterActor>().personInfo;
						
						foreach (Equipment equip in EquipmentManager.equipment.Values)
						{
								// Returns on the first match, checking each with a count of 1.
								if (visitor.visitorQuest.CanUseEquipment(equip.estateType, 1))
								{
									return equip;
								}
						}

						return null;
				}
		}
}
