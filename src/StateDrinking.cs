using UnityEngine;

/// <summary>
/// The sheep drinks from its target (a puddle or other water) until it is no longer thirsty or
/// the water is gone.
/// </summary>
public class StateDrinking : StateEating
{
    protected override AnimationData GetAnimation()
    {
        return Animations.FullDrinking;
    }

    protected override SheepValue GetValue()
    {
        return mFlockSheep.water;
    }

    protected override float GetGain(Consumable consumable)
    {
        return consumable.waterValue;
    }
}
