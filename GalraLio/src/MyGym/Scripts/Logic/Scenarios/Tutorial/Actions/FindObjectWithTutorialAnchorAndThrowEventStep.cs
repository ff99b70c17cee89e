/*
 * Polls each update for a TutorialAnchor of the chosen Type; when one is found, stores its object
 * in Result and sends FinishEvent instead of finishing, so the FSM's transition picks the next
 * state.
 */
using System.Linq;
using HutongGames.PlayMaker;
using GalraLio.MyGym.Logic.Tutorial.Anchors;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class FindObjectWithTutorialAnchorAndThrowEventStep : TutorialStep
    {
        public TutorialAnchorType Type;
        public FsmGameObject Result;
        public FsmEvent FinishEvent;

        public override void OnUpdate()
        {
            base.OnUpdate();

            TutorialAnchor foundAnchor = UnityEngine.Object.FindObjectsOfType<TutorialAnchor>()
                .FirstOrDefault(anchor => anchor.Type == Type);

            if (foundAnchor != null)
            {
                Result.Value = foundAnchor.gameObject;
                Fsm.Event(FinishEvent);
            }
        }
    }
}
