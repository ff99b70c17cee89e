/*
 * Connects loading signals to the first SplashScreenView found in the scene. After injection, Init
 * finds the view, subscribes to loading steps and shows a progress bar at zero. Each step sets a
 * localised message and logs the milliseconds since the Connecting step, which starts a new
 * stopwatch. The Launching step stops that stopwatch. The other methods pass show, hide and
 * progress settings straight to the view.
 */
using System;
using System.Diagnostics;
using DG.Tweening;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI
{
	public class SplashWithTips : ISplash
	{
		[Inject]
		public PerformingLoadingStep PerformingLoadingStep { get; set; }

		private SplashScreenView view;
		private Stopwatch watch;

		[PostConstruct]
		public void Init()
		{
			view = UnityEngine.Object.FindObjectOfType<SplashScreenView>();
			PerformingLoadingStep.AddListener(OnLoadingStep);
			ShowProgress(true);
			UpdateProgress(0);
		}

		private void OnLoadingStep(LoadingStep loadingStep)
		{
			// Steps not listed here, such as Launching, leave the current message unchanged.
			switch (loadingStep)
			{
				case LoadingStep.Connecting:
					view.progressText = Loc.Get("SplashScreenMessageConnecting");
					break;
				case LoadingStep.DownloadingFriend:
					view.progressText = Loc.Get("SplashScreenMessageSwitchingToFriendSaveGame");
					break;
				case LoadingStep.Downloading:
					view.progressText = Loc.Get("SplashScreenMessageSyncDownload");
					break;
				case LoadingStep.Loading:
					view.progressText = Loc.Get("idLoadingBar");
					break;
			}

			if (LoadingStep.Connecting == loadingStep)
			{
				watch = new Stopwatch();
				watch.Start();
			}

			UnityEngine.Debug.Log($"Loading step '{loadingStep}': {watch.ElapsedMilliseconds}");
			
			if (LoadingStep.Launching == loadingStep)
			{
				watch.Stop();
			}
		}

		public void Show(Action onComplete = null)
		{
			view.Show(onComplete);
		}

		public void Hide(Action onComplete = null)
		{
			view.Hide(onComplete);
		}

		public void UpdateProgress(float value)
		{
			view.progressValue = value;
		}

		public void UpdateProgressText(string text)
		{
		}

		public void ShowProgress(bool value)
		{
			view.progressOn = value;
		}

		public void ShowTip(bool value)
		{
			view.tipOn = value;
		}
	}
}
