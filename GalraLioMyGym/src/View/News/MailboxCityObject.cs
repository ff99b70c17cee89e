/*
 * Drives a mailbox object's overhead icon and animator from the unread news state. Awake
 * instantiates the icon and pins it at the child "OverheadPos". Start subscribes SetUnreadNews to
 * the NewsUpdated signal, and each update then toggles the icon and the "HasUnreadMessages"
 * animator bool. OnDestroy removes the listener.
 */
using System;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Providers;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;

namespace GalraLio.MyGym.View.News
{
	public class MailboxCityObject : strange.extensions.mediation.impl.View
	{
        [SerializeField]
        protected GalraLio.MyGym.View.UI.HUD.GenericOverheadIcon.Holder iconHolder;

		Animator animator;

		[Inject]
		public Game Game { get; set; }

		public Action overheadUiAction {
			set => this.iconHolder.instance.onClick = value;
		}

        [Inject]
		public INewsProvider NewsProvider { get; set; }
        [Inject]
		public NewsUpdated NewsUpdated { get; set; }

        #region Unity lifecycle methods

        protected override void Awake()
        {
            base.Awake();

			animator = GetComponent<Animator>();

            // transform.Find returns null when there is no direct child named OverheadPos, and
            // reading position would then throw.
            var overheadPos = transform.Find("OverheadPos").position;
            iconHolder.Instantiate(this, true);
            // The position is captured once here, so moving the child afterwards does not move the
            // icon.
            iconHolder.icon.worldPositionProvider = new FixedWorldPositionProvider(overheadPos, true);
        }

        protected override void Start()
        {
            base.Start();

			NewsUpdated.AddListener(SetUnreadNews);

        }

		private void SetUnreadNews()
        {
			// The same value drives both icon visibility and the animator parameter, which keeps
			// the two in step.
			bool value = NewsProvider.HasUnreadMessages;

			iconHolder.icon.gameObject.SetActive(value);
            animator.SetBool("HasUnreadMessages", value);
        }

        protected override void OnDestroy()
        {
			// The null-conditional avoids a throw when the signal was never injected.
			NewsUpdated?.RemoveListener(SetUnreadNews);
            base.OnDestroy();
        }

        #endregion
    }
}
