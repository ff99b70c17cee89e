/*
 * HideOverheadIconsStep deactivates the _OverheadUIHUD object and stores it in Result, because
 * GameObject.Find does not return inactive objects. ShowOverheadIconsStep later reactivates the
 * object passed in Obj.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.UI
{
    public class HideOverheadIconsStep : TutorialStep
    {
        public FsmGameObject Result;

        public override void OnEnter()
        {
            base.OnEnter();
            GameObject go = GameObject.Find("_OverheadUIHUD");
            // The reference is saved before deactivation, since the object cannot be found by name
            // afterwards.
            Result.Value = go;
            go.SetActive(false);
            Finish();
        }
    }
    public class ShowOverheadIconsStep : TutorialStep
    {
        public FsmGameObject Obj;

        public override void OnEnter()
        {
            base.OnEnter();
            Obj.Value.SetActive(true);
            Finish();
        }
    }
}
