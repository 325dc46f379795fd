using System;
using UnityEngine;

/// <summary>
/// Scene component that holds the game's current state (reached as GlobalGameObjects.StateHandler).
/// The Pasture scene starts in Loading; MainMenuController moves it to Menu, to Transition while
/// the camera travels, and to Game when play starts. Every change raises OnStateChanged with the
/// previous and the new state, and GetLastState keeps the previous one.
/// </summary>
public class StateHandler : MonoBehaviour
{
	public enum State
	{
		None,
		Loading,
		MainMenu,
		Menu,
		Transition,
		Game,
		Pause,
		EnvironmentChange,
		CloudSaveReload,
	}

	/// <summary>
	/// Raised after every change, with (previous, current).
	/// </summary>
	public event Action<State, State> OnStateChanged;

	private State mState = State.Loading;
	private State mLastState = State.None;

	public State GetState()
	{
		return mState;
	}

	/// <summary>
	/// The state before the current one; None until the first change.
	/// </summary>
	public State GetLastState()
	{
		return mLastState;
	}

	/// <summary>
	/// Setting the state it already has changes nothing and raises no event.
	/// </summary>
	public void SetState(State state)
	{
		if (state == mState)
		{
			return;
		}

		mLastState = mState;
		mState = state;

		if (OnStateChanged != null)
		{
			OnStateChanged(mLastState, mState);
		}
	}
}
