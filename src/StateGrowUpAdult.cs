/*
 * Plays the adult grow-up animation and ends the state shortly before the clip finishes. Success
 * is reported only if the timer ran out.
 */
using UnityEngine;

public class StateGrowUpAdult : ISheepState
{
    private float mTimer = 0.0f;

    /// <summary>
    /// No abort type can stop this state.
    /// </summary>
    public override bool CanBeAborted(AbortType abortType)
    {
        return false;
    }

    protected override void BeginState(ISheepState previousState)
    {
        mSheepAnimationController.ForcePlayAnimation(Animations.FullSheepGrowUp);
        mTimer = mSheepAnimationController.GetAnimationDuration(Animations.FullSheepGrowUp);
        // Ends 0.1 before the clip length, so the next state starts just before the last frame.
        mTimer -= 0.1f;

        ShadowMeshGenerator mesh = GetComponent<ShadowMeshGenerator>();
        // The shadow generator is optional and is updated only when one is present.
        if (mesh != null)
        {
            mesh.UpdatePosition();
        }
    }

    protected override void EndState(ISheepState nextState)
    {
        if (mTimer <= 0)
        {
            if (OnStateSucceded != null)
            {
                OnStateSucceded();
            }
        }
        else
        {
            if (OnStateFailed != null)
            {
                OnStateFailed();
            }
        }
    }

    void Update()
    {
        mTimer -= Time.deltaTime;
        if (mTimer <= 0.0f)
        {
            mSheepStateMachine.EndState();
        }
    }

    public override bool CanBeCrashed()
    {
        return false;
    }

    public override bool BounceOffTrampoline()
    {
        return false;
    }
}
