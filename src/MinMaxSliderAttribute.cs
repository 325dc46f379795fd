/*
 * Marks a float field with min and max limits.
 */
using UnityEngine;

public class MinMaxSliderAttribute : PropertyAttribute
{
	
	public float min;
	public float max;

	public MinMaxSliderAttribute( float _min, float _max )
	{
		this.min = _min;
		this.max = _max;
	}
}
