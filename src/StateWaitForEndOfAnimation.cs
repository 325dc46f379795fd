using UnityEngine;

/// <summary>
/// The sheep plays one whole animation (e.g. drinking from the milk bottle after a shop item
/// was used on it) and the state ends when the animation is over. sourceItem is the shop item
/// that started it. Unless abortableByOtherState is set, only a forced abort ends it early.
/// </summary>
public class StateWaitForEndOfAnimation : ISheepState
{
    public ItemEnum sourceItem = ItemEnum.PlaceHolder;
    public AnimationData animationToEnd = null;
    public bool abortableByOtherState = true;

    private float mTimer = 0.0f;
    private float mAnimationDuration = 0.0f;
    private bool mAnimationEnded = false;

    public override bool CanBeAborted(AbortType abortType)
    {
        if (abortType == AbortType.kAbortForced)
        {
            return true;
        }
        return abortableByOtherState;
    }

    public override bool AllowThoughtBubble()
    {
        return false;
    }

    protected override void BeginState(ISheepState previousState)
    {
        SheepMover mover = GetComponent<SheepMover>();
        if (mover != null)
        {
            mover.StopMovement();
        }

        mTimer = 0.0f;
        mAnimationEnded = false;
        mAnimationDuration = mSheepAnimationController.GetAnimationDuration(animationToEnd);
        // Started from its first frame even if the same animation is already playing.
        mSheepAnimationController.ForcePlayAnimation(animationToEnd);
    }

    protected override void EndState(ISheepState nextState)
    {
        if (mAnimationEnded)
        {
            if (OnStateSucceded != null)
            {
                OnStateSucceded();
            }
        }
        else if (OnStateFailed != null)
        {
            OnStateFailed();
        }
    }

    void Update()
    {
        if (HasEnded())
        {
            return;
        }

        mTimer += Time.deltaTime;
        if (mTimer >= mAnimationDuration)
        {
            mAnimationEnded = true;
            mSheepStateMachine.EndState();
        }
    }
}
