using UnityEngine;

/// <summary>
/// A button that loads its scene (the previous one when none is named). In the shop, FightButton leaves through
/// ShopManager.ExitShop and BackButton first closes an open item list.
/// </summary>
public class LoadSceneButton : Button {
	public string scene;
	public bool locked;

	public override void Clicked() {
		if (locked) {
			return;
		}
		if (name == "BackButton" && Application.loadedLevelName == "Shop" && ShopManager.ListVisible) {
			ShopManager.HideList();
			return;
		}
		locked = true;
		if (name == "FightButton") {
			ShopManager.ExitShop();
		} else if (string.IsNullOrEmpty(scene)) {
			LoadingManager.LoadPrevScene();
		} else {
			LoadingManager.LoadScene(scene);
		}
	}
}
