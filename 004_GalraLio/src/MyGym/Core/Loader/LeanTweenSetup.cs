using System;
using System.Reflection;
using UnityEngine;

namespace GalraLio.MyGym.Core.Loader
{
    public class LeanTweenSetup : MonoBehaviour
    {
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
            {
                Debug.LogWarningFormat("LeanTween stats: {0}/{1}.", tweensRunning, LeanTween.maxSimulataneousTweens);
            }
            Type typeFromHandle = typeof(LeanTween);
            if (typeFromHandle == null)
            {
                return;
            }
            FieldInfo field = typeFromHandle.GetField("tweens", BindingFlags.Static | BindingFlags.NonPublic);
            if (field == null)
            {
                return;
            }
            LTDescr[] array = (LTDescr[])field.GetValue(null);
            if (array == null)
            {
                return;
            }
            for (int i = 0; i <= LeanTween.maxSearch; i++)
            {
                if (array[i].toggle)
                {
                    LTDescr ltdescr = array[i];
                    string arg;
                    if (ltdescr.trans != null)
                    {
                        arg = ltdescr.trans.GetScenePath();
                    }
                    else
                    {
                        arg = ((ltdescr.rectTransform != null) ? ltdescr.rectTransform.GetScenePath() : "<null>");
                    }
                    Debug.LogWarningFormat("LeanTween running: [{0}]: {1}", i, arg);
                }
            }
        }

        [SerializeField]
        protected int leanTweenMaxTweens = 500;
    }
}
