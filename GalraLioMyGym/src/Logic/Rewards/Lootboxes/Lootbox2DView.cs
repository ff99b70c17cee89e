/*
 * A 2D form of the lootbox view that shows a sprite in an Image, with its own animator, instead of
 * the 3D mesh until collection starts. When the box becomes ready, it either shows a storage-full
 * hint or schedules an automatic TryCollect after a delay. Update fires that scheduled collect
 * once. TryCollect switches back to the mesh before the base class opens the box. StorageIsFull
 * compares the daily backpack quest's resource rewards with the storage's free space.
 */
using System;
using System.ComponentModel;
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;
using UnityEngine.UI;
using UnityWeld.Binding;

namespace GalraLio.MyGym.Logic.Rewards.Lootboxes
{
    [Binding]
    public class Lootbox2DView : LootboxView, INotifyPropertyChanged
    {
        [EditorAssigned] [SerializeField] private Image _presenter;
        /// <summary>
        /// Seconds between becoming ready to collect and the automatic collect attempt.
        /// </summary>
        [EditorAssigned] [SerializeField] private float _timeForAutoClaim = 3;

        [EditorAssigned] [SerializeField] private System.Collections.Generic.List<TypedTexture> _textures2D;
        [EditorAssigned] [SerializeField] private Transform _storageFullHint;

        private Animator _animator2D;

        /// <summary>
        /// Time at which to auto-collect; 0 means nothing is scheduled.
        /// </summary>
        private float _autoClaim;

        public event PropertyChangedEventHandler PropertyChanged;

        [global::Inject]
        public LogicQuests LogicQuests { get; set; }

        [global::Inject]
        public IStorage Storage { get; set; }

        [Binding]
        public bool StorageIsFull =>
            IsReadyToCollect
            && LogicQuests.DailyQuests.Quests
                .FirstOrDefault(quest => quest.DailyQuestType.Equals(DailyQuestType.BackPack))
                ?.RewardResource.Sum(entry => entry.Value) > Storage.Capacity - Storage.CountTotal;

        private void Awake()
        {
            // Falls back to the first child Image when none is assigned. The 2D animator stays off
            // until the box is ready.
            base.Awake();
            if (_presenter == null)
                _presenter = GetComponentInChildren<Image>();

            _animator2D = _presenter.gameObject.GetComponent<Animator>();
            _animator2D.enabled = false;
        }

        public override void InitWith(Lootbox lootbox)
        {
            // Without a presenter the 3D setup from the base class is left as it is; with one, the
            // mesh is hidden and a sprite is built from the texture listed for this box's type.
            base.InitWith(lootbox);

            if (_presenter == null)
                return;

            SkinnedMeshRenderer.enabled = false;
            // First throws when no texture entry matches the type; a match that is not a Texture2D
            // leaves the sprite unchanged.
            if (_textures2D.First(texture => Lootbox.Type.Equals(texture.Type)).Texture is Texture2D texture2D)
            {
                // The sprite covers the whole texture with its pivot at the centre.
                _presenter.sprite = Sprite.Create(texture2D,
                    new Rect(0, 0, texture2D.width, texture2D.height),
                    new Vector2(0.5f, 0.5f));
            }
        }

        public override void SetIsReadyToCollect(bool value)
        {
            // Turning readiness off also stops the 2D animation. Turning it on either shows the
            // full-storage hint and all its children, leaving auto-collect unscheduled so the
            // player must act, or schedules auto-collect.
            base.SetIsReadyToCollect(value);
            _animator2D.enabled = value;
            if (value)
            {
                if (StorageIsFull)
                {
                    foreach (Transform child in _storageFullHint)
                    {
                        child.gameObject.SetActive(true);
                    }

                    _storageFullHint.gameObject.SetActive(true);
                }
                else
                {
                    _autoClaim = Time.time + _timeForAutoClaim;
                }

                _animator2D.Play(0);
            }
        }

        private void Update()
        {
            // The time is cleared before acting, so the attempt fires only once. Storage is
            // checked again because it may have filled during the delay.
            if (_autoClaim > 0 && Time.time - _autoClaim > 0)
            {
                _autoClaim = 0;
                if (!StorageIsFull)
                {
                    TryCollect();
                }
            }
        }

        public override void TryCollect()
        {
            // Returns early when not ready, so the base class's tap animation for an early tap
            // never plays in this view.
            if (IsOpening || !IsReadyToCollect)
                return;

            // Swaps back to the 3D mesh before the base class starts the opening window.
            SkinnedMeshRenderer.enabled = true;
            _presenter.enabled = false;

            base.TryCollect();
        }

        /// <summary>
        /// Raises PropertyChanged for the given name so data bindings refresh that property.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
