/*
 * Starts LeanTween with a tween capacity set in the inspector when the component awakes, and
 * leaves LeanTween alone when that value is zero or negative. DumpLeanTweenStats logs how many
 * tweens are running out of the maximum. It then reads LeanTween's private static tweens array
 * through reflection and logs the scene path of each active tween.
 */
using System;
using System.Reflection;
using GalraLio;
using UnityEngine;

namespace GalraLio.MyGym.Core.Loader
{
    public class LeanTweenSetup : MonoBehaviour
    {
        [SerializeField]
        protected int leanTweenMaxTweens = 500;

        private void Awake()
        {
            if (leanTweenMaxTweens > 0)
            {
                LeanTween.init(leanTweenMaxTweens);
            }
        }

        public static void DumpLeanTweenStats()
        {
            int tweensRunning = LeanTween.tweensRunning;
            if (tweensRunning > 0)
                Debug.LogWarningFormat("LeanTween stats: {0}/{1}.", tweensRunning, LeanTween.maxSimulataneousTweens);

            Type leanTweenType = typeof(LeanTween);
            if (leanTweenType == null)
                return;

            // If the field is absent the method returns quietly, after the running count above has
            // already been logged.
            FieldInfo fi = leanTweenType.GetField("tweens", BindingFlags.NonPublic | BindingFlags.Static);
            if (fi == null)
                return;

            LTDescr[] tweens = (LTDescr[])fi.GetValue(null);
            if (tweens == null)
                return;

            // The bound includes maxSearch itself; only slots with toggle set are logged, named by
            // transform, else by rectTransform, else "<null>".
            for (int i = 0; i <= LeanTween.maxSearch; i++)
            {
                if (tweens[i].toggle)
                {
                    LTDescr curr = tweens[i];
                    string name = (curr.trans != null) ? curr.trans.GetScenePath() : 
                        (curr.rectTransform != null) ? curr.rectTransform.GetScenePath() : "<null>";
                    Debug.LogWarningFormat("LeanTween running: [{0}]: {1}", i, name);
                }
            }
        }
    }
}
