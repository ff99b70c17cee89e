/*
 * Polls each update for a TutorialAnchor of the chosen Type and, once one exists, stores its
 * object in Result and finishes; with several matches, the first one returned is used.
 */
using System.Linq;
using HutongGames.PlayMaker;
using GalraLio.MyGym.Logic.Tutorial.Anchors;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class FindObjectWithTutorialAnchorStep : TutorialStep
    {
        public TutorialAnchorType Type;
        public FsmGameObject Result;

        public override void OnUpdate()
        {
            base.OnUpdate();

            TutorialAnchor foundAnchor = UnityEngine.Object.FindObjectsOfType<TutorialAnchor>()
                .FirstOrDefault(anchor => anchor.Type == Type);

            if (foundAnchor != null)
            {
                Result.Value = foundAnchor.gameObject;
                Finish();
            }
        }
    }
}
