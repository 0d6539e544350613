// Stand-in for the Unity Ads helper: a rewarded video is always ready; showing it prints a line and finishes at once.
using System;
using UnityEngine;

public static class UnityAdsHelper
{
	public static string IdRewardedVideoZone = "rewardedVideoZone";

	public static bool IsReady(string zone) { return true; }

	public static void ShowAd(string zone, Action onFinished)
	{
		Runtime.Output.WriteLine("UnityAds: showing rewarded video " + zone);
		if (onFinished != null) onFinished();
	}
}
