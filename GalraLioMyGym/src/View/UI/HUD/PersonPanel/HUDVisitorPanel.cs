using System;
using System.Linq;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.Actors.Helpers;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.PersonPanel
{
    /// <summary>
    /// HUD panel of the selected visitor: name, portrait, up to three quest task slots, the quest
    /// reward and the trainer / claim / kick buttons. PresentationQuestsVisitor fills it; the
    /// character manager routes the claim and kick buttons (OnClaimRequest, OnKickRequest) and
    /// PresentationTrainers the assign-trainer button (OnAssignTrainer).
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/UI/HUD/Visitor Panel/Visitor Panel")]
    public class HUDVisitorPanel : UIGenericMonoBehaviour
    {
        public const int TasksCount = 3;

        public OnClaimRequest OnClaimRequest;
        public OnKickRequest OnKickRequest;
        public Action OnAssignTrainer;

        /// <summary>Task slots "task0".."task2"; filled in Awake from the panel's children.</summary>
        public HUDGenericCharacterPanelIcon[] tasks { get; private set; } = new HUDGenericCharacterPanelIcon[0];

        private ICharacterInteractionProvider characterInteractionProvider;
        private CharacterPortrait portraitObject;
        private Color background = Color.white;

        public string personName { set { genericView.SetText("name", value); } }

        /// <summary>
        /// Shows the portrait under the "portrait" child; the previous one is hidden (returned to
        /// its own parent). Null only hides the previous portrait.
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

        public bool btnAssignTrainerOn { set { genericView.SetActive("btnAssignTrainer", value); } }
        public bool workingWithTrainerOn { set { genericView.SetActive("workingWithTrainer", value); } }
        public bool btnTrainerNotAvailable { set { genericView.SetActive("btnTrainerNotAvailable", value); } }
        public bool btnNotTrainerWithSkill { set { genericView.SetActive("btnNotTrainerWithSkill", value); } }
        public bool btnClaimOn { set { genericView.SetActive("btnClaim", value); } }
        public bool btnKickOn { set { genericView.SetActive("btnKick", value); } }

        /// <summary>The reward view inside the panel (the tutorial points at it); null when the panel has none.</summary>
        public QuestRewardView questRewardView => GetComponentInChildren<QuestRewardView>(true);

        /// <summary>Tint of the panel background ("bg" Image); white when unset.</summary>
        public Color bgColor
        {
            get { return background; }
            set
            {
                background = value;
                var image = genericView.GetComponent<Image>("bg");
                if (image != null)
                    image.color = value;
            }
        }

        protected void Awake()
        {
            tasks = Enumerable.Range(0, TasksCount)
                .Select(i => genericView.GetComponent<HUDGenericCharacterPanelIcon>("task" + i))
                .Where(t => t != null)
                .ToArray();
            genericView.SetButtonCallback("btnClaim", () => OnClaimRequest?.Invoke());
            genericView.SetButtonCallback("btnKick", () => OnKickRequest?.Invoke());
            genericView.SetButtonCallback("btnAssignTrainer", () => OnAssignTrainer?.Invoke());
        }

        /// <summary>
        /// Subscribes to character deselection so the panel hides itself; a null provider is
        /// ignored.
        /// </summary>
        public void Init(ICharacterInteractionProvider provider)
        {
            if (provider == null || characterInteractionProvider == provider)
                return;
            if (characterInteractionProvider != null)
                characterInteractionProvider.onCharacterDeselected -= OnDeselected;
            characterInteractionProvider = provider;
            characterInteractionProvider.onCharacterDeselected += OnDeselected;
        }

        private void OnDestroy()
        {
            if (characterInteractionProvider != null)
                characterInteractionProvider.onCharacterDeselected -= OnDeselected;
            characterInteractionProvider = null;
        }

        private void OnDeselected(GalraLio.MyGym.Data.Person.Info.IPersonInfo personInfo)
        {
            OnCharacterDeselected();
        }

        /// <summary>
        /// Shows the coins and experience of the quest reward ("rewardCoins", "rewardExp"); a
        /// missing part hides its child. "sportsman" marks a visitor who becomes a sportsman.
        /// </summary>
        public void SetQuestReward(QuestRewards rewards, bool shouldBecomeSportsman)
        {
            var coins = rewards.RewardItems == null ? null : rewards.coins;
            var exp = rewards.RewardItems == null ? null : rewards.experience;
            genericView.SetActive("rewardCoins", coins != null);
            if (coins != null)
                genericView.SetText("rewardCoins", coins.BaseReward.Amount.ToString());
            genericView.SetActive("rewardExp", exp != null);
            if (exp != null)
                genericView.SetText("rewardExp", exp.baseReward.ToString());
            genericView.SetActive("sportsman", shouldBecomeSportsman);
        }

        /// <summary>Hides the portrait and the panel (HUDPersonPanel shows it again for the next selection).</summary>
        public void OnCharacterDeselected()
        {
            portrait = null;
            gameObject.SetActive(false);
        }
    }
}
