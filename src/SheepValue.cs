using UnityEngine;

/// <summary>
/// A Sheeps need is represented by an instance of SheepValue.
/// It can assume values between -100 and +100.
/// The meaning of the values is basically the same for all needs:
/// +100 means that the need is fulfilled completely, which is the best possible state.
/// 0 means that the sheep does not care.
/// -100 means that the need is not fulfilled at all. Usually, this will kill the sheep after a while.
/// </summary>
[System.Serializable]
public class SheepValue
{
    /// <summary>
    /// The declaration order runs from best to worst.
    /// </summary>
    public enum State
    {
        Satisfied,
        Normal,
        Low,
        VeryLow,
        Lethal,
    }

    public const float LIMIT_MIN = -100f;
    public const float LIMIT_LETHAL = -80f;
    public const float LIMIT_VERY_LOW = -60f;
    public const float LIMIT_LOW = -50f;
    public const float LIMIT_SATISFIED = 50f;
    public const float LIMIT_MAX = 100f;

    /// <summary>
    /// When set, every setValue keeps the value at -49 or above.
    /// </summary>
    public bool constrainValue = false;
    public Sprite ThoughtBubbleSprite = null;

    /// <summary>
    /// The current value of the need.
    /// This seems excessive, but it is the only way to allow constraining values in the underlying member
    /// </summary>
    [SerializeField]
    protected float _value = 0;
    public float valueInLastFrame = 0;

    public float moodChange = 0.0f;
    public float woolChange = 0.0f;
    public float healthChange = 0.0f;

    public float speed = 1f;

    /// <summary>
    /// Drift in value per second. It moves toward valueChangeOverTimeTarget in Update.
    /// </summary>
    public float valueChangeOverTime = 0.0f;
    public float valueChangeOverTimeTarget = 0.0f;

    //when this SheepValue is true, the sheep has a special attention behaviour. The sheep has priority attention.
    public bool hasAttentionSlot = false;

    public FlockSheep.Needs need;

    [HideInInspector]
    public float defaultMoodChange;
    [HideInInspector]
    public float defaultWoolChange;
    [HideInInspector]
    public float defaultHealthChange;
    [HideInInspector]
    public float defaultValueChangeOverTime;
    [HideInInspector]
    public float defaultValueChangeOverTimeTarget;
    [HideInInspector]
    public float defaultSpeed;

    public float defaultValue = 0f; // default value for reset

    private const float VALUE_CHANGE_OVER_TIME_TARGET_DELAY = 5f;
    private const float VALUE_CHANGE_OVER_TIME_MIN = -100f;
    private const float VALUE_CHANGE_OVER_TIME_MAX = 0f;

    /// <summary>
    /// The setter goes through the virtual setValue, so subclasses recompute their state and
    /// effects on every assignment.
    /// </summary>
    public float value
    {
        get
        {
            return _value;
        }
        set
        {
            setValue(value);
        }
    }

    private System.Type _tutorialType;
    public virtual System.Type tutorialType
    {
        get
        {
            return _tutorialType;
        }
    }

    public virtual bool IsImportant()
    {
        return value < LIMIT_LOW;
    }


    public virtual void setValue(float newValue)
    {
        _value = Mathf.Clamp(newValue, LIMIT_MIN, LIMIT_MAX);

        if (constrainValue && _value <= LIMIT_LOW + 1f)
        {
            _value = LIMIT_LOW + 1f;
        }
    }

    public void Update(float dt, bool decreaseValues = true)
    {
        // increasing the changes over time during approaching targetvalue
        if (valueChangeOverTime > 0 && value < 0)
        {
            value = Mathf.Min(value + valueChangeOverTime * dt, 0);
        }
        else if (valueChangeOverTime < 0 && value > LIMIT_MIN && decreaseValues)
        {
            value = Mathf.Max(value + valueChangeOverTime * dt, LIMIT_MIN);
        }
        if (valueChangeOverTime < valueChangeOverTimeTarget)
        {
            // Moves the drift toward its target at target/5 per second. For example, a target of
            // 10 climbs by 2 per second, reaching it from 0 in 5 seconds.
            valueChangeOverTime = Mathf.Min(valueChangeOverTime + dt * Mathf.Abs(valueChangeOverTimeTarget) / VALUE_CHANGE_OVER_TIME_TARGET_DELAY, valueChangeOverTimeTarget);
        }
        else if (valueChangeOverTime > valueChangeOverTimeTarget)
        {
            valueChangeOverTime = Mathf.Max(valueChangeOverTime - dt * Mathf.Abs(valueChangeOverTimeTarget != 0f ? valueChangeOverTimeTarget : valueChangeOverTime) / VALUE_CHANGE_OVER_TIME_TARGET_DELAY, valueChangeOverTimeTarget);
        }
    }

    public override string ToString()
    {
        return string.Format("[SheepValue: value={0}]", value);
    }

    public virtual void Reset()
    {
        // Assigning through the property recomputes subclass state as well.
        value = defaultValue;
        moodChange = defaultMoodChange;
        woolChange = defaultWoolChange;
        healthChange = defaultHealthChange;
        valueChangeOverTime = defaultValueChangeOverTime;
        valueChangeOverTimeTarget = defaultValueChangeOverTimeTarget;

        speed = defaultSpeed;

        hasAttentionSlot = false;
    }

    /// <summary>
    /// Creates the target if it is null. The value goes through the target's setValue, so its own
    /// clamps and constraints apply.
    /// </summary>
    public void CopyValuesTo<T>(ref T other) where T : SheepValue, new()
    {
        if (other == null)
        {
            other = new T();
        }
        other.setValue(this.value);
        other.valueChangeOverTime = this.valueChangeOverTime;
        other.valueChangeOverTimeTarget = this.valueChangeOverTimeTarget;
        other.healthChange = this.healthChange;
        other.moodChange = this.moodChange;
        other.woolChange = this.woolChange;
    }

    public virtual float ReduceValueLossDuringTutorial()
    {
        return 0.0f;
    }

    /// <summary>
    /// Returns the unclamped sum rather than the stored value. For example, a value of 90 plus 20
    /// returns 110 but stores 100.
    /// </summary>
    public static float operator +(SheepValue a, float b)
    {
        float val = a.value;
        float ret = val + b;

        a.setValue(ret);

        return ret;
    }

    public static float operator -(SheepValue a, float b)
    {
        float val = a.value;
        float ret = val - b;

        a.setValue(ret);

        return ret;
    }
}
