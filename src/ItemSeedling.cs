/*
 * Plants one or more seedlings of targetType around the spot where a placeable item is bought.
 * ActivateItem wraps the planting delegate inside a BuyItem success callback, which also runs the
 * caller's successCallback. The planting delegate reports how many objects were placed. A single
 * seedling goes on the exact spot. Several are scattered randomly within the item's footprint,
 * skipping spots that are blocked. One or more placements advance a planting challenge and raise a
 * social quest event.
 */
using UnityEngine;
using System;
using DarkTonic.MasterAudio;

public class ItemSeedling : ItemPlaceable
{
	public ObjectPool.ObjectType	targetType;
	
	public int	amount = 2;
	
	public override void ActivateItem(InputHandler target,bool isForFree=false)
	{
		ActivateItem(target,null,null);
	}
	
	public override void ActivateItem(InputHandler target, Action successCallback, Action failCallback)
	{
		if (itemType == ShopItem.ShopItemType.kTypePlaceableItem)
		{
			Vector3 position = target.transform.position;
			
			ShopItemSuccess	OnSuccess = () =>
			{
				int succeeded = 0;
				
				// kNone acts as "no target", which leaves succeeded at 0 and skips the
				// challenge.
				if (targetType != ObjectPool.ObjectType.kNone)
				{
					// single grass
					PlaceableObjectData	placeableObjectData = target.GetComponent<PlaceableObjectData>();
					// Scatter radius is the larger footprint side; a 3 by 2 item gives 3, and an
					// item without PlaceableObjectData uses 1.
					float	placementRange = (placeableObjectData == null) ? 1 : Mathf.Max(placeableObjectData.size.x, placeableObjectData.size.y);
					
					WorldGenerator worldGen = GlobalGameObjects.WorldGenerator;
					if (amount == 1)
					{
						// The single-seedling path checks no collisions and counts as success
						// whatever the pool returns.
						position.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(position);
						ObjectPool.GetInstance().GetObject(targetType, UnityEngine.Random.Range(0, ObjectPool.GetInstance().GetVariationCount(targetType)), false, true, position);
						if(targetType == ObjectPool.ObjectType.kPropConiferSeedling)
						{
							GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.conifers", 1);
						}
						succeeded = 1;
					}
					else
					{
						int	tries = 0;
						
						int layerMask = LayerMask.GetMask("CollideWithSheep", "Items", "CollisionObject3D");
						
						// At most 25 attempts, so crowded ground can yield fewer than amount
						// seedlings, or none.
						while (succeeded < amount && tries < 25)
						{
							Vector3 offset = new Vector3(UnityEngine.Random.value-0.5f, 0.0f, UnityEngine.Random.value-0.5f);
							offset.Normalize();
							
							// A flat random direction times a random fraction of the range; with
							// range 2 and a random value of 0.5 the spot lands 1 unit out before
							// being clamped to world bounds.
							Vector3 pos = position + offset * placementRange * UnityEngine.Random.value;
							pos = GlobalGameObjects.WorldConstraints.ClampToBounds(pos);
							pos.y = worldGen.GetGroundHeight(pos);

							// A spot is skipped when anything on those three layers lies within
							// 0.5 units.
							if (!Physics.CheckSphere(pos, 0.5f, layerMask))
							{
								GameObject obj = ObjectPool.GetInstance().GetObject(targetType,UnityEngine.Random.Range(0,ObjectPool.GetInstance().GetVariationCount(targetType)),false,true,pos);
								if (obj != null)
								{
									succeeded++;
									if(targetType == ObjectPool.ObjectType.kConsumableFlowerSeedling)
									{
										TutorialSystem.GetInstance().FinishTutorial<TutorialPlantFlowers>(0, false, obj.transform.position + Checkmark.OFFSET_PLANT);
									}
								}
							}

							++tries;
						}
					}
				}
				
				// Progress is one step per use, however many seedlings were planted.
				if (succeeded > 0)
				{
					// challenge
					GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengePlantRandom>(1,true,ItemEnum.PlaceHolder, (target.transform.position + Checkmark.OFFSET_PLANT));
				
					// get social quest event
					SocialQuestManager.CallEvent( new SocialQuestManager.PlantASeedlingEvent());
				}
				return succeeded;
			};
			
			Action OnFail = () =>
			{
				if (failCallback != null)
					failCallback();
			};
			
			// The caller's successCallback runs after planting even when nothing was placed; the
			// returned count still reaches BuyItem.
			BuyItem(() =>
			{
				int result = OnSuccess();
				if (successCallback != null)
					successCallback();
				return result;
			}, OnFail, false , target.gameObject);
		}
	}
}
