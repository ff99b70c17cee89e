/*
 * Reactivates the GameObject held in Obj and finishes. Obj must already hold a reference, such as
 * HideOverheadIconsStep's Result.
 */
using HutongGames.PlayMaker;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.UI
{
    /// <summary>
    /// Показать оверхед иконки.
    /// </summary>
    public class ShowOverheadIconsStep : TutorialStep
    {
        public FsmGameObject Obj;

        public override void OnEnter()
        {
            base.OnEnter();
            this.Obj.Value.SetActive(true);
            this.Finish();
        }
    }
}
