/*
 * Base class for PlayMaker state actions that need injection: on entering the state it finds the
 * object named "Game Context" and injects this action through that object's binder.
 */
using System;
using HutongGames.PlayMaker;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.PlayMaker
{
    public class InjectableFsmStateAction : FsmStateAction
    {
        public override void OnEnter()
        {
            var go = GameObject.Find("Game Context");
            var gameContextView = go.GetComponent<IBinderProvider>();

            // Throws and stops entry when that object has no IBinderProvider component.
            if (gameContextView == null)
            {
                throw new Exception("Can not find Game Context for performing bindings");
            }
            
            gameContextView.Binder.injector.Inject(this, false);
        }
    }
}
