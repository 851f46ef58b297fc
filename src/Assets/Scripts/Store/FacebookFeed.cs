/*
 * Facebook posts through SocialFeed; only the extra-medals post is flagged to grant medals once it
 * goes out.
 */
using Soomla.Profile;

public static class FacebookFeed {
	public static void PostOnWallUnlockedLevel(string levelName) {
		SocialFeed.Post(Provider.FACEBOOK, TextManager.Get("I have defended ? in Defense 39!").Replace("?", levelName), false);
	}

	public static void PostOnWallExtraMedals() {
		SocialFeed.Post(Provider.FACEBOOK, TextManager.Get("I am defending the bunker in Defense 39!"), true);
	}
}
