/*
 * Sizes LeanTween's tween pool on Awake from a field set in the inspector. It also offers a static
 * dump that warns with the running count and logs the scene path of each toggled slot, which it
 * reads from LeanTween's non-public static tweens array through reflection.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace GalraLio.MyGym.Core.Loader
{
    public class LeanTweenSetup : MonoBehaviour
    {
        private void Awake()
        {
            // A zero or negative value skips the init call here.
            if (leanTweenMaxTweens > 0)
            {
                LeanTween.init(leanTweenMaxTweens);
            }
        }

        public static void DumpLeanTweenStats()
        {
            int tweensRunning = LeanTween.tweensRunning;
            // The count warning is conditional, but the slot scan below runs regardless.
            if (tweensRunning > 0)
            {
                Debug.LogWarningFormat("LeanTween stats: {0}/{1}.", tweensRunning, LeanTween.maxSimulataneousTweens);
            }
            Type leanTweenType = typeof(LeanTween);
            if (leanTweenType == null)
            {
                return;
            }
            // If the field is missing, only the count warning is emitted.
            FieldInfo field = leanTweenType.GetField("tweens", BindingFlags.Static | BindingFlags.NonPublic);
            if (field == null)
            {
                return;
            }
            LTDescr[] tweens = (LTDescr[])field.GetValue(null);
            if (tweens == null)
            {
                return;
            }
            // The bound is inclusive, so indices 0 through maxSearch are all checked.
            for (int i = 0; i <= LeanTween.maxSearch; i++)
            {
                if (tweens[i].toggle)
                {
                    LTDescr tween = tweens[i];
                    string path;
                    // Uses the Transform first, then the RectTransform, and otherwise the literal
                    // <null>.
                    if (tween.trans != null)
                    {
                        path = tween.trans.GetScenePath();
                    }
                    else
                    {
                        path = ((tween.rectTransform != null) ? tween.rectTransform.GetScenePath() : "<null>");
                    }
                    Debug.LogWarningFormat("LeanTween running: [{0}]: {1}", i, path);
                }
            }
        }

        [SerializeField]
        protected int leanTweenMaxTweens = 500;
    }
}
