/*
 * Runs a five-second looping demo in which the finger taps a silver medal to collect it. Start
 * saves the player's score, and InitAnimations and Exit write it back, so points from collecting
 * the demo medal are undone. Update skips the medal's appearing phase so it is idle when tapped.
 */
using UnityEngine;

public class MedalTutorial : BaseTutorial
{
	private Medal medal;

	private TweenChain chain;

	private int playerScore;

	public MedalTutorial()
	{
		id = "medal";
	}

	public override void SetName()
	{
		name = TextManager.Get("Collecting medals");
	}

	public override void Start()
	{
		animTime = 5f;
		playerScore = PlayerInfo.Score;
		base.Start();
	}

	public override void InitAnimations()
	{
		base.InitAnimations();
		// Writes back the saved score, undoing points from the last loop's collection.
		PlayerInfo.Score = playerScore;
		// A new medal spawns on each loop, a tenth of the screen right and a tenth down.
		medal = UnitFactory.SpawnSilverMedal(new Vector3(ScreenInfo.Width * 0.1f, -ScreenInfo.Height * 0.1f, 600f), bunkerSM);
		Vector3 position = finger.transform.position;
		position.x = -ScreenInfo.Width / 4f;
		position.y = -ScreenInfo.Height / 3f;
		finger.transform.position = position;
		SMUtils.setAlpha(finger, 0f);
		chain = new TweenChain();
		chain.appendDelay(0.7f);
		chain.append(SMUtils.alphaTo(finger, 0.4f, 1f));
		// The target is the medal's position when the chain is built.
		chain.append(Go.to(finger.transform, 0.75f, new TweenConfig().position(medal.transform.position, false).setEaseType(EaseType.CubicOut)));
		chain.append(Go.to(finger.transform, 0.3f, new TweenConfig().scale(0.6f, false).position(new Vector3(0f, -ScreenInfo.Height / 30f, 0f), true)));
		chain.append(DummyTween(delegate
		{
			medal.Collect();
		}));
		chain.append(Go.to(finger.transform, 0.3f, new TweenConfig().scale(1f, false)));
		// A relative move, a quarter of the screen right and a quarter down from the tap point.
		chain.append(Go.to(finger.transform, 0.5f, new TweenConfig().position(new Vector3(ScreenInfo.Width / 4f, -ScreenInfo.Height / 4f, 1f), true).setEaseType(EaseType.CubicIn)));
		chain.append(SMUtils.alphaTo(finger, 0.4f, 0f));
		chain.play();
	}

	public override void DestroyAnimations()
	{
		base.DestroyAnimations();
	}

	public override void Update()
	{
		base.Update();
		// Each frame an appearing medal is set idle, so it stays in place for the tap.
		if (medal.IsAppearing)
		{
			medal.SetIdle();
		}
	}

	public override void Exit()
	{
		chain.destroy();
		base.Exit();
		medal.gameObject.active = false;
		Debugger.Log(playerScore);
		PlayerInfo.Score = playerScore;
		// The score display goes back to the game's bunker manager on the normal layer.
		ScoreDisplay.SwitchToLayer(UnitFactory.BunkerSM, LAYER_NORMAL);
	}
}
