/*
 * Shows a reload label and a progress bar with 0.3 second fades. The bar is drawn through its
 * material's _CutOff value: ShowReloading and HideReloading set it to 1, and SetProgress passes
 * the fraction still left.
 */
using UnityEngine;

public class Reloading : MonoBehaviour {
 
	public PackedSprite reloading;
	public PackedSprite reloadingBar;
	
	void Start () {
		reloading.Hide(true);
		reloadingBar.Hide(true);
	}
	
	void Update () {
	
	}
	
	
	public void ShowReloading() {
		SMUtils.alphaFromTo(reloading, 0.3f, 0, 1);
		SMUtils.alphaFromTo(reloadingBar, 0.3f, 0, 1);
		reloadingBar.renderer.material.SetFloat("_CutOff", 1);
		reloading.DoAnim(TextManager.language);
	}
	
	public void HideReloading() {
		SMUtils.alphaFromTo(reloading, 0.3f, 1, 0);
		SMUtils.alphaFromTo(reloadingBar, 0.3f, 1, 0);
		reloadingBar.renderer.material.SetFloat("_CutOff", 1);
	}
	
	public void SetProgress(float progress) {
		reloadingBar.renderer.material.SetFloat("_CutOff", progress);
	}
}
