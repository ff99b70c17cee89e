/*
 * Each update, looks for the FriendView with the smallest world x and, once one exists, stores its
 * object in Result and sends FinishEvent; it never calls Finish itself.
 */
using System.Linq;
using HutongGames.PlayMaker;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions;
using GalraLio.MyGym.View.UI.Windows.Friends;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class FetchLinaRectStep : TutorialStep
    {
        public FsmGameObject Result;
        public FsmEvent FinishEvent;
        
        public override void OnUpdate()
        {
            base.OnUpdate();

            RectTransform result = GetLinaRect();

            if (result != null)
            {
                Result.Value = result.gameObject;
                Fsm.Event(FinishEvent);
            }
        }

        private RectTransform GetLinaRect()
        {
            // With no FriendView, FirstOrDefault yields null and the step tries again next update.
            return UnityEngine.Object.FindObjectsOfType<FriendView>()? 
                .OrderBy(view => view.transform.position.x)
                .FirstOrDefault()?
                .GetComponent<RectTransform>();
        }
    }
}
