using UnityEngine;

/// <summary>
/// A button that loads its scene; the shop's FightButton leaves the shop through ShopManager.ExitShop.
/// </summary>
public class LoadSceneButton : Button {
	public string scene;
	public bool locked;

	public override void Clicked() {
		if (locked) {
			return;
		}
		locked = true;
		if (name == "FightButton") {
			ShopManager.ExitShop();
		} else {
			LoadingManager.LoadScene(scene);
		}
	}
}
