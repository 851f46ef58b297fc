using UnityEngine;

/// <summary>
/// Runs the game scene's states: GameManager first, then pause, tutorials, unit popups and game over.
/// The current state's Execute runs every frame.
/// </summary>
public class StateManager : MonoBehaviour {
	public const int GAME = 0;
	public const int PAUSE = 1;
	public const int TUTORIAL = 2;
	public const int GAMEOVER = 3;
	public const int UNITPOPUP = 4;

	private static StateManager _instance;
	private static FSMState<StateManager> currentState;

	public static FSMState<StateManager> CurrentState {
		get { return currentState; }
	}

	public static void ChangeState(FSMState<StateManager> state) {
		if (currentState != null) {
			currentState.Exit(_instance);
		}
		currentState = state;
		currentState.Enter(_instance);
	}

	void Awake() {
		_instance = this;
		currentState = null;
	}

	void Start() {
		ChangeState(GameManager.GetInstance());
	}

	void Update() {
		if (currentState != null) {
			currentState.Execute(this);
		}
	}
}
