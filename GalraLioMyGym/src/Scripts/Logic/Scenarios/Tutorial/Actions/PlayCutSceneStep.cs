/*
 * Tutorial step that runs the cut scene named by SceneId and finishes only when that cut scene
 * raises CutSceneStopped.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Logic.Scenarios.CutScenes;
using GalraLio.MyGym.Logic.Tutorial.CutScenes;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class PlayCutSceneStep : TutorialStep
    {
        private CutScene cutScene;

        public FsmString SceneId;
        [Inject]
        public CutScenesDirector CutScenesDirector { get; set; }
        
        public override void OnEnter()
        {
            base.OnEnter();
            cutScene = CutScenesDirector.Run(SceneId.Value);
            cutScene.CutSceneStopped += OnCutSceneStopped;
        }

        private void OnCutSceneStopped()
        {
            // Detaching before Finish means a later stop of the same cut scene no longer reaches
            // this step.
            cutScene.CutSceneStopped -= OnCutSceneStopped;
            Finish();
        }
    }
}
