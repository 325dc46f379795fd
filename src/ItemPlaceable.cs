/*
 * Buys a placeable shop item and drops a pooled object onto the ground at the target's position.
 * The object gets a bounce and a burst of stars, and deco placements feed challenges and an
 * achievement. ActivateItem builds a success delegate and a fail delegate and passes both to
 * BuyItem, always as a paid purchase. Bounce and SpawnHappyStars are static helpers that other
 * code can run on any object.
 */
using UnityEngine;
using System;
using System.Collections;
using DarkTonic.MasterAudio;

public class ItemPlaceable : ShopItem
{
	public override void ActivateItem(InputHandler target,bool isForFree=false)
	{
		// The isForFree flag is dropped here; this path always goes through BuyItem.
		ActivateItem(target, null, null);
	}
	
	public override int GetHighlightBitMask()
	{
		return 0;
	}
	
	public virtual void ActivateItem(InputHandler target, Action successCallback, Action failCallback)
	{
		// Items of any other type return without calling either callback.
		if (itemType == ShopItem.ShopItemType.kTypePlaceableItem)
		{
			Vector3 position = target.transform.position;
			
			ShopItemSuccess OnSuccess = delegate()
			{
				// Ground height is read when the purchase succeeds, not when ActivateItem is
				// called; only x and z come from the target.
				position.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(position);
				
				GameObject	obj = ObjectPool.GetInstance().GetObject(poolType, poolVariation, false, true, position);
				// When the pool has no object the delegate reports 0 and skips the sound, the
				// caller's successCallback and all challenge progress.
				if (obj == null)
					return 0;
				
				DecayHandler decayHandler = obj.GetComponent<DecayHandler>();
				// Only objects with a DecayHandler bounce, and its particle mesh shapes the star
				// burst.
				if (decayHandler != null)
					StartCoroutine(Bounce(obj, true, decayHandler.particleMesh));
				
				RandomizableObject placedObject = obj.GetComponent<RandomizableObject>();
				RandomizableObject itemObject = target.GetComponent<RandomizableObject>();
				if (placedObject != null && itemObject != null)
					placedObject.ActivateObjectByIndex(itemObject.GetIndex());
				
				MasterAudio.PlaySound3DAtVector3AndForget("ShopItemPlace", position);
				
				if (successCallback != null)
					successCallback();
				
				// challenges
				
				if(category == ShopItemCategory.kDecoObjects || ShopItemCategoryRelations.GetParentCategoryFor(category) == ShopItemCategory.kDecoObjects)
				{
					GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeDecoItems>(1,true,ItemEnum.PlaceHolder,(target.transform.position+new Vector3(0.0f,1.0f,0.0f)));
					GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeDecoCategory>(1,true,itemIdentifier,(target.transform.position+new Vector3(0.0f,1.0f,0.0f)));
					
					GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.artcollector", 1);
				}
				
				// Reports 0 when the pool gave no object; that case returns early above.
				return (obj != null) ? 1 : 0;
			};
			
			Action OnFail = delegate()
			{
				if (failCallback != null)
					failCallback();
			};
			
			BuyItem(OnSuccess, OnFail, false , target.gameObject);
		}
	}
	
	public static IEnumerator Bounce(GameObject go, bool showHappyStars = false, Mesh mesh = null)
	{
		// Scale peaks at 1.2 times the start. Over 0.25 s the first half grows and the second half
		// shrinks back. At timer 0.1 the grow lerp is at 0.1/0.125 = 0.8. Stars spawn once, on the
		// first frame past the midpoint. Vector3.Lerp clamps its factor, so a last frame that
		// overshoots the duration still lands exactly on the original scale.
		float maxExtends = 1.2f;
		
		float timer = 0.0f;
		float duration = 0.25f;

		Vector3 origin = go.transform.localScale;
		Vector3 max = go.transform.localScale * maxExtends;
		
		bool	shownHappyStars = false;
			
		while (timer < duration)
		{
			timer += Time.deltaTime;
			
			if (timer < duration / 2)
			{
				go.transform.localScale = Vector3.Lerp(origin, max, (timer) / (duration / 2));
			}
			else
			{
				if (!shownHappyStars && showHappyStars)
				{
					SpawnHappyStars(go, mesh);
					shownHappyStars = true;
				}
				
				go.transform.localScale = Vector3.Lerp(max, origin, (timer - duration / 2) / (duration / 2));
			}
			
			yield return new WaitForEndOfFrame();
		}
		
		yield return null;
	}
	
	public static void SpawnHappyStars(GameObject go,Mesh mesh)
	{
		int kStarsPerUnitSq = 20;
		
		// The effect sits 0.3 up and 1.0 toward the camera side (negative z) from the object.
		GameObject buildBling = (GameObject)GameObject.Instantiate(GlobalGameObjects.PrefabPreloader.GetPrefab("Prefabs/Props/prefBuildFXBling"), (go.transform.position + Vector3.up * 0.3f + Vector3.back * 1.0f), Quaternion.identity);
		buildBling.transform.localScale = Vector3.one;
		if (mesh != null)
		{
			buildBling.GetComponent<MeshFilter>().mesh = (Mesh)mesh;

			// Star count scales with the mesh's x by y footprint at 20 per square unit; bounds of
			// 2 by 1.5 give 60 stars, set as both min and max emission. Without a mesh the
			// prefab's own emission is kept.
			int	cnt = Mathf.FloorToInt(mesh.bounds.size.x * mesh.bounds.size.y * kStarsPerUnitSq);
			
			buildBling.GetComponent<ParticleEmitter>().minEmission = cnt;
			buildBling.GetComponent<ParticleEmitter>().maxEmission = cnt;
		}
	}
}
