/*
 * Wraps a new WaitForSeconds for coroutines to yield; it counts scaled game time.
 */
using UnityEngine;

public static class WaitFor
{
	public static YieldInstruction Seconds(float time)
	{
		return new WaitForSeconds(time);
	}
}
