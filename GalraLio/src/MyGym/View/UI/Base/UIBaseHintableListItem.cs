/*
 * Turns a list item into a press-and-hold hint source. Awake finds an Image on the item or its
 * children, makes sure that Image has an EventTrigger, and registers pointer-down, pointer-up and
 * pointer-exit handlers on it. Pointer-down starts a coroutine that sets the pressed flag after
 * 0.1 s, and setting the flag raises startHint. Pointer-up or pointer-exit cancels any pending
 * wait and, if the flag was set, clears it, which raises endHint. Every handler stops the previous
 * wait through the shared waitCoroutine field before acting.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.Base
{
    public class UIBaseHintableListItem : UIBaseViewListItem
    {
        private class HintEvent : UnityEvent<UIBaseViewListItem>
        {
        }

        public readonly UnityEvent<UIBaseViewListItem> startHint = new HintEvent();

        public readonly UnityEvent<UIBaseViewListItem> endHint = new HintEvent();

        private IEnumerator waitCoroutine = null;

        private bool isCalledHandler = false;

        /// <summary>
        /// The setter invokes startHint or endHint before storing the new value, so a listener
        /// reading the flag during the callback still sees the old state.
        /// </summary>
        private bool isPressed
        {
            get
            {
                return this.isCalledHandler;
            }
            set
            {
                if (value)
                {
                    this.startHint.Invoke(this);
                }
                else
                {
                    this.endHint.Invoke(this);
                }

                this.isCalledHandler = value;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            Image image = GetComponent<Image>();
            // The Image on the item itself is preferred; otherwise the first Image found among its
            // children receives the triggers.
            if (image == null)
            {
                image = GetComponentInChildren<Image>();
            }

            EventTrigger eventTrigger = image.GetComponent<EventTrigger>();
            // An existing EventTrigger is reused, so these entries are appended to any already
            // configured instead of replacing them.
            if (eventTrigger == null)
            {
                eventTrigger = image.gameObject.AddComponent<EventTrigger>();
            }

            eventTrigger.triggers.Add(
                UIBaseHintableListItem.GenerateEntry(
                    EventTriggerType.PointerDown,
                    this.OnPointerDown
                )
            );

            eventTrigger.triggers.Add(
                UIBaseHintableListItem.GenerateEntry(
                    EventTriggerType.PointerUp,
                    this.OnPointerUp
                )
            );

            eventTrigger.triggers.Add(
                UIBaseHintableListItem.GenerateEntry(
                    EventTriggerType.PointerExit,
                    this.OnPointerExit
                )
            );
        }

        private static EventTrigger.Entry GenerateEntry(EventTriggerType triggerType, UnityAction<BaseEventData> action)
        {
            EventTrigger.Entry entry = new EventTrigger.Entry()
            {
                eventID = triggerType,
            };

            entry.callback.AddListener(action);

            return entry;
        }

        private void StopWaitCoroutine()
        {
            if (this.waitCoroutine == null)
            {
                return;
            }

            this.StopCoroutine(this.waitCoroutine);
            this.waitCoroutine = null;
        }

        /// <summary>
        /// Example: if the pointer is released after 0.05 s, OnPointerUp stops this coroutine
        /// before it resumes, so neither hint fires.
        /// </summary>
        private IEnumerator DelayedPressStart()
        {
            yield return new WaitForSeconds(0.1f);

            this.isPressed = true;
            // Cleared so a later StopWaitCoroutine does not try to stop a coroutine that has
            // already finished.
            this.waitCoroutine = null;
        }

        /// <summary>
        /// UnityEvent.RemoveAllListeners removes only listeners added through AddListener, not ones
        /// set up in the Inspector.
        /// </summary>
        public void ClearHintCallbacks()
        {
            this.startHint.RemoveAllListeners();
            this.endHint.RemoveAllListeners();
        }

        private void OnPointerDown(BaseEventData eventData)
        {
            this.StopWaitCoroutine();

            this.waitCoroutine = this.DelayedPressStart();
            this.StartCoroutine(this.waitCoroutine);
        }

        private void OnPointerUp(BaseEventData eventData)
        {
            this.StopWaitCoroutine();

            // This guard keeps endHint from firing after a short tap in which startHint never
            // fired.
            if (!this.isPressed)
            {
                return;
            }

            this.isPressed = false;
        }

        private void OnPointerExit(BaseEventData eventData)
        {
            this.StopWaitCoroutine();

            if (!this.isPressed)
            {
                return;
            }

            this.isPressed = false;
        }
    }
}
