/*
 * Introduces the Christmas tree with Santa's messages. The sequence moves the camera to the tree
 * and shows two greetings. It then has the player tap the tree icon, keeps the camera locked for
 * four seconds and ends with a last greeting. It runs once the player reaches the configured
 * minimum level, the timeline allows it and a TreeView exists in the scene.
 * XMasTutorialSharedState lazily loads the Santa portrait these messages use, and stores the
 * friends-gifts tutorial stage.
 */
using System.Collections;
using GalraLio.MyGym.Addons.Xmas.Tree;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using GalraLio.MyGym.View.UI.HUD;
using GalraLio.MyGym.Addons.Xmas.Santa;

namespace GalraLio.MyGym.Addons.Xmas.Tutorial
{
	public class TutorSequenceXmasTree : TutorSequenceBase
	{
		private TreeView christmasTreeView;

		[Inject]
		public XmasTimeline Timeline { get; set; }

		[Inject]
		public IPlayerProfileManager PlayerProfile { get; set; }

		[Inject]
		public XMasTutorialSharedState XMasTutorialSharedState { get; set; }

		[Inject]
		public TreeHandlerProvider TreeHandlerProvider { get; set; }

		[Inject]
		public SantaAppearanceCondition SantaAppearanceCondition { get; set; }

		[Inject]
		public XmasConfig Config { get; set; }

		public override string ID { get { return "TutorSequenceXmasTree_2017"; } }

		public override bool IsNeeded
		{
			get
			{
				// IsNeeded already searches the scene for a TreeView; Init searches again and
				// keeps the result.
				return PlayerProfile.level >= Config.MinLevelToParticipate
				       && Timeline.ItsTimeToPresentChristmassTreeTutorial
				       && FindObjectOfType<TreeView>() != null;
			}
		}

		public override bool NeedBlockGameSave
		{
			get { return true; }
		}

		public override bool NeedBlockHUD
		{
			get { return true; }
		}

		public override bool Init()
		{
			if (!base.Init())
				return false;

			christmasTreeView = FindObjectOfType<TreeView>();
			// Если дерева нет на сцене, то не запускаем туториал
			return christmasTreeView != null;
		}

		private readonly UnityEvent cameraMovementComplete = new UnityEvent();

		public override void Start()
		{
			AddStep().DebugName("Camera Movement")
					 .ShowBlockRect(false)
					 .LockCameraForStep()
					 .MoveCamera(() => christmasTreeView.transform.position +
								 new Vector3(0, (christmasTreeView.iconAnchor.position.y - christmasTreeView.transform.position.y) * 0.4f, 0), true, result => cameraMovementComplete.Invoke(), true)
					 .ZoomCamera(() => 0.7f, false)
					 .RotateCamera(() => 0f, false)
					 .Until(cameraMovementComplete);

			AddStep().DebugName("Greeting 1")
					 .ShowTutorialMessage(string.Empty, Loc.Get("SantaPopupGreetings1"), XMasTutorialSharedState.SantaTutorialMessagePortrait, true);
			
			AddStep().DebugName("Greeting 2")
					 .ShowTutorialMessage(string.Empty, Loc.Get("SantaPopupGreetings2"), XMasTutorialSharedState.SantaTutorialMessagePortrait, true)
					 .DoAtFinish(() => {
							// The tree icon's Button is cached once the greeting ends, for the tap
							// step to highlight and rewire.
							overheadUIButton = christmasTreeView.iconHolder.icon.gameObject.GetComponent<Button>();
						});

			AddStep().DebugName("Tap on Tree")
					 .ShowTutorialMessage(Loc.Get("SantaPopupGreetings3"), false, XMasTutorialSharedState.SantaTutorialMessagePortrait)
					 .ShowOverheadArrowAt(() => christmasTreeView.iconHolder.icon.worldPositionProvider, new Vector3(0f, -10f), new Vector3(0f, 0f, 180f))
					 .LockCameraForStep()
					 .ShowRect(() => (RectTransform)overheadUIButton.transform, false)
					 .Do(() => {
							// The icon's own click event is set aside until the tap, so
							// OnClickTreeIcon calls TapOnTree itself.
							originalOnClick = overheadUIButton.onClick;
							// A fresh event keeps the original listeners intact in originalOnClick
							// until OnClickTreeIcon restores them.
							overheadUIButton.onClick = new Button.ButtonClickedEvent();
							overheadUIButton.onClick.AddListener(OnClickTreeIcon);
					 })
					 .Until(treeClicked);

			AddStep().DebugName("Show present")
					 .ShowBlockRect(false)
					 .Do(() => {
							// The camera stays locked for 4 seconds while the present is shown.
							// Then it is unlocked and presentStageFinished ends the step.
							Presenter.LockCamera(true);

							Coroutiner.DelayedInvoke(() =>
							{
								Presenter.LockCamera(false);
								presentStageFinished.Invoke();
							}, 4f);
					 })
					 .Until(presentStageFinished);

			AddStep().DebugName("Greeting 4")
					 .ShowTutorialMessage(string.Empty, Loc.Get("SantaPopupGreetings4"), XMasTutorialSharedState.SantaTutorialMessagePortrait, true);
			
			base.Start();
		}

		private IEnumerator WaitForCameraToSettle()
		{
			yield return null;

			while (CameraController.instance.isAutoMove || CameraController.instance.isAutoRotate || CameraController.instance.isAutoZoom)
			{
				yield return new WaitForSeconds(0.1f);
			}

			cameraMovementComplete.Invoke();
		}

		private readonly UnityEvent presentStageFinished = new UnityEvent();
		private readonly UnityEvent treeClicked = new UnityEvent();

		private Button overheadUIButton = null;
		private Button.ButtonClickedEvent originalOnClick = null;

		private void OnClickTreeIcon()
		{
			// The step is ended first, then the original click event is restored for later taps.
			treeClicked.Invoke();
			overheadUIButton.onClick.RemoveListener(OnClickTreeIcon);
			overheadUIButton.onClick = originalOnClick;
			originalOnClick = null;
			overheadUIButton = null;
			Coroutiner.DelayedInvoke(() =>
			{
				// The original event did not see this tap, so TapOnTree is called directly,
				// deferred through Coroutiner.
				christmasTreeView.TapOnTree();
			}, 0f);
		}
	}

	/// <summary>
	/// Gives the Xmas tutorials one Santa portrait sprite and a place to keep the friends-gifts
	/// stage.
	/// </summary>
	public class XMasTutorialSharedState
	{
		private Sprite cachedSantaTutorialMessagePortrait = null;
		private static readonly string santaTutorialMessagePortraitResourcePath = "Xmas\\UI\\SantaAvatar"; //  Resources/Xmas/UI/SantaAvatar

		public Sprite SantaTutorialMessagePortrait
		{
			get
			{
				// Loads on first access and caches the sprite. If Resources.Load returns null, the
				// next access tries again.
				if (cachedSantaTutorialMessagePortrait == null)
					cachedSantaTutorialMessagePortrait = Resources.Load<Sprite>(santaTutorialMessagePortraitResourcePath);
				return cachedSantaTutorialMessagePortrait;
			}
		}

		public FriendsGiftsTutorialStage FriendsGiftsTutorialStage { get; set; }
	}
}
