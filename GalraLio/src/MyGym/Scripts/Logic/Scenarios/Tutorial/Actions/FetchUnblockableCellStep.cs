/*
 * Stores the object of the first UnblockableCell found in the scene into Result and finishes at
 * once, without waiting for one to appear.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.View.Rooms.BlockGridRoom;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{

    public class FetchUnblockableCellStep : TutorialStep
    {
        public FsmGameObject Result;

        public override void OnEnter()
        {
            base.OnEnter();
            
                Result.Value = UnityEngine.Object.FindObjectOfType<UnblockableCell>().gameObject;
            Finish();
        }
    }
}
