using Soomla.Profile;

/// <summary>
/// Posts to Facebook or Twitter; a post for extra medals grants them once it has gone out.
/// </summary>
public static class SocialFeed {
	const string EXTRA_MEDALS = "ExtraMedals";
	static bool listening;

	public static void Post(Provider provider, string status, bool forExtraMedals) {
		if (!listening) {
			listening = true;
			ProfileEvents.OnSocialActionFinished += delegate(Provider p, string payload) {
				if (payload == EXTRA_MEDALS) {
					ShopManager.SetIsPublishing(p);
				}
			};
		}
		SoomlaProfile.UpdateStatus(provider, status, forExtraMedals ? EXTRA_MEDALS : "");
	}
}
