/// <summary>
/// Rewarded video ads. A watched ad loads NextAction's scene when one is set, or else gives the shop's free medals.
/// </summary>
public static class AdsManager {
	public static string NextAction;

	public static bool IsAvailable(string zone) {
		return AdNetwork.IsReady(zone);
	}

	public static void ShowAd(bool withPopup, string zone) {
		AdNetwork.Show(zone, delegate(bool watched) {
			if (!watched) {
				return;
			}
			string next = NextAction;
			NextAction = null;
			if (next != null) {
				LoadingManager.LoadScene(next);
			} else {
				ShopManager.AddExtraMedals();
			}
		});
	}
}
