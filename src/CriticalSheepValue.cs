/*
 * Turns a need's value into a State and into mood, health and wool deltas that the sheep applies
 * elsewhere. setValue picks the case from the incoming value when it is positive, and from the
 * stored value before the update when it is zero or negative. Health loss is then dropped if the
 * value is rising. Finally the value is clamped and optionally held just above LIMIT_LOW.
 */
using UnityEngine;

/// <summary>
/// Representation of a sheeps critical value. It is
/// split into low, very low, lethal and satisfied ranges.
/// </summary>
[System.Serializable]
public class CriticalSheepValue : SheepValue
{
    private const float MAX_MOOD_CHANGE = -3.0f;
    private const float MAX_HEALTH_CHANGE = -1.0f;
    private const float MAX_WOOL_CHANGE = -3.0f;

    public State state = State.Normal;

    public override bool IsImportant()
    {
        return value < -25f;
    }

    public override void setValue(float newValue)
    {
        State newState = State.Normal;
        moodChange = 0.0f;
        healthChange = 0.0f;
        woolChange = 0.0f;

        if (newValue > 0.0f)
        {
            // Health gain grows with the new value, for example 100 gives 0.25 and 40 gives 0.1.
            healthChange = 0.25f * newValue / 100f;
            if (newValue > LIMIT_SATISFIED)
            {
                newState = State.Satisfied;
                moodChange = 1.0f;
                woolChange = 0.05f;
            }
        }
        else if (_value < LIMIT_LETHAL) 
        {
            newState = State.Lethal;
            moodChange = MAX_MOOD_CHANGE;
            healthChange = MAX_HEALTH_CHANGE;
            woolChange = MAX_WOOL_CHANGE;
        }
        else if (_value < LIMIT_VERY_LOW)
        {
            newState = State.VeryLow;

            // t runs from 0 at -60 to 1 at -80, so a stored -70 gives t 0.5, mood -4, health -0.5
            // and wool -2.
            float t = (_value - LIMIT_VERY_LOW) / (LIMIT_LETHAL - LIMIT_VERY_LOW);

            moodChange = Mathf.Lerp(-5.0f, MAX_MOOD_CHANGE, t);
            healthChange = MAX_HEALTH_CHANGE * t;
            woolChange = Mathf.Lerp(-1.0f, MAX_WOOL_CHANGE, t);
        }
        else if (_value < LIMIT_LOW)
        {
            newState = State.Low;
            moodChange = -1.5f;
            woolChange = -1.0f;
        }

        // Unity's Mathf.Sign returns 1 for zero, so an unchanged value, or a drift of zero, counts
        // as upward.
        int direction = (int)Mathf.Sign(newValue - _value); // +1 if value goes up, -1 if it gets lower
        if (direction != Mathf.Sign(valueChangeOverTime))
        {
            valueChangeOverTime = 0;
        }
        // A rising value never costs health, even while it is still in a very low or lethal range.
        if(direction > 0 && healthChange < 0.0f)
        {
            healthChange = 0.0f;
        }
        _value = Mathf.Clamp(newValue, LIMIT_MIN, LIMIT_MAX);
        state = newState;

        // The deltas computed above are kept; only the value and the state are overridden to -49
        // and Normal.
        if (constrainValue && _value <= LIMIT_LOW + 1f)
        {
            _value = LIMIT_LOW + 1f;
            state = State.Normal;
        }
    }

    public override void Reset()
    {
        base.Reset();
        state = State.Normal;
    }

    /// <summary>
    /// Overrides the base result of 0.
    /// </summary>
    public override float ReduceValueLossDuringTutorial()
    {
        return 1.0f;
    }
}
