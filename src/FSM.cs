/*
 * Finite-state machine for an owner of type T. States are made through CreateFSMState, which hands
 * each one its owner and this machine and then runs its Init. ChangeState runs Exit on the current
 * state and Enter on the new one, and Update runs Execute on the current state once per call.
 */
public class FSM<T>
{
	private T owner;
	private FSMState currentState;

	public FSM(T _owner)
	{
		owner = _owner;
	}

	#region States
	public S CreateFSMState<S>() where S : FSMState, new()
	{
		S state = new S();
		state.owner = owner;
		state.fsm = this;
		state.Init();
		return state;
	}

	public void ChangeState(FSMState _state)
	{
		if (currentState != null)
		{
			currentState.Exit();
		}

		currentState = _state;

		if (currentState != null)
		{
			currentState.Enter();
		}
	}

	public void Update()
	{
		if (currentState != null)
		{
			currentState.Execute();
		}
	}

	public FSMState GetCurrentState()
	{
		return currentState;
	}
	#endregion

	/// <summary>
	/// Base of every state. Init runs once when the machine creates the state; Enter, Execute and
	/// Exit run as the machine changes and updates states.
	/// </summary>
	public abstract class FSMState
	{
		public T owner;

		/// <summary>
		/// The machine that created this state, so a state can change state by itself.
		/// </summary>
		internal FSM<T> fsm;

		public virtual void Init()
		{
		}

		public virtual void Enter()
		{
		}

		public virtual void Execute()
		{
		}

		public virtual void Exit()
		{
		}

		public void ChangeState(FSMState _state)
		{
			fsm.ChangeState(_state);
		}
	}
}
