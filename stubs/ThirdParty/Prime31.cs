// Stand-in for the Prime31 plugins (Play Game Services achievements, AdMob banners): not rebuilt, each call writes a log line.
using UnityEngine;

namespace Prime31
{
	public enum AdMobAndroidAd
	{
		phone320x50,
		smartBanner
	}

	public enum AdMobAdPlacement
	{
		TopCenter,
		BottomCenter
	}

	public static class PlayGameServices
	{
		public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
		{
			Debug.Log("PlayGameServices.unlockAchievement " + achievementId + " " + showsCompletionNotification);
		}
	}

	public static class AdMobAndroid
	{
		public static void createBanner(string unitId, AdMobAndroidAd ad, AdMobAdPlacement placement)
		{
			Debug.Log("AdMobAndroid.createBanner " + unitId + " " + ad + " " + placement);
		}
	}
}
