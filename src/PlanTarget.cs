/*
 * Decides which state type an agent uses when it targets this object, and at what offset it
 * stands.
 */
using System;
using UnityEngine;

public class PlanTarget : MonoBehaviour
{
	public TextAsset defaultState;
	private Type defaultStateType;

	public Type GetDefaultAction(bool isBaby)
	{
		// lazy initialization
		if (this.defaultState != null && defaultStateType == null)
		{
			// The TextAsset's name is resolved as a type name and cached; if it resolves to
			// nothing, the lookup repeats on every call.
			defaultStateType = Type.GetType(this.defaultState.name);
		}

		if (this.defaultStateType != null)
			return this.defaultStateType;

		// Without a default state, a Consumable chooses eating or drinking from its values; other
		// targets, and consumables with forceInvestigate, are investigated.
		Consumable c = this as Consumable;

		if (c != null && !c.forceInvestigate)
		{
			// Eating needs food above zero and above water; a lovable item seen by a baby before
			// the heart tutorial is done falls through to the water check.
			if (c.foodValue > 0 && c.foodValue > c.waterValue)
			{
				// On a baby lovable things have to get the heart treatment, so don't go for it first
				if (!isBaby || c.loveValue <= 0 || TutorialSystem.GetInstance().IsTutorialFinished<TutorialHeart>())
				{
					return typeof(StateEating);
				}
			}

			if (c.waterValue > 0)
			{
				if (c.poolType == ObjectPool.ObjectType.kDefaultWaterBucket)
				{
					return typeof(StateDrinkFromWaterbucket);
				}
				else
				{
					return typeof(StateDrinking);
				}
			}
		}

		return typeof(StateInvestigateObject);
	}

	public virtual Vector2 GetOffset(bool isBaby)
	{
		// A baby's x offset is half the adult one.
		return new Vector2(isBaby ? 0.475f : 0.95f, 0.3f);
	}
}
