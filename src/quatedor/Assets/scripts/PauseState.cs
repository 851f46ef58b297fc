/*
 * Drives the pause menu. Enter takes the menu widgets from PauseObjects and sets the level or
 * survival caption and the sound icon. It slides each widget to its place with staggered tweens
 * and dims the screen. Input stays locked until the last tween lands. Execute resumes the game on
 * Escape or O and sends mouse clicks through the button checker, whose clicks arrive at the static
 * ButtonClicked and are routed by object name. Exit slides the widgets 1000 units to the right.
 * The static inputLocked and pauseClosed flags show other code whether the menu accepts input and
 * whether it has fully left.
 */
using UnityEngine;

public class PauseState : FSMState<StateManager> {
    public TextMesh resume;
    public TextMesh restart;
    public TextMesh exit;
    public TextMesh levelDay;
    public PackedSprite soundButton;
    public Transform[] elements;

    static PauseState instance = null;
    /// <summary>
    /// Shared lock: true while widgets tween in or out and while a confirmation modal is open;
    /// Execute ignores all input while it is set.
    /// </summary>
    public static bool inputLocked;
    /// <summary>
    /// False from Enter until the last exit tween completes.
    /// </summary>
    public static bool pauseClosed = true;

    public int Type() {
        return StateManager.PAUSE;
    }

    public void Enter(StateManager manager) {
        PauseButton.ShouldCheckClick = false;
        pauseClosed = false;

        DamageDisplay.ShowText();
        DamageDisplay.SyncTextToFading(true);

        instance = this;
        inputLocked = true;

        resume = PauseObjects.Resume;
        restart = PauseObjects.Restart;
        exit = PauseObjects.Exit;
        levelDay = PauseObjects.LevelDay;
        if(PlayerInfo.IsSurvival) {
            levelDay.text = TextManager.Get("Survival mode");
        } else {
            // The day index is zero-based, so day 0 is shown as "Phase 1".
            levelDay.text = PlayerInfo.CurrentLevelObj.Name() + ", " + TextManager.Get("Phase") + " " + (PlayerInfo.CurrentLevelDay + 1);
        }
        soundButton = PauseObjects.SoundButton;
        if(PlayerInfo.SoundEnabled) {
            soundButton.PlayAnim("on");
        } else {
            soundButton.PlayAnim("off");
        }
        // Playing then pausing the animation holds the "on" or "off" frame as a static icon.
        soundButton.PauseAnim();

        Transform nextLevel = null;
        Transform nextDay = null;
        GameObject tmpObj = GameObject.Find("NextLevel");
        if(tmpObj != null) {
            nextLevel = tmpObj.transform;
        }
        tmpObj = GameObject.Find("NextDay");
        if(tmpObj != null) {
            nextDay = tmpObj.transform;
        }

        // The next-level and next-day buttons join the menu only if both objects exist in the
        // scene and the mode is not survival.
        if(nextLevel != null && nextDay != null && (!PlayerInfo.IsSurvival)) {
            elements = new Transform[] {resume.transform, restart.transform, exit.transform, levelDay.transform, nextLevel, nextDay, soundButton.transform};
        } else {
            elements = new Transform[] {resume.transform, restart.transform, exit.transform, levelDay.transform, soundButton.transform};
        }

        // positionsFixed is static, so this runs once across all pause entries. Each x is scaled
        // about x = 1000: with a width factor of 1.5, x = 1400 becomes 1000 + 400 × 1.5 = 1600.
        if(!positionsFixed) {
            foreach(Transform element in elements) {
				Vector3 pos = element.position;
                pos.x = 1000 + (pos.x - 1000) * ScreenInfo.WidthFactor;
                element.position = pos;
            }
            positionsFixed = true;
        }

        // Element i tweens over 0.3 + 0.1·i seconds, so with 7 elements the last takes 0.9 s.
        int index = 0;
        float delay = 0.1f;
        foreach(Transform el in elements) {
			Vector3 pos = el.position;
            pos.x = 0f;
            // Everything centres at x = 0 except these four, which are placed by fractions of the
            // screen width.
            if(el == levelDay.transform) {
                pos.x = -ScreenInfo.Width / 3f;
            } else if(el == soundButton.transform) {
                pos.x = ScreenInfo.Width / 2.5f;
            } else if(el == nextLevel) {
                pos.x = -ScreenInfo.Width / 4f;
            } else if(el == nextDay) {
                pos.x = ScreenInfo.Width / 4f;
            }

            // Only the last and longest tween unlocks input, so every element has landed by then.
            if(index != elements.Length - 1) {
                Go.to(el, 0.3f + index * delay, new TweenConfig()
                .position(pos, false)
                .setEaseType(EaseType.BackOut)
                );
            } else {
                Go.to(el, 0.3f + index * delay, new TweenConfig()
                .position(pos, false)
                .setEaseType(EaseType.BackOut)
                .onComplete(delegate(AbstractTween tween) {
                    inputLocked = false;
                })
                );
            }
            index++;
        }
        Fading.Fade(0.3f, 0.5f);
    }

    public void Execute(StateManager manager) {
        if(inputLocked) {
            return;
        }
        // Escape only resumes while the state machine is still in the pause state.
        if(Input.GetKeyUp(KeyCode.Escape)) {
            if(StateManager.CurrentState.Type() == StateManager.PAUSE) {
                StateManager.ChangeState(GameManager.GetInstance());
            }
        }

        if(Input.GetKeyDown(KeyCode.O)) {
            StateManager.ChangeState(GameManager.GetInstance());
        }

        if(Input.GetMouseButtonDown(0)) {
            // The checker's result becomes the new lock state.
            inputLocked = GameManager.ButtonChecker.Clicked();
        }
    }

    public void Exit(StateManager manager) {
        inputLocked = true;
        pauseClosed = false;
        Fading.Fade(0.3f, 0f);
        int index = 0;
        float delay = 0.1f;
        // Exit uses the same stagger with a relative +1000 x move; the last tween's completion
        // marks the menu as closed.
        foreach(Transform el in elements) {
            if(index == elements.Length - 1) {
                Go.to(el, 0.3f + index * delay, new TweenConfig()
                .position(new Vector3(1000, 0, 0), true)
                .setEaseType(EaseType.BackIn)
                .onComplete(delegate(AbstractTween tween) {
                    pauseClosed = true;
                })
                );
            } else {
                Go.to(el, 0.3f + index * delay, new TweenConfig()
                .position(new Vector3(1000, 0, 0), true)
                .setEaseType(EaseType.BackIn)
                );
            }
            index++;

        }
    }

    /// <summary>
    /// Routes to the instance stored by the most recent Enter; it needs Enter to have run first.
    /// </summary>
    public static void ButtonClicked(string name) {
        instance._ButtonClicked(name);
    }

    /// <summary>
    /// Restart and Exit only open a confirmation modal tagged with the button name and keep input
    /// locked. Names that match no case leave the lock unchanged.
    /// </summary>
    public void _ButtonClicked(string name) {
        switch(name) {
        case "ResumeText":
            inputLocked = true;
            StateManager.ChangeState(GameManager.GetInstance());
            break;
        case "RestartText":
            inputLocked = true;
            PauseObjects.ShowModal(TextManager.Get("Do you really want to restart current phase?"), name);
            break;
        case "ExitText":
            inputLocked = true;
            PauseObjects.ShowModal(TextManager.Get("Do you really want to exit to the menu?"), name);
            break;
        case "SoundButton":
            ToggleSound();
            break;
        // The state switches back to the game before the level or day is ended.
        case "NextLevel":
            inputLocked = true;
            StateManager.ChangeState(GameManager.GetInstance());
            GameManager.EndOfLevel();
            break;
        case "NextDay":
            inputLocked = true;
            StateManager.ChangeState(GameManager.GetInstance());
            GameManager.EndOfDay();
            break;
        default:
            break;
        }
    }

    public void ToggleSound() {
        UVAnimation currentAnim = soundButton.GetCurAnim();
        // A missing animation counts as "on", so the first toggle turns sound off.
        if(currentAnim == null || currentAnim.name == "on") {
            soundButton.PlayAnim("off");
            PlayerInfo.SoundEnabled = false;
        } else {
            soundButton.PlayAnim("on");
            PlayerInfo.SoundEnabled = true;
            // The click sound plays only after sound is enabled, so turning it off is silent.
            SoundManager.PlayClickSound();
        }
        soundButton.PauseAnim();
        inputLocked = false;
    }

    private static bool positionsFixed = false;

}
