/*
 * Shows a lootbox as a textured 3D mesh and drives its animator through idle, open and tap
 * parameters. InitWith must follow Awake, since Awake finds the animator and renderer in the
 * children. TryCollect plays a tap reaction when the box is not ready. Otherwise it starts opening
 * once, moves the view under the GUIRoot and requests the opening window with this view as its
 * option.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using strange.extensions.mediation.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.View.UI;
using UnityEngine;
using System.Linq;
using GalraLio.MyGym.Logic.Rewards.Lootboxes.Windows;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.Logic.Rewards.Lootboxes
{
    public class LootboxView : strange.extensions.mediation.impl.View
    {
        /// <summary>
        /// Called once, right before opening starts and the window is requested.
        /// </summary>
        public Action BeforeOpeningAction;
        
        private Animator _presentAnimator;

        [Serializable]
        public class TypedTexture
        {
            public LootboxType Type;
            public Texture Texture;
        }

        /// <summary>
        /// Animator parameter names; they must match those defined in the animator controller.
        /// </summary>
        private const string AnimatorIdleStateName = "isIdleActive";
        private const string AnimatorOpenStateName = "isAtOpenState";
        private const string AnimatorTapTriggerName = "tap";

        [EditorAssigned] [SerializeField] private List<TypedTexture> textures;

        [global::Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

        public Lootbox Lootbox { get; private set; }
        protected SkinnedMeshRenderer SkinnedMeshRenderer { get; private set; }
        protected bool IsReadyToCollect { get; private set; }
        protected bool IsOpening { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            _presentAnimator = GetComponentInChildren<Animator>();
            SkinnedMeshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
        }

        public virtual void InitWith(Lootbox lootbox)
        {
            Lootbox = lootbox;
            // First throws when no texture is listed for the box's type.
            SkinnedMeshRenderer.material.mainTexture =
                textures.First(texture => texture.Type == Lootbox.Type).Texture;
        }

        public virtual void SetIsReadyToCollect(bool value)
        {
            IsReadyToCollect = value;
            // Readiness also drives the idle animation flag.
            _presentAnimator.SetBool(AnimatorIdleStateName, value);
        }

        public virtual void RotateAndOpen()
        {
            // Only sets the open flag; it does not change IsReadyToCollect or IsOpening.
            _presentAnimator.SetBool(AnimatorOpenStateName, true);
        }

        [UsedImplicitly]
        public virtual void TryCollect()
        {
            if (!IsReadyToCollect)
            {
                // A tap before the box is ready only plays a reaction animation.
                _presentAnimator.SetTrigger(AnimatorTapTriggerName);
                return;
            }

            // IsOpening is never reset here, so each view opens only once.
            if (IsOpening)
                return;
            
            BeforeOpeningAction?.Invoke();
            IsOpening = true;

            GUIRoot root = this.GetComponentInParent<GUIRoot>();
            // Reparenting under the GUIRoot keeps the view alive in the UI while the opening
            // window uses it; GetComponentInParent returns null when no GUIRoot is above, and the
            // next line would then throw.
            transform.SetParent(root.transform);
            WindowWithOptionsRequest.Dispatch(new LootboxOpeningWindowType(),
                new LootboxOpeningWindowOptions { View = this });
        }
    }
}
