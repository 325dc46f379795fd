using UnityEngine;

/// <summary>
/// Representation of a sheeps energy value. It is
/// split into low and lethal ranges.
/// </summary>
[System.Serializable]
public class EnergySheepValue : SheepValue
{
    private const float MAX_MOOD_CHANGE = -3.0f;

    private bool _isSleepy = false;
    public bool isSleepy
    {
        get 
        {
            // Recomputed on every read, based on whether the value is below -50.
            if (_value < LIMIT_LOW)
            {
                _isSleepy = true;
            }
            else
            {
                _isSleepy = false;
            }
            return _isSleepy;
        }
    }

    public State state = State.Normal;

    public override void setValue(float newValue)
    {
        State newState = State.Normal;
        moodChange = 0.0f;
        healthChange = 0.0f;
        woolChange = 0.0f;

        // The range is chosen from the previous value, not from newValue.
        if (_value < LIMIT_VERY_LOW)
        {
            newState = State.Lethal;

            // increasing moodChange towards -3 the closer _value gets to -100 (down from -60)
            float t = (_value - LIMIT_VERY_LOW) / -40.0f;
            // For example, a previous value of -80 gives t 0.5 and a mood change of -1.5.
            moodChange = MAX_MOOD_CHANGE * t;
        }
        else if (_value < LIMIT_LOW)
        {
            newState = State.Low;
        }
        else
        {
            // The drift is reset only in the normal range.
            int direction = (int)Mathf.Sign(newValue - _value); // +1 if value goes up, -1 if it gets lower
            if (direction != Mathf.Sign(valueChangeOverTime))
            {
                valueChangeOverTime = 0;
            }
        }

        _value = Mathf.Clamp(newValue, LIMIT_MIN, LIMIT_MAX);
        state = newState;

        if (constrainValue && _value <= LIMIT_LOW + 1f)
        {
            _value = LIMIT_LOW + 1f;
            state = State.Normal;
        }
    }
}
