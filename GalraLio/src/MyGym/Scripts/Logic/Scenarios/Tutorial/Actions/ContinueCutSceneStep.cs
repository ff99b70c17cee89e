/*
 * Resumes a cut scene already in the scene, found by SceneId, and finishes once it reports that it
 * stopped.
 */
using System.Linq;
using HutongGames.PlayMaker;
using GalraLio.MyGym.Logic.Tutorial.CutScenes;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class ContinueCutSceneStep : TutorialStep
    {
        public FsmString SceneId;
        
        private CutScene cutScene;

        public override void OnEnter()
        {
            base.OnEnter();

            // First throws if no loaded CutScene has this id.
            cutScene = UnityEngine.Object.FindObjectsOfType<CutScene>().First(scene => scene.Id == SceneId.Value);

            cutScene.ContinueScene();
            cutScene.CutSceneStopped += OnCutSceneStopped;
        }
        
        private void OnCutSceneStopped()
        {
            // Unsubscribes first so the handler runs once per entry.
            cutScene.CutSceneStopped -= OnCutSceneStopped;
            
            Finish();
        }
    }
}
