/*
 * Keeps one current ISheepState component on the sheep and swaps states in a fixed order: stop
 * movement, stop the old state, initialize and start the new one, then destroy the old component
 * and notify listeners. ForceState is the public way in, and EndState stops the current state and
 * falls back to StateIdle. After SheepDies, new states are rejected until Reset clears the flag
 * and rebuilds from a fresh idle state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[AddComponentMenu("CloudsAndSheep/Sheep/SheepStateMachine")]
public class SheepStateMachine : MonoBehaviour, IResetable
{
    private ISheepState      mState = null;

    private SheepMover       mSheepMover;
    private FlockSheep       mFlockSheep;
    
    /// <summary>
    /// Set by SheepDies and cleared only by Reset; while set, ReplaceState ignores requests.
    /// </summary>
    private bool mSheepDying = false;
    
    public  delegate void    StateChanged();
    public  StateChanged     OnStateChanged;
    
    private void Awake()
    {
        mSheepMover = GetComponent<SheepMover>();
        mFlockSheep = GetComponent<FlockSheep>();
    }

    private void ReplaceState(ISheepState newState)
    {
        if (newState == null || mSheepDying)
        {
            return;
        }

        mSheepMover.StopMovement();

        ISheepState oldState = mState;
        // mState is assigned before StopState, so anything the old state triggers while stopping
        // sees the new state as current.
        mState = newState;
        
        if (oldState != null)
        {
            oldState.StopState(newState);
        }
        
        // States can exit in StopState
        if (mState == null)
        {
            return;
        }
        
        // InitializeState has to come first because StartState calls SetEnergyFactor, which uses
        // the cached FlockSheep.
        mState.InitializeState();
        mState.StartState(oldState);

        if (oldState != null)
        {
            // The old component is destroyed only after the new state has started, so BeginState
            // can still read it as previousState.
            DestroyImmediate(oldState);
        }

        mFlockSheep.SetThoughtBubbleVisibilty(newState.AllowThoughtBubble());
        
        if (OnStateChanged != null)
        {
            OnStateChanged();
        }
    }

    public void EndState()
    {
        if (mState != null)
        {
            ISheepState oldState = mState;
            oldState.StopState(null);
            DestroyImmediate(oldState);
            
            // After DestroyImmediate a Unity object compares equal to null, so this holds unless a
            // callback raised during StopState already forced another state.
            if (mState == null)
            {
                ForceState(gameObject.AddComponent<StateIdle>());
            }
        }
    }

    public void ForceState(ISheepState state)
    {
        if (!mSheepDying)
        {
            ReplaceState(state);
        }
        else
        {
            // The rejected state component, which the caller has usually just added, is removed
            // instead of being left on the GameObject.
            Destroy(state);
        }
    }

    public ISheepState GetCurrentState()
    {
        return mState;
    }

    public void SheepDies()
    {
        mSheepDying = true;
    }
    
    public void Reset()
    {
        mSheepDying = false;
        
        // Destroy is deferred to the end of the frame, so clearing mState before ReplaceState
        // keeps it from stopping or destroying one of these states again.
        IEnumerable<Component> states = GetComponents<Component>().Where( x => x is ISheepState );
        foreach (ISheepState state in states)
        {
            Destroy(state);
        }
        
        mState = null;
        ReplaceState(gameObject.AddComponent<StateIdle>());
    }
}
