/*
 * Places a clickable jumping-timer icon over a character's head when the tutorial state is
 * entered, and destroys it when the state exits. OnEnter reads the character actor from the Person
 * FSM variable, builds the icon from the prefab and finishes at once, so the icon remains for as
 * long as the FSM stays in this state. Clicking the icon sends a selection request for that
 * character's id to the person manager. The icon holder is kept in a field so OnExit can find the
 * instance to destroy.
 */
using GalraLio.MyButtons;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.OverheadUI.Components;
using GalraLio.MyGym.View.UI.OverheadUI.Data;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class SendSkipReadyEventStep: TutorialStep
    {
        public GalraLio.MyGym.View.UI.OverheadUI.Components.AnimatedActionIcon characterOverheadFadingIconPrefab;
        public HutongGames.PlayMaker.FsmGameObject Person;

        [Inject]
        public IPersonManager PersonManager { get; set; }

        [Inject]
        public GalraLio.MyGym.Logic.Estate.IEquipmentManager EquipmentManager { get; set; }

        private OverheadIconInstanceHolder<GalraLio.MyGym.View.UI.OverheadUI.Components.AnimatedActionIcon> characterOverheadIcon;

        public override void OnEnter()
        {
            base.OnEnter();

            SetReadyToSkipOverhead(Person.Value
                .GetComponent<GalraLio.MyGym.View.Actors.ICharacterActor>());
            Finish();
        }

        private void SetReadyToSkipOverhead(GalraLio.MyGym.View.Actors.ICharacterActor actor)
        {
            // The id is copied into a local so the click handler uses this fixed number rather
            // than reading the actor later.
            int personId = actor.id;
            characterOverheadIcon =
                new GalraLio.MyGym.View.UI.OverheadUI.OverheadIconInstanceHolder<GalraLio.MyGym.View.UI.OverheadUI.Components.AnimatedActionIcon>(this.characterOverheadFadingIconPrefab, (MonoBehaviour)null, false);
            GalraLio.MyGym.View.UI.OverheadUI.Data.OverheadUIDataCharacter uiDataCharacter =
                new GalraLio.MyGym.View.UI.OverheadUI.Data.OverheadUIDataCharacter()
                {
                    state = OverheadUIDataCharacter.State.Timer
                };
            uiDataCharacter.ApplyData(characterOverheadIcon.instance);
            characterOverheadIcon.instance.animationType =
                GalraLio.MyGym.View.UI.OverheadUI.Components.AnimatedActionIcon.AnimationType.JumpingTimer;
            // Clearing first leaves the selection request as the only runtime listener on the
            // icon.
            characterOverheadIcon.instance.onClick.RemoveAllListeners();
            characterOverheadIcon.instance.onClick.AddListener((UnityEngine.Events.UnityAction) (() =>
            {
                PersonManager.SelectCharacterRequest(personId);
            }));
            // The icon is drawn in front before being handed to the actor.
            characterOverheadIcon.icon.FrontIcon = true;
            actor.SetOverheadUIIcon<AnimatedActionIcon>(characterOverheadIcon, true);
        }

        public override void OnExit()
        {
            base.OnExit();
            // Depends on OnEnter having created characterOverheadIcon. Destroying the instance's
            // game object removes the icon from above the character.
            Object.Destroy(characterOverheadIcon.instance.gameObject);
        }
    }
}
