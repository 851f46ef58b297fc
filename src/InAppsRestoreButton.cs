/*
 * On click, fades its sprite out and back in, then asks SmartIAP to restore completed
 * transactions, dims the store list and locks shop input; later clicks are ignored because only
 * Start clears locked.
 */
using UnityEngine;

public class InAppsRestoreButton : Button
{
	public SpriteRoot sprite;
	private bool locked = false;
	
	void Start()
	{
		locked = false;
	}

	void Update()
	{
	}
	
	public override void Clicked()
	{
		if(locked)
		{
			return ;
		}
		
		if(sprite != null)
		{
			sprite.alphaTo(0.25f, 0.0f).setOnCompleteHandler((tween) => {sprite.alphaTo(0.25f, 1.0f).setOnCompleteHandler((tween2) => {
				SmartIAP.Instance().RestoreCompletedTransactions();
			});});
		}
		else
		{
			SmartIAP.Instance().RestoreCompletedTransactions();
		}
		
		Debugger.Log("restoring purchases");
		InAppList.Fade(0.25f, 1.0f, true);
		locked = true;
		ShopButtonChecker.InputLocked = true;
	}
}
