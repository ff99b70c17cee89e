/*
 * Starts a cut scene by id through the director and finishes when that scene raises
 * CutSceneStopped, removing its handler first.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Logic.Scenarios.CutScenes;
using GalraLio.MyGym.Logic.Tutorial.CutScenes;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class PlayCutSceneStep : TutorialStep
    {
        [Inject]
        public CutScenesDirector CutScenesDirector { get; set; }
        
        public FsmString SceneId;

        private CutScene cutScene;
        
        public override void OnEnter()
        {
            base.OnEnter();
            
            cutScene = CutScenesDirector.Run(SceneId.Value);
            
            // Subscribed after Run has already called Play on the scene.
            cutScene.CutSceneStopped += OnCutSceneStopped;
        }

        private void OnCutSceneStopped()
        {
            cutScene.CutSceneStopped -= OnCutSceneStopped;

            Finish();
        }
    }
}
