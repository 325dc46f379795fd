/*
 * Maps the poison need into a State and mood, health and wool penalties, with a latched isPoisoned
 * flag. The flag is set once the value drops below LIMIT_LOW and cleared only once it rises above
 * LIMIT_LITTLE. setValue chooses its case from the stored value before the update: full penalties
 * below -80, scaled penalties from -80 to -50, and penalties between -50 and -40 only while the
 * flag is still set.
 */
using UnityEngine;

[System.Serializable]
public class PoisonSheepValue : SheepValue
{
    private const float MAX_MOOD_CHANGE = -3.0f;
    private const float MAX_HEALTH_CHANGE = -1.0f;
    private const float MAX_WOOL_CHANGE = -1.0f;

    /// <summary>
    /// Upper edge of the latch: between -50 and -40 the flag keeps whatever it last was.
    /// </summary>
    public const float LIMIT_LITTLE = -40f;

    private bool _isPoisoned = false;
    public bool isPoisoned
    {
        get
        {
            // Reading this property updates the flag, so its result depends on when it was last
            // read.
            if (_isPoisoned && _value > LIMIT_LITTLE)
            {
                _isPoisoned = false;
            }
            else if (!_isPoisoned && _value < LIMIT_LOW)
            {
                _isPoisoned = true;
            }
            return _isPoisoned;
        }
    }

    public State state = State.Normal;

    public override System.Type tutorialType
    {
        get
        {
            return typeof(TutorialPoison);
        }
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

            // t is 0 at -40 and 1 at -80, so -60 gives t 0.5, and mood -1.5, health -0.5 and wool
            // -0.5.
            float t = (_value - LIMIT_LITTLE) / (LIMIT_LITTLE);

            moodChange = Mathf.Lerp(0, MAX_MOOD_CHANGE, t);
            healthChange = Mathf.Lerp(0, MAX_HEALTH_CHANGE, t);
            woolChange = Mathf.Lerp(0, MAX_WOOL_CHANGE, t);
        }
        else if (_value < LIMIT_LITTLE)
        {
            // Only penalises if the flag was set by an earlier drop below -50; -45 then gives t
            // 0.125 and mood -0.375.
            if (isPoisoned)
            {
                float t = (_value - LIMIT_LITTLE) / (LIMIT_LITTLE);

                moodChange = Mathf.Lerp(0, MAX_MOOD_CHANGE, t);
                healthChange = Mathf.Lerp(0, MAX_HEALTH_CHANGE, t);
                woolChange = Mathf.Lerp(0, MAX_WOOL_CHANGE, t);
            }
        }
        else
        {
            int direction = (int)Mathf.Sign(newValue - _value); // +1 if value goes up, -1 if it gets lower
            if (direction != Mathf.Sign(valueChangeOverTime))
            {
                valueChangeOverTime = 0;
            }
        }

        // Unlike heat, a rising value here still keeps any health loss.
        _value = Mathf.Clamp(newValue, LIMIT_MIN, LIMIT_MAX);
        state = newState;

        if (constrainValue && _value <= LIMIT_LOW + 1f)
        {
            _value = LIMIT_LOW + 1f;
            state = State.Normal;
        }
    }

    public override void Reset()
    {
        base.Reset();
        // Clears the latch so a reset sheep does not stay poisoned until the value passes -40.
        _isPoisoned = false;
    }

    public override float ReduceValueLossDuringTutorial()
    {
        // Overrides the base result of 0.
        return 1.0f;
    }
}
