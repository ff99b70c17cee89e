using System;
using GalraLio.MyGym.View.Actors.Helpers;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.Trainers;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.PersonPanel
{
    /// <summary>
    /// HUD panel of the selected trainer: name, portrait, level and experience, the four client
    /// slots and the level-up / info / trainers-list / rename buttons. PresentationTrainers fills
    /// it and sets the callbacks.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/UI/HUD/Trainer Panel/Trainer Panel")]
    public class HUDTrainerPanel : UIGenericMonoBehaviour
    {
        /// <summary>Prefab of one client slot, used when the panel has no "TrainerClientSlot_i" child.</summary>
        public GameObject clientSlotPrefab;

        /// <summary>Background colour of trainer panels; the visitor panel copies it for trainer clients.</summary>
        public Color bgColor = Color.white;

        [HideInInspector]
        public TrainerClientInfoView[] clients = new TrainerClientInfoView[4];

        public Action OnOpenTrainersView;
        public Action OnLevelUpClick;
        public Action OnInfoClick;
        public Action OnTrainerNameClick;

        private CharacterPortrait portraitObject;

        public string personName { set { genericView.SetText("name", value); } }
        public string level { set { genericView.SetText("level", value); } }
        public string expTxt { set { genericView.SetText("expTxt", value); } }
        public float expProgress { set { genericView.SetSliderValue("expProgress", value); } }
        public bool levelUpOn { set { genericView.SetActive("btnLvlUp", value); } }

        /// <summary>The "btnNameOk" button that ends renaming; null when the panel has none.</summary>
        public Button TrainerNameOkButton { get { return genericView.GetComponent<Button>("btnNameOk"); } }

        /// <summary>
        /// Shows the portrait under the "portrait" child; the previous one is hidden. Null only
        /// hides the previous portrait.
        /// </summary>
        public CharacterPortrait portrait
        {
            set
            {
                if (portraitObject != null && portraitObject != value)
                    portraitObject.Hide();
                portraitObject = value;
                var holder = genericView.GetTransform("portrait", true);
                if (value != null && holder != null)
                    value.Show(holder);
            }
        }

        protected void Awake()
        {
            var clientsHolder = genericView.GetTransform("clientsHolder", true) ?? transform;
            TrainersViewItem.CreateClientSlots(clientsHolder, clientSlotPrefab, genericView, clients);

            genericView.SetButtonCallback("btnLvlUp", () => OnLevelUpClick?.Invoke());
            genericView.SetButtonCallback("btnInfo", () => OnInfoClick?.Invoke());
            genericView.SetButtonCallback("btnTrainers", () => OnOpenTrainersView?.Invoke());
            genericView.SetButtonCallback("btnName", () => OnTrainerNameClick?.Invoke());
        }

        /// <summary>Plays the "LevelUp" trigger of the panel's Animator, if it has one.</summary>
        public void playLvlUpAnim()
        {
            var animator = GetComponent<Animator>();
            if (animator != null)
                animator.SetTrigger("LevelUp");
        }

        /// <summary>Name changes are pushed through personName; kept for callers that refresh after renaming.</summary>
        public void OnNameChanged() { }

        public void OnCharacterDeselected()
        {
            portrait = null;
            gameObject.SetActive(false);
        }
    }
}
