/// <summary>
/// A state of the game scene's state machine (StateManager).
/// </summary>
public interface FSMState<T> {
	int Type();
	void Enter(T manager);
	void Execute(T manager);
	void Exit(T manager);
}
