/*
 * Lets code that has no MonoBehaviour of its own hook into Unity's frame loop. Actions passed to
 * PerformOnUpdate or PerformOnLateUpdate run every frame, in the order they were added, from this
 * component's Update or LateUpdate until StopAction removes them. DelayedInvoke runs a one-off
 * action through a coroutine hosted on this component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using strange.extensions.context.impl;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange
{
    /// <summary>
    /// Service which allows start coroutines from game logic and objects
    /// that have not global access to Mono behaviour
    /// </summary>
    public class CoroutinerContextView : ContextView, ICoroutineProvider
    {
        private readonly List<Action> updateActions     =  new List<Action>();
        private readonly List<Action> lateUpdateActions =  new List<Action>();

        public void PerformOnUpdate(Action routine)
        {
            updateActions.Add(routine);
        }

        public void PerformOnLateUpdate(Action routine)
        {
            lateUpdateActions.Add(routine);
        }

        /// <summary>
        /// Removes only the first matching delegate from each list, so an action added twice keeps
        /// running once per frame after a single call.
        /// </summary>
        public void StopAction(Action action)
        {
            updateActions.Remove(action);
            lateUpdateActions.Remove(action);
        }

        public void DelayedInvoke(Action action, float delay = 0.0f)
        {
            StartCoroutine(DelayedInvokeCoroutine(action, delay));
        }

        [UsedImplicitly]
        public void Update()
        {
            foreach (var action in updateActions)
            {
                action.Invoke();
            }
        }

        [UsedImplicitly]
        public void LateUpdate()
        {
            foreach (var action in lateUpdateActions)
            {
                action.Invoke();
            }
        }

        /// <summary>
        /// When the delay is zero or negative, the action still waits one frame, so it never runs
        /// inside the DelayedInvoke call; a null action is skipped.
        /// </summary>
        private IEnumerator DelayedInvokeCoroutine(Action action, float delay)
        {
            if (delay > 0.0f)
                yield return new WaitForSeconds(delay);
            else
                yield return null;

            action?.Invoke();
        }
    }
}
