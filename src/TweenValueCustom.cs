/*
 * Passes eased progress straight to a caller-supplied action, with no start or end values.
 */
using UnityEngine;

public class TweenValueCustom : TweenValue
{

    public TweenValueCustom(TweenValue.ProgressAction action, float duration, TweenType type) : base(duration, type)
    {
		UpdateValue = action;
  
    }
}
