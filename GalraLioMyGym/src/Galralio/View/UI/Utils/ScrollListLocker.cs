/*
 * Holds a ScrollRect at its start while Locked is true: each frame's Update forces the normalized
 * position to 0 on the configured axis. Unlocking takes effect only after delay seconds, through a
 * DOTween delayed call.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using JetBrains.Annotations;

namespace GalraLio.View.UI.Utils { 
    /// <summary>
    /// Класс для специфического функционала блокировки скроллинга(скроллинг временно запрещается)
    /// </summary>
    [RequireComponent(typeof(ScrollRect))]
    public class ScrollListLocker : MonoBehaviour {
        [Header("Settings"), SerializeField, EditorAssigned] private float delay = 0.6f;
        [SerializeField, EditorAssigned] private bool isHorizontal;
        private bool isLocked;
        private Tween unlockTween;
        //Ссылка на объект скроллирования
        private ScrollRect scrollView;

        public bool Locked {
            get {
                return isLocked;
            }
            set {
                // The pending call is killed first, so setting Locked to true during the delay
                // cancels the unlock, and each new false restarts the wait.
                unlockTween?.Kill();
                if (!value) {
                    unlockTween = DOVirtual.DelayedCall(delay, () => isLocked = false);
                } else {
                    isLocked = true;
                }
            }
        }

        [UsedImplicitly]
        //Метод вызывающийся первым при старте сцены
        public void Awake() {
            scrollView = GetComponent<ScrollRect>();
        }

        public void Update() {
            if(Locked) {
                if (isHorizontal) {
                    // In ScrollRect's normalized positions, 0 is the left end horizontally and the
                    // bottom end vertically.
                    scrollView.horizontalNormalizedPosition = 0;
                } else {
                    scrollView.verticalNormalizedPosition = 0;
                }
            }
        }
    }
}
