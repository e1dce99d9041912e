// The back button's state machine: states are entered, run each frame and left in order.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StateMachineTests : GameTest
{
	/// <summary>
	/// Static because the states are made by CreateFSMState, not by the test, and have no reference
	/// to the test instance. It is cleared at the start of the test.
	/// </summary>
	static readonly List<string> calls = new List<string>();

	class Recording : FSM<BackButtonManager>.FSMState
	{
		public string label;
		public FSM<BackButtonManager>.FSMState next;
		public override void Init() { calls.Add("init"); }
		public override void Enter() { calls.Add("enter " + label); }
		public override void Execute()
		{
			calls.Add("execute " + label);
			// Changing state inside Execute exits this state and enters the next one in the same
			// frame.
			if (next != null) ChangeState(next);
		}
		public override void Exit() { calls.Add("exit " + label); }
	}

	[Fact]
	public void StatesAreEnteredRunAndLeftInOrder()
	{
		calls.Clear();
		Make("BackButtonManager", go => go.AddComponent<BackButtonManager>());
		BackButtonManager manager = BackButtonManager.Instance;
		// Each created state runs Init once, which gives the two leading "init" entries. The
		// manager becomes its owner.
		Recording b = manager.Fsm.CreateFSMState<Recording>();
		Recording a = manager.Fsm.CreateFSMState<Recording>();
		a.label = "a"; b.label = "b";
		Assert.Same(manager, a.owner);
		a.next = b;

		manager.ChangeState(a);
		Loop.Step(Frame);
		Loop.Step(Frame);
		// Frame one enters and runs a, then leaves it for b. Frame two enters b and runs it. b has
		// no next, so it stays current.
		Assert.Equal(new[] { "init", "init", "enter a", "execute a", "exit a", "enter b", "execute b" }, calls);
		Assert.Same(b, manager.Fsm.GetCurrentState());
	}
}
