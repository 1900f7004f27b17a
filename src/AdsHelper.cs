/*
 * Wraps the advertisement service in one lazily created instance with two placements: plain ads,
 * and rewarded ads. ShowRewardedAds runs its callback only when the result is Finished, so a
 * skipped or failed ad gives no reward. Callers are expected to check the matching IsThere…Ready
 * method before showing.
 */
using UnityEngine.Advertisements;
using System;

public class AdsHelper
{
	private const string InterstitialPlacementId = "video";

	private const string RewardedPlacementId = "rewardedVideo";

	private static AdsHelper instance;

	public static AdsHelper GetSingleton()
	{
		if (instance == null)
		{
			instance = new AdsHelper();
		}
		return instance;
	}

	public bool IsThereAnyAdsReady()
	{
		return Advertisement.IsReady(InterstitialPlacementId);
	}

	public void ShowAds()
	{
		Advertisement.Show(InterstitialPlacementId, new ShowOptions());
	}

	public bool IsThereAnyRewardedAdsReady()
	{
		return Advertisement.IsReady(RewardedPlacementId);
	}

	public void ShowRewardedAds(Action onWatched)
	{
		ShowOptions showOptions = new ShowOptions();
		showOptions.resultCallback = result =>
		{
			if (result == ShowResult.Finished)
			{
				onWatched();
			}
		};
		Advertisement.Show(RewardedPlacementId, showOptions);
	}
}
