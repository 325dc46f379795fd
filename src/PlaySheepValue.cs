/*
 * Keeps the play need between -60, which is 60% of LIMIT_MAX below zero, and 100, and counts it as
 * important whenever it is negative.
 */
using UnityEngine;

[System.Serializable]
public class PlaySheepValue : SheepValue
{
    public static float MAX_MOOD_CHANGE = 3f;

    public override bool IsImportant()
    {
        return value < 0;
    }

    public override void setValue(float newValue)
    {
        _value = Mathf.Clamp(newValue, LIMIT_MAX * -0.6f, LIMIT_MAX);

        if (constrainValue && _value <= LIMIT_LOW + 1f)
        {
            _value = LIMIT_LOW + 1f;
        }

        moodChange = 0.0f;

        if(_value < newValue && _value < LIMIT_LOW)
        {
            moodChange = MAX_MOOD_CHANGE;
        }
    }

    /// <summary>
    /// Half of the 1.0 that the other overrides return; the base returns 0.
    /// </summary>
    public override float ReduceValueLossDuringTutorial()
    {
        return 0.5f;
    }
}
