/*
 * Tutorial step that puts a clickable overhead icon with a jumping timer above the person in
 * Person and finishes at once. SetReadyToSkipOverhead builds the icon holder from the prefab and
 * applies character overhead data in the Timer state. It then wires the icon's click to a
 * character selection request for that person. The holder is kept in a field so OnExit can destroy
 * the icon's GameObject when the state exits.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.OverheadUI.Components;
using GalraLio.MyGym.View.UI.OverheadUI.Data;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class SendSkipReadyEventStep : TutorialStep
    {
        public AnimatedActionIcon characterOverheadFadingIconPrefab;
        public FsmGameObject Person;
        
        private OverheadIconInstanceHolder<AnimatedActionIcon> characterOverheadIcon;
        
        [Inject]
        public IPersonManager PersonManager { get; set; }
        
        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();
            SetReadyToSkipOverhead(Person.Value.GetComponent<ICharacterActor>());
            Finish();
        }

        private void SetReadyToSkipOverhead(ICharacterActor actor)
        {
            // The id is copied to a local so the click handler captures only the id, not the
            // actor.
            var personId = actor.id;
            
            characterOverheadIcon = new OverheadIconInstanceHolder<AnimatedActionIcon>(characterOverheadFadingIconPrefab);
            var data = new OverheadUIDataCharacter
            {
                state = OverheadUIDataCharacter.State.Timer,
            };
            data.ApplyData(characterOverheadIcon.instance);
            characterOverheadIcon.instance.animationType = AnimatedActionIcon.AnimationType.JumpingTimer;
            // Clearing existing listeners first leaves the selection request as the only click
            // handler on this instance.
            characterOverheadIcon.instance.onClick.RemoveAllListeners();
            characterOverheadIcon.instance.onClick.AddListener(() =>
            {
                PersonManager.SelectCharacterRequest(personId);
            });
            
            characterOverheadIcon.icon.FrontIcon = true;
            actor.SetOverheadUIIcon(characterOverheadIcon, true);
        }

        public override void OnExit()
        {
            base.OnExit();
            // Only the instance's GameObject is destroyed here; the holder field still references
            // it afterwards.
            UnityEngine.Object.Destroy(characterOverheadIcon.instance.gameObject);
        }
    }
}
