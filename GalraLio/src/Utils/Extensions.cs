/*
 * Unity extension helpers: DOTween fades and scale punches, a depth-first search for a child by
 * name, per-renderer colour overrides, a random pick from a Vector2 range, next-frame callbacks
 * and angle normalisation.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

namespace GalraLio.Utils
{
    public static class Extensions
    {
        public static Tweener FadeIn(this CanvasGroup cg, float duration)
        {
            cg.gameObject.SetActive(true);
            cg.alpha = 0f;
            
            return DOTween.To(() => cg.alpha, 
                value => cg.alpha = value, 1f, duration);
        }
        
        public static Tweener FadeOut(this CanvasGroup cg, float duration)
        {
            // Unlike FadeIn, which activates the object and zeroes alpha at call time, FadeOut
            // sets alpha to 1 only when its tween starts and deactivates the object when the tween
            // completes.
            return DOTween.To(() => cg.alpha, 
                value => cg.alpha = value, 0f, duration)
                .OnStart(() => cg.alpha = 1f)
                .OnComplete(() => cg.gameObject.SetActive(false));
        }
        
        public static Transform FindDeepChild(this Transform aParent, string aName) {
            // Direct children are checked first, then each child's subtree in order; the first
            // match wins, and null means no match at any depth.
            var result = aParent.Find(aName);
            if (result != null) {
                return result;
            }
         
            foreach(Transform child in aParent)
            {
                result = child.FindDeepChild(aName);
                if (result != null) {
                    return result;
                }
            }

            return null;
        }
        
        public static Tween DoPunch(this GameObject g, float size, float duration) {
            // Two Yoyo loops grow to the target scale and come back, each leg lasting duration, so
            // a duration of 0.2 gives a 0.4 s punch.
            return g.transform.DOScale(new Vector3(size, size), duration).SetLoops(2, LoopType.Yoyo);
        }
        
        public static void ColorMaterials(this GameObject go, Color color)
        {
            var renderers = go.GetComponentsInChildren<MeshRenderer>();
            foreach (var mr in renderers)
            {
                // The property block overrides _Color on each renderer without creating material
                // copies, and it replaces any block that renderer already had.
                var mat = new MaterialPropertyBlock();
                mat.SetColor(Shader.PropertyToID("_Color"), color);
                mr.SetPropertyBlock(mat);
            }
        }
        
        public static Tweener Punch(this Transform transform, float scale = 1, float size = 0.2f, float duration = 0.5f)
        {
            // Running tweens are killed and the scale reset first, so repeated punches don't
            // stack; with scale 1 and size 0.2 the punch peaks around 1.2.
            transform.DOKill();
            transform.localScale = Vector3.one * scale;
            return transform.DOPunchScale(Vector3.one * size, duration, 1);
        }
        
        public static float FromRange(this Vector2 range)
        {
            // Linear pick between x and y: a range of (2, 6) with a Random.value of 0.25 gives 3.
            return range.x + Random.value * (range.y - range.x);
        }

        /// <summary>Runs the action on the next frame, in a coroutine of the behaviour (so not if it is disabled or destroyed before).</summary>
        public static void ExecuteInNextFrame(this MonoBehaviour behaviour, Action action)
        {
            behaviour.StartCoroutine(RunNextFrame(action));
        }

        private static IEnumerator RunNextFrame(Action action)
        {
            yield return null;
            action();
        }

        /// <summary>The same angle in degrees brought into [0, 360), as Transform.eulerAngles gives it.</summary>
        public static float NormalizedAngle(this float angle)
        {
            return Mathf.Repeat(angle, 360f);
        }
    }
}
