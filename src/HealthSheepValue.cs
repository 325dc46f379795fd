/*
 * Clamps health to -100 through 0, so it never turns positive; constrainValue holds it at -49.
 */
using UnityEngine;

[System.Serializable]
public class HealthSheepValue : SheepValue
{
    public override void setValue(float newValue)
    {
        _value = Mathf.Clamp(newValue, LIMIT_MIN, 0);

        if (constrainValue && _value <= LIMIT_LOW + 1f)
        {
            _value = LIMIT_LOW + 1f;
        }
    }
}
