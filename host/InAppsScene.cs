// The InApps scene: the store's list of products, its back and restore buttons.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// The modal toolkit comes with a UI object through UIRoot, and the list toolkit comes without
	/// one; both go to InAppsManager and InAppList.
	/// </summary>
	static void InApps()
	{
		MainCamera();
		UIToolkit modalManager = UIRoot("ModalToolkit");
		UIToolkit uiManager = Add<UIToolkit>("ListToolkit");
		InAppsInputManager input = Add<InAppsInputManager>("InAppsInputManager");
		// The shop button checker lives on the input manager's own object.
		input.buttonChecker = input.gameObject.AddComponent<ShopButtonChecker>();
		InAppsManager m = Add<InAppsManager>("InAppsManager");
		m.uiManager = uiManager;
		m.modalManager = modalManager;
		// The list sits at z 50, the border at 100 and the background at 900.
		m.list = Obj("List", new Vector3(0, 0, 50)).transform;
		m.background = Obj("Background", new Vector3(0, 0, 900)).transform;
		m.border = Sprite("Border", null, new Vector3(0, 0, 100), ScreenInfo.Width, ScreenInfo.Height).GetComponent<PackedSprite>();
		m.backButton = Button("BackButton", null, new Vector3(-220, -440, 0), 160, 70, Anim("Back", 1)).gameObject;
		m.backButton.AddComponent<LoadSceneButton>();
		m.restoreButton = Button("RestoreButton", null, new Vector3(200, -440, 0), 200, 70, Anim("en", 1)).gameObject;
		// The restore component gets the PackedSprite on the restore button's object.
		m.restoreButton.AddComponent<InAppsRestoreButton>().sprite = m.restoreButton.GetComponent<PackedSprite>();
		InAppList list = Add<InAppList>("InAppList");
		list.mainManager = uiManager;
		list.textManager = modalManager;
	}
}
