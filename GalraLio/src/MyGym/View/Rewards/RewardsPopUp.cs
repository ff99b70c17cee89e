/*
 * Popup listing several rewards as icon-and-amount rows. Init fills the existing template row and
 * clones it for each further reward. Hide floats the popup up, fades it and shrinks the rows,
 * calling back when the move ends. VisualRewarderView calls Init and then Hide straight away, and
 * destroys the popup in that callback.
 */
using System.Collections.Generic;
using DG.Tweening;
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Rewards;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.Rewards
{
    [RequireComponent(typeof(CanvasGroup))]
    public class RewardsPopUp : MonoBehaviour
    {
        [SerializeField, EditorAssigned] 
        protected GameObject element;

        [SerializeField, EditorAssigned, Header("Animation")] 
        protected AnimationCurve moveCurve;

        [SerializeField, EditorAssigned]
        protected AnimationCurve alphaCurve;

        [SerializeField, EditorAssigned, Range(0.1f, 5f)]
        protected float time = 1f;

        [SerializeField, Range(0f,0.3f),EditorAssigned]
        protected float scaleDownTime = 0.2f;

        [SerializeField, EditorAssigned]
        protected float offset = 10f;

        /// <summary>
        /// Every filled row, the template included, so that Hide can shrink each one.
        /// </summary>
        private List<GameObject> elements = new List<GameObject>();

        public void Init(List<KeyValuePair<Reward, RewardVisualOptions>> rewards)
        {
            var pos = transform.position;
            // The template row itself shows the first reward, so the list must hold at least one
            // entry; rewards[0] throws on an empty list.
            AddReward(element, rewards[0].Key, rewards[0].Value);

            for (var i = 1; i < rewards.Count; i++)
            {
                AddReward(Instantiate(element, transform), rewards[i].Key, rewards[i].Value);
            }

            // Kept inactive for 0.05 seconds, then moved back to the position read before the rows
            // were added and shown again.
            gameObject.SetActive(false);
            DOVirtual.DelayedCall(0.05f, () =>
            {
                transform.position = pos;
                gameObject.SetActive(true);
            });
        }

        private GameObject AddReward(GameObject go, Reward reward, RewardVisualOptions visuals)
        {
            go.GetComponentInChildren<Image>().sprite = visuals.Icon;
            go.GetComponentInChildren<Text>().text = visuals.AmountText;
            elements.Add(go);

            return go;
        }

        public void Hide(System.Action onComplete)
        {
            LeanTween.moveLocalY(gameObject, GetComponent<RectTransform>().localPosition.y + offset, time).setOnComplete(onComplete).setEase(LeanTweenType.easeOutQuad);
            LeanTween.alphaCanvas(GetComponent<CanvasGroup>(), 0f, time).setEase(alphaCurve);

            foreach (var go in elements)
            {
                // Rows shrink during the last scaleDownTime of the move: with time 1 and
                // scaleDownTime 0.2 they shrink from 0.8 to 1.0 seconds.
                LeanTween.scale(go, Vector3.zero, scaleDownTime).setDelay(time - scaleDownTime);
            }
        }
    }
}
