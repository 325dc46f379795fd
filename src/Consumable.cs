/*
 * Holds a pooled, saveable item whose consumeValue, kept between 0 and maxConsumeValue, is scaled
 * by per-stat factors into the food, water, love, poison, health and mood it gives a sheep.
 * Consume lowers that value and passes the amount actually removed on to the sheep's stats. When a
 * decrease leaves it at zero, CheckDie reports herb progress and Remove either shrinks a puddle or
 * attaches Die. FindFood and FindWater list nearby consumables nearest first, and the pool
 * callbacks refill the value when an instance is deactivated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Base (abstract) class for all consumables in the game.
/// </summary>
public abstract class Consumable : Item, IPoolable, ISavegameSerializeable
{
	// Constants

	private const float MIN_PERCENTAGE_WHEN_CONSUMED = 0.4f;


	// Variables

	public bool forceInvestigate;
	public float maxConsumeValue;

	/// <summary>
	/// Backing field for consumeValue; write through the property so clamping, CheckDie and
	/// UpdateVisual run.
	/// </summary>
	[SerializeField] private float _consumeValue;

	/// <summary>
	/// Each factor multiplies consumeValue into the matching derived value below and into the stat
	/// change Consume applies to a sheep.
	/// </summary>
	public float foodFactor;
	public float waterFactor;
	public float loveFactor;
	public float poisonFactor;
	public float healthFactor;
	public float moodFactor;



	// Properties

	[SaveGameValue]
	public bool ForceInvestigate
	{
		get { return forceInvestigate; }
		set { forceInvestigate = value; }
	}

	[SaveGameValue]
	public float consumeValue
	{
		get { return _consumeValue; }
		// Clamps to the range 0 to maxConsumeValue. Only while the component is enabled does it
		// then check for removal and refresh the visual.
		set
		{
			float before = _consumeValue;
			_consumeValue = value;

			if (_consumeValue < 0)
			{
				_consumeValue = 0.0f;
			}

			if (consumeValue > maxConsumeValue)
			{
				consumeValue = maxConsumeValue;
			}

			if (enabled)
			{
				// Only a decrease can remove the item, so raising the value never triggers
				// CheckDie.
				if (before > _consumeValue)
				{
					CheckDie();
				}

				UpdateVisual();
			}
		}
	}

	[SaveGameValue]
	public float FoodFactor
	{
		get { return foodFactor; }
		set { foodFactor = value; }
	}

	[SaveGameValue]
	public float PoisonFactor
	{
		get { return poisonFactor; }
		set { poisonFactor = value; }
	}

	[SaveGameValue]
	public float HealthFactor
	{
		get { return healthFactor; }
		set { healthFactor = value; }
	}

	[SaveGameValue]
	public float MoodFactor
	{
		get { return moodFactor; }
		set { moodFactor = value; }
	}

	[SaveGameValue]
	public float WaterFactor
	{
		get { return waterFactor; }
		set { waterFactor = value; }
	}

	[SaveGameValue]
	public float LoveFactor
	{
		get { return loveFactor; }
		set { loveFactor = value; }
	}

	[SaveGameValue]
	public Vector3 Position
	{
		get { return transform.position; }
		set { transform.position = value; }
	}

	// Secondary properties

	public float foodValue { get { return consumeValue * foodFactor; } }
	/// <summary>
	/// Like foodValue, each derived value is the remaining consumeValue times its factor; e.g.
	/// consumeValue 5 and waterFactor 0.2 give waterValue 1.
	/// </summary>
	public float waterValue { get { return consumeValue * waterFactor; } }
	public float loveValue { get { return consumeValue * loveFactor; } }
	public float poisonValue { get { return consumeValue * poisonFactor; } }
	public float healthValue { get { return consumeValue * healthFactor; } }
	public float moodValue { get { return consumeValue * moodFactor; } }



	// Functions

	/// <summary>
	/// Update the visual appearance, usually via shaders.
	/// </summary>
	public abstract void UpdateVisual();

	/// <summary>
	/// With no sheep, value is added unchanged. With a sheep it is scaled by
	/// animationConsumeFactor, and delta is what the clamped setter actually removed, so a sheep
	/// never gets more than was left: consumeValue 2, value -5 and factor 1 leave 0 with delta 2.
	/// Water, food, health and mood rise by delta times their factors, wool by a quarter of delta
	/// times the water plus food factors, and love and poison are lowered by delta times theirs.
	/// </summary>
	public void Consume(FlockSheep sheep, float value)
	{
		if (sheep == null)
		{
			consumeValue += value;
		}
		else 
		{
			float before = consumeValue;
			consumeValue += (value * sheep.animationConsumeFactor);

			float delta = before - consumeValue;

			sheep.water.value += (delta * waterFactor);
			sheep.food.value += (delta * foodFactor);
			sheep.wool += (delta * (waterFactor + foodFactor) * 0.25f);

			sheep.health.value += (delta * healthFactor);
			sheep.mood += (delta * moodFactor);
			
			sheep.love.value -= (delta * loveFactor);
			sheep.poison.value -= (delta * poisonFactor);
		}
	}

	/// <summary>
	/// Sets consume value to zero if it is below 40% of max consume value
	/// </summary>
	public void DeleteIfBelowMinimumValue()
	{
		// With maxConsumeValue 10, a value of 3.9 becomes 0 and, through the setter, removes the
		// item if enabled; 4 stays.
		consumeValue = consumeValue < (maxConsumeValue * MIN_PERCENTAGE_WHEN_CONSUMED) ? 0 : consumeValue;
	}

	/// <summary>
	/// Runs from the setter after a decrease and from OnLoad. At zero or below, a herb first
	/// reports one unit of challenge progress one unit above its position, then the item is
	/// removed.
	/// </summary>
	private void CheckDie()
	{
		if (consumeValue <= 0.0f)
		{
			switch (poolType)
			{
				case ObjectPool.ObjectType.kConsumableHerb:
					GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeEatHerbs>(1, true, position: transform.position + new Vector3(0, 1, 0));
					break;
			}

			Remove();
		}
	}

	/// <summary>
	/// A puddle only shrinks and returns early. Anything else is excluded from saving and gets a
	/// Die component; a herb removed while the poison tutorial is active also makes the spawn
	/// manager place a new herb at a random position.
	/// </summary>
	public void Remove()
	{
		PuddleMeshGenerator puddleMeshGenerator = gameObject.GetComponent<PuddleMeshGenerator>();
		if (puddleMeshGenerator != null)
		{
			puddleMeshGenerator.Shrink();
			return;
		}

		SaveGameObjectPool savegamePool = GetComponent<SaveGameObjectPool>();
		if (savegamePool != null)
		{
			savegamePool.save = false;
		}

		SaveableConsumable saveableConsumable = GetComponent<SaveableConsumable>();
		ObjectPool.ObjectType objType = ObjectPool.ObjectType.kNone;
		int variant = 0;
		if(saveableConsumable != null)
		{
			GetObjectTypeAndVariationFromConsumableType(saveableConsumable.consumableTypeName, ref objType, ref variant);
		}



		gameObject.AddComponent<Die>();

		if(poolType == ObjectPool.ObjectType.kConsumableHerb)
		{
			Tutorial.TutorialState herbState = TutorialSystem.GetInstance().GetTutorialState<TutorialPoison>();
			if(herbState == Tutorial.TutorialState.kStateActive)
			{
				ConsumablesSpawnManager consumableSpawner = GlobalGameObjects.ConsumablesSpawnManager;
				consumableSpawner.SpawnAtRandomPosition(ref consumableSpawner.herbs);
			}
		}
	}

	/// <summary>
	/// A baby's x offset is half an adult's: 0.325 against 0.65.
	/// </summary>
	public override Vector2 GetOffset(bool isBaby)
	{
		return new Vector2(isBaby ? 0.325f : 0.65f, 0.1f);
	}

	/// <summary>
	/// Tries to find food for sheep
	/// </summary>
	/// <param name="radius"> Radius searchable</param>
	/// <param name="startingPoint">Start position for search</param>
	/// <param name="itemUser">Who is searching</param>
	/// <returns>TargetedItem<Consumable>[] with Consumable.foodValue higher than zero</returns>
	public static TargetedItem<Consumable>[] FindFood(float radius,
		Vector3 startingPoint, IItemUser itemUser)
	{
        TargetedItem<Consumable>[] items = Item.Find<Consumable>(
			radius, 
			startingPoint,
			itemUser, 
			UnityEngine.LayerMask.GetMask("Items"));
		
		// Keeps only items with positive foodValue, nearest first; squared distance gives the same
		// order as distance.
		return items.Where(x => x.targetObject.foodValue > 0)
			.OrderBy(x => (x.targetObject.transform.position - startingPoint).sqrMagnitude).ToArray();
	}

	/// <summary>
	/// Tries to find Water
	/// </summary>
	/// <param name="radius">Radius searchable</param>
	/// <param name="startingPoint">Start position for search</param>
	/// <param name="itemUser">Who is searching</param>
	/// <returns>TargetedItem<Consumable>[] with Consumable.waterValue higher than zero</returns>
	public static TargetedItem<Consumable>[] FindWater(float radius,
		Vector3 startingPoint, IItemUser itemUser)
	{
        TargetedItem<Consumable>[] items = Item.Find<Consumable>(
			radius, 
			startingPoint, 
			itemUser,
			UnityEngine.LayerMask.GetMask("Items"));
		
		// Same as FindFood, filtered on waterValue instead.
		return items.Where(x => x.targetObject.waterValue > 0)
			.OrderBy(x => (x.targetObject.transform.position - startingPoint).sqrMagnitude).ToArray();
	}

	/// <summary>
	/// A loaded item with no value left is removed at once.
	/// </summary>
	public virtual void OnLoad(List<Type> attributes)
	{
		CheckDie();
	}

	/// <summary>
	/// Case-insensitive substring tests in a fixed order, with the first match winning, so a name
	/// containing both flower and grass maps to flower. Unknown names leave t and variant
	/// untouched. variant is the first run of digits minus one, so Clover3 gives kConsumableClover
	/// and 2; with no digits the parse fails and variant is kept.
	/// </summary>
	public static void GetObjectTypeAndVariationFromConsumableType(string consumableType, ref ObjectPool.ObjectType t, ref int variant)
	{
		if(consumableType.ToLower().Contains("flower"))
		{
			t = ObjectPool.ObjectType.kConsumableFlower;
		}
		else if(consumableType.ToLower().Contains("mushroom"))
		{
			t = ObjectPool.ObjectType.kConsumableMushroom;
		}
		else if(consumableType.ToLower().Contains("clover"))
		{
			t = ObjectPool.ObjectType.kConsumableClover;
		}
		else if(consumableType.ToLower().Contains("puddle"))
		{
			t = ObjectPool.ObjectType.kPuddlePuddle;
		}
		else if(consumableType.ToLower().Contains("grass"))
		{
			t = ObjectPool.ObjectType.kConsumableGrass;
		}
		else if(consumableType.ToLower().Contains("herb"))
		{
			t = ObjectPool.ObjectType.kConsumableHerb;
		}
		else
		{
			return;
		}

		int tmpResult = -1;
		if(int.TryParse(Regex.Match(consumableType, @"\d+").Value, out tmpResult))
		{
			variant = tmpResult - 1;
		}
	}

	#region IPoolable implementation

	public virtual void OnActivated()
	{
	}

	/// <summary>
	/// Refills through the setter so a reused instance starts at its maximum, and tells the
	/// tutorial system the object is gone.
	/// </summary>
	public virtual void OnDeactivated()
	{
		// reset values
		consumeValue = maxConsumeValue;
		forceInvestigate = false;

		TutorialSystem.GetInstance().OnObjectRemoved( gameObject, null );
	}

	public void OnCreated()
	{
	}

	public int GetPoolPriority()
	{
		return 1;
	}

	#endregion
}
