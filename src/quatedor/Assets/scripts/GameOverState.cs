/*
 * Runs the game-over sequence for the state machine. Enter passes control to the GameManager,
 * pauses the bunker, saves player data and zooms the camera out onto the bunker, then shakes it
 * once the zoom completes. Execute sets off four explosions at random 0.4 to 0.8 second gaps and
 * then fades to dark red. When the fade completes, it shows a modal with the score or a failure
 * message. The survival best is updated on Enter, and that result decides whether the blinking
 * NewRecord label plays. Exit clears the fade, destroys the blink chain and hides the label.
 */
using UnityEngine;

public class GameOverState : FSMState<StateManager> {
	/// <summary>
	/// Seconds since the last explosion, reset after each one.
	/// </summary>
	float time = 0f;
	/// <summary>
	/// Delay before the next explosion; set to -999 after the fourth so the "&gt; 0f" check in
	/// Execute stops spawning.
	/// </summary>
	float nextExplosion = 0f;
	int explosionCount = 0;
	Camera main = null;
	bool isShaking = false;
	bool newRecord = false;
	TweenChain chain = null;
	public int Type()
	{
		return StateManager.GAMEOVER;
	}

	public void Enter(StateManager manager)
	{
		GameManager.GetInstance().Enter(manager);
		Bunker.PauseWithoutFlameGun();
		instance = this;
		time = 0f;
		explosionCount = 0;
		nextExplosion = Random.Range(0.4f, 0.8f);

		main = Camera.main;
		Vector2 finalPos = Bunker.Center;
		// One-second zoom to an orthographic size of 200 scaled by screen width, centred on the
		// bunker with y divided by 1.6 (a centre y of 160 gives 100); shaking starts only when it
		// completes.
		Go.to(main.transform, 1f, new TweenConfig().orthographicSize(200f * ScreenInfo.WidthFactor, false).position(new Vector3(finalPos.x, finalPos.y / 1.6f, -10f), false).setEaseType(EaseType.BackOut).onComplete(delegate(AbstractTween tween)
		{
			Shake(main.transform);
		}));

		PlayerInfo.Save();

		// The label is enabled but given alpha 0, so it stays invisible until the chain fades it
		// in.
		PauseObjects.NewRecord.renderer.enabled = true;
		PauseObjects.NewRecord.setAlpha(0f);
		Vector3 pos = PauseObjects.NewRecord.transform.position;
		pos.x = 0f;
		PauseObjects.NewRecord.transform.position = pos;
		
		chain = new TweenChain();
		// -1 makes the fade-in, hold, fade-out, hold cycle repeat until Exit destroys it.
		chain.setIterations(-1);
		chain.append(PauseObjects.NewRecord.alphaTo(0.2f, 1f, EaseType.Linear));
		chain.appendDelay(0.5f);
		chain.append(PauseObjects.NewRecord.alphaTo(0.2f, 0f, EaseType.Linear));
		chain.appendDelay(0.5f);
		
		// The && short-circuits, so the best score is only updated in survival mode.
		newRecord = PlayerInfo.IsSurvival && PlayerInfo.UpdateSurvivalBest(GameManager.KillCount, PlayerInfo.CurrentLevelObj.id);
	}

	public void Shake(Transform t)
	{
		isShaking = true;
	}

	public void Execute(StateManager manager)
	{
		time += Time.deltaTime;
		if(nextExplosion > 0f && time > nextExplosion)
		{
			nextExplosion = Random.Range(0.4f, 0.8f);
			Bunker.SpawnExplosion();
			SoundManager.PlaySound("rocket_hit", Random.Range(0.7f, 1.3f), Random.Range(0f, 0.2f));
			time = 0f;
			explosionCount++;
			// On the fourth explosion the sequence ends: the record label may start blinking and
			// the final fade begins.
			if(explosionCount >= 4)
			{
				time = 0f;
				nextExplosion = -999f;
				if(newRecord && PlayerInfo.IsSurvival)
				{
					chain.play();
				}
				Fading.SetColor(new Color(0x4f / 255.0f, 0x03 / 255.0f, 0x03 / 255.0f, 0f));
				Fading.SetOnCompleteHandler(delegate()
				{
					if(PlayerInfo.IsSurvival)
					{
						if(newRecord)
						{
							PauseObjects.ShowModal(TextManager.Get("NEW HIGH SCORE!") + "\n" + TextManager.Get("You scored ? points.").Replace("?", GameManager.KillCount.ToString()), 
							                       "GameOver", TextManager.Get("Again"), TextManager.Get("Exit"));
							// The score goes to the leaderboard only on a new survival record.
							string leaderBoardId = LevelInfo.GetLeaderBoardId(PlayerInfo.CurrentLevelObj.id);
							PlayerInfo.SetScoreToGameCenter(GameManager.KillCount, leaderBoardId);
						}
						else
						{
							PauseObjects.ShowModal(TextManager.Get("You scored ? points.").Replace("?", GameManager.KillCount.ToString()), 
							                       "GameOver", TextManager.Get("Again"), TextManager.Get("Exit"));
						}
					}
					else
					{
						PauseObjects.ShowModal(TextManager.Get("YOU FAILED!") + "\n" + TextManager.Get("And what now?"), 
						                       "GameOver", TextManager.Get("Again"), TextManager.Get("Exit"));
					}
				});
				Fading.Fade(2f, 1f);
			}
		}
		
		// Each frame moves the camera by up to 2 units horizontally and 1 vertically, relative to
		// where it already is.
		if(isShaking)
		{
			main.transform.Translate(Random.Range(-2f, 2f), Random.Range(-1f, 1f), 0f);
		}
	}

	public void Exit(StateManager manager)
	{
		Fading.Fade(0.3f, 0f);
		chain.destroy();
		PauseObjects.NewRecord.renderer.enabled = false;
	}

	static GameOverState instance;
}
