/*
 * Drives the lootbox opening screen from the moment the window passes in a view until the window
 * closes. Init hooks the view's animation event router and, after a short delay, reparents the
 * view and tweens it onto the anchor while it rotates and opens. The router then calls
 * OpeningStarted to switch on the glow and OnBackOpened to fill the bound Rewards list. A delayed
 * call enables collecting and shows the claim text. BackgroundClick claims the lootbox once,
 * slides the view and glow away, clears the list, and calls ReadyToClose when the view's slide
 * finishes.
 */
using System.Collections.Generic;
using DG.Tweening;
using JetBrains.Annotations;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.Utils;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.Logic.Rewards.Lootboxes.Windows
{
	[Binding]
	public class LootboxOpeningWindowViewModel : WindowViewModel
	{
		/// <summary>
		/// Animator bool parameter, set true when opening starts and false when the rewards are
		/// claimed.
		/// </summary>
		private const string GlowTrigger = "isGlowActive";
		
		private ObservableList<GalraLio.MyGym.View.UI.Windows.IconWithAmountViewModel> rewards = new ObservableList<GalraLio.MyGym.View.UI.Windows.IconWithAmountViewModel>();
		
		[SerializeField, EditorAssigned]
		private CanvasGroup back;
		
		[SerializeField, EditorAssigned]
		private Transform lootboxAnchor;
		
		[SerializeField, EditorAssigned]
		private Animator glow;
		
		[SerializeField, EditorAssigned]
		private CanvasGroup claimText;

		[Inject]
		public IRewarder Rewarder { get; set; }
		
		private LootboxView view;

		private bool isReadyToCollect;

		private bool isCollected;

		[Binding]
		public ObservableList<GalraLio.MyGym.View.UI.Windows.IconWithAmountViewModel> Rewards
		{
			get { return rewards; }
			private set
			{
				if (Equals(rewards, value))
				{
					return;
				}
				
				rewards = value;
				OnPropertyChanged("Rewards");
			}
		}

		private bool fadeBackOnStart;
		public bool FadeBackOnStart
		{
			get { return fadeBackOnStart; }
			set
			{
				if (fadeBackOnStart == value)
				{
					return;
				}
				
				fadeBackOnStart = value;
				OnPropertyChanged("FadeBackOnStart");
			}
		}
		
		protected override void Start()
		{
			base.Start();
			
			// The anchor only supplies the position, rotation and scale that Init tweens the view
			// towards, so the anchor itself is hidden.
			lootboxAnchor.gameObject.SetActive(false);
			
			if (FadeBackOnStart)
			{
				back.FadeIn (0.3f);	
			}
		}

		private void OpeningStarted()
		{
			glow.gameObject.SetActive(true);
			glow.SetBool(GlowTrigger, true);
		}
		
		private void OnBackOpened()
		{
			List<Reward> rewardList = view.Lootbox.Rewards;

			foreach (var reward in rewardList)
			{
				// Rewards with zero or negative amounts are skipped, as are rewards whose view
				// model comes back null.
				if (reward.Amount <= 0) continue;
				
				GalraLio.MyGym.View.UI.Windows.IconWithAmountViewModel viewModel = reward.ToViewModel();
				if (viewModel != null)
				{
					Rewards.Add(viewModel);
				}
			}

			// Clicks during this 1.5 second delay are ignored, because BackgroundClick requires
			// isReadyToCollect.
			DOVirtual.DelayedCall(1.5f, () =>
			{
				isReadyToCollect = true;
				claimText.gameObject.SetActive(true);
				claimText.FadeIn(0.2f);
			});
		}
		
		public void Init(LootboxView lootboxView)
		{
			view = lootboxView;
            view.SetIsReadyToCollect(false);
            
            // The view must contain a BackpackAnimationEventsRouter in its hierarchy. Assigning
            // the callbacks replaces any handlers set earlier rather than adding to them.
            var backpackAnimationEventsRouter = view.GetComponentInChildren<BackpackAnimationEventsRouter>();
            backpackAnimationEventsRouter.OnBackOpened = OnBackOpened;
            backpackAnimationEventsRouter.OpeningStarted = OpeningStarted;

			// After 0.2 seconds the view moves under this window. Its move, rotation and scale
			// tweens all run for one second, in parallel with RotateAndOpen.
			DOVirtual.DelayedCall(0.2f, () =>
			{
				view.transform.SetParent(transform);
                
				const float moveToScreenDuration = 1.0f;
				view.transform.DOMove(lootboxAnchor.transform.position, moveToScreenDuration);
				view.transform.DORotate(lootboxAnchor.transform.rotation.eulerAngles, moveToScreenDuration);
				view.transform.DOScale(lootboxAnchor.transform.localScale, moveToScreenDuration);

				view.RotateAndOpen();
			});
		}

		[Binding, UsedImplicitly]
		public void BackgroundClick()
		{
			var lootbox = view.Lootbox;
			// isCollected blocks a second click on its own, whatever Claim does to
			// lootbox.Claimed.
			if (!isReadyToCollect || isCollected || lootbox.Claimed)
			{
				return;
			}
            
			Debug.Log("collect!");
			isCollected = true;
			lootbox.Claim(Rewarder);

			glow.SetBool(GlowTrigger, false);

			glow.transform.DOScale(Vector3.zero, 0.3f);
			// The view slides to local x 1300 over one second, and only its completion calls
			// ReadyToClose, so the window stays open until the slide ends.
			view.transform.DOLocalMoveX(1300, 1).OnComplete(OnAnimationOver);
			glow.transform.DOLocalMoveX(1300, 1);
            
			claimText.gameObject.SetActive(false);
			Rewards.Clear();
			back.FadeOut(0.3f);
		}

		private void OnAnimationOver()
		{
			ReadyToClose();
		}
	}
}
