using UnityEngine;

/// <summary>
/// A shop button: a bunker slot opens the list of its items; the store, Facebook, Twitter and free-medals
/// buttons (by name) do their own thing. It shows the equipped item's icon and a NEW badge.
/// </summary>
public class SlotButton : Button {
	public SlotEnum slotId;
	public SlotTypeEnum slotType;
	public PackedSprite icon;
	public PackedSprite newBadge;
	public PackedSprite highlight;

	public override void Clicked() {
		SoundManager.PlayClickSound();
		switch (name) {
		case "InAppsButton":
			LoadingManager.LoadScene("InApps");
			return;
		case "FacebookButton":
			ShopList.ShowModal(TextManager.Get("Share the game on Facebook and get 1000 medals!"), "ExtraMedalsFb");
			return;
		case "TwitterButton":
			ShopList.ShowModal(TextManager.Get("Share the game on Twitter and get 1000 medals!"), "ExtraMedalsTw");
			return;
		case "ExtraMedalsButton":
			AdsManager.NextAction = null;
			AdsManager.ShowAd(false, "rewardedVideoZone");
			return;
		}
		if (!PlayerInfo.IsSlotUnlocked(slotId)) {
			return;
		}
		Clicked(true);
		EnableNew(false);
		ShopManager.ShowList(this);
	}

	/// <summary>Shows the button selected or not.</summary>
	public void Clicked(bool selected) {
		if (highlight != null) {
			highlight.Hide(!selected);
		}
	}

	public void EnableNew(bool enable) {
		if (newBadge != null) {
			newBadge.Hide(!enable);
		}
	}

	/// <summary>"locked", "none" or an item id: the icon's animation of that name.</summary>
	public void SetIcon(string iconName) {
		if (icon == null) {
			return;
		}
		bool known = icon.HasAnim(iconName);
		icon.Hide(!known);
		if (known) {
			icon.PlayAnim(iconName);
			icon.PauseAnim();
		}
	}
}
