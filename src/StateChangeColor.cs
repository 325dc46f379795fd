/*
 * Recolours the sheep's wool while a brush effect plays: it starts the colorize animation, waits
 * until the effect's animator reports the brush clip, then fades from the starting colour towards
 * targetColor and ends itself after that clip's length. Ending applies targetColor and advances
 * the multi-colour challenge in every case; success means the full clip length elapsed. Aborts by
 * another state or by a shop item are refused.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Sheep/States/StateChangeColor")]
public class StateChangeColor : ISheepState
{
    public  SheepColor targetColor     = SheepColor.kWhite;

    private float      mTimer          = 0.0f;
    /// <summary>
    /// Zero means the brush clip's length has not been read yet; the timer does not advance until
    /// it has.
    /// </summary>
    private float      mDuration       = 0f;
    /// <summary>
    /// Seconds over which the fade runs from start to target colour.
    /// </summary>
    private float      mPaintDuration  = 3f;

    private SheepColor mStartColor     = SheepColor.kWhite;

	public override bool CanBeAborted(AbortType abortType)
	{
        if (abortType == AbortType.kAbortByState || abortType == AbortType.kAbortByShopItem)
            return false;

        return true;
	}

    protected override void BeginState(ISheepState previousState)
    {
        float oldMood = mFlockSheep.mood;
        // Mood is held at 100 only while the colorize animation starts and is then restored, so
        // this state leaves the stored mood unchanged.
        mFlockSheep.mood = 100f;

        if (mSheepAnimationController.isBaby)
        {
            mSheepAnimationController.PlayAnimation(Animations.BabyFullColorize);
        }
        else
        {
            mSheepAnimationController.PlayAnimation(Animations.FullColorize);
        }

        mStartColor = mSheepAnimationController.GetWoolColorType();

        mFlockSheep.mood = oldMood;
    }
        
    protected override void EndState(ISheepState nextState)
    {
        // Applied even when the state is cut short, so an interrupted fade still ends on the
        // target colour.
        mSheepAnimationController.SetSheepColor(targetColor, true);

		GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeMultiColor>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);

		if (mTimer >= mDuration)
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

    private void Update()
    {
        // Polls the effect instance's animator until its base layer reports the adult or baby
        // brush clip; this step relies on the ItemEffectController and its effect instance being
        // present.
        if (mDuration == 0f)
        {
            ItemEffectController controller = GetComponent<ItemEffectController>();
            GameObject go = controller.GetEffectInstance();
            AnimatorStateInfo info = go.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
            string name = mSheepAnimationController.isBaby ? "item_brush_baby" : "item_brush_man";

            if (info.IsName(name))
            {
                mDuration = info.length;
            }
        }
        else
        {
            mTimer += Time.deltaTime;

            // Measured against the fixed 3 s fade, not the clip length: at 1.5 s the fraction is
            // 0.5, and it goes past 1 if the clip runs longer than 3 s.
            float percent = mTimer / mPaintDuration;
            mSheepAnimationController.FadeSheepColor(mStartColor, targetColor, percent, true); 

            if (mTimer >= mDuration)
            {
                mSheepStateMachine.EndState();
            }
        }
    }
}
