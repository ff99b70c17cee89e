/*
 * Rewarded video ads by placement: check availability, request a video, show one with a callback
 * that gets a success flag and optionally a Cost, and confirm a reward.
 */
using System;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Presentation.Providers
{
	public interface IAdsInteractionProvider
	{
		bool IsRewardedVideoAvailable(string placement);
		void RequestRewardedVideo();
		bool ShowRewardedVideo(Action<bool, Cost> callback, string placement);
		bool ShowRewardedVideo(Action<bool> callback, string placement);

		void ConfirmAdReward(Cost reward);
	}
}
