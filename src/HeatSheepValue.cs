/*
 * Maps the heat need into a State and per-update mood, health and wool penalties. The case is
 * chosen from the stored value before the update. The penalties grow linearly from LIMIT_LOW down
 * to LIMIT_LETHAL and are full below that. The value is capped at MAX_HEAT rather than LIMIT_MAX,
 * and isFreezing reports whether the last update produced health loss.
 */
using UnityEngine;

[System.Serializable]
public class HeatSheepValue : SheepValue
{
    private const float MAX_MOOD_CHANGE = -3.0f;
    private const float MAX_HEALTH_CHANGE = -1.0f;
    private const float MAX_WOOL_CHANGE = -1.0f;
    /// <summary>
    /// Upper clamp for heat, used in place of LIMIT_MAX.
    /// </summary>
    private const float MAX_HEAT = 25f;

    private bool _isFreezing = false;
    public bool isFreezing
    {
        get
        {
            // Reads healthChange from the last setValue, not the value itself.
            if(healthChange < 0)
            {
                _isFreezing = true;
            }
            else
            {
                _isFreezing = false;
            }
            return _isFreezing;
        }
    }

    public static readonly float[] heatByWoolsize = new float[]{0.0f, 0.75f, 1.5f, 1.75f, 2.0f, 2.25f};

    public State state = State.Normal;

    public override System.Type tutorialType
    {
        get
        {
            return typeof(TutorialHeat);
        }
    }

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

        if (_value < LIMIT_LETHAL)
        {
            newState = State.Lethal;
            moodChange = MAX_MOOD_CHANGE;
            healthChange = MAX_HEALTH_CHANGE;
            woolChange = MAX_WOOL_CHANGE;
        }
        else if (_value < LIMIT_LOW)
        {
            newState = State.Low;

            // t is 0 at -50 and 1 at -80, so a stored -65 gives t 0.5 and mood -1.5, health -0.5
            // and wool -0.5.
            float t = (_value - LIMIT_LOW) / (-LIMIT_LOW + LIMIT_LETHAL);

            moodChange = MAX_MOOD_CHANGE * t;
            healthChange = MAX_HEALTH_CHANGE * t;
            woolChange = MAX_WOOL_CHANGE * t;
        }
        else
        {
            int direction = (int)Mathf.Sign(newValue - _value); // +1 if value goes up, -1 if it gets lower
            if (direction != Mathf.Sign(valueChangeOverTime))
            {
                valueChangeOverTime = 0;
            }
        }
        // Health loss is dropped whenever the new value is above the stored one.
        if(newValue - _value > 0 && healthChange < 0.0f)
        {
            healthChange = 0.0f;
        }

        _value = Mathf.Clamp(newValue, LIMIT_MIN, MAX_HEAT);
        state = newState;

        if (constrainValue && _value <= LIMIT_LOW + 1f)
        {
            _value = LIMIT_LOW + 1f;
            state = State.Normal;
        }
    }

    /// <summary>
    /// Overrides the base result of 0.
    /// </summary>
    public override float ReduceValueLossDuringTutorial()
    {
        return 1.0f;
    }
    
}
