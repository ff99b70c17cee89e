/*
 * Resumes the cut scene whose Id equals SceneId and finishes the step once that scene raises
 * CutSceneStopped.
 */
using System.Linq;
using HutongGames.PlayMaker;
using GalraLio.MyGym.Logic.Tutorial.CutScenes;
using Object = UnityEngine.Object;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    /// <summary>
    /// [PlayMaker actions]
    /// </summary>
    public class ContinueCutSceneStep : TutorialStep
    {
        private CutScene cutScene;
        public FsmString SceneId;

        public override void OnEnter()
        {
            base.OnEnter();

            // Searches the active CutScene objects; First throws InvalidOperationException if none
            // has the id.
            cutScene = Object.FindObjectsOfType<CutScene>().First(scene => scene.Id == SceneId.Value);
            cutScene.ContinueScene();
            cutScene.CutSceneStopped += OnCutSceneStopped;
        }

        private void OnCutSceneStopped()
        {
            // Unsubscribes before finishing so this scene no longer notifies the step.
            cutScene.CutSceneStopped -= OnCutSceneStopped;
            Finish();
        }
    }
}
