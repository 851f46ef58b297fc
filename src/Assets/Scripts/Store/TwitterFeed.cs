/*
 * Twitter posts with the same texts as the Facebook ones; only the extra-medals post is flagged to
 * grant medals.
 */
using Soomla.Profile;

public static class TwitterFeed {
	public static void PostOnWallUnlockedLevel(string levelName) {
		SocialFeed.Post(Provider.TWITTER, TextManager.Get("I have defended ? in Defense 39!").Replace("?", levelName), false);
	}

	public static void PostOnWallExtraMedals() {
		SocialFeed.Post(Provider.TWITTER, TextManager.Get("I am defending the bunker in Defense 39!"), true);
	}
}
