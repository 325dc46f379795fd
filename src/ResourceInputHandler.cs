/*
 * Handles tapping or gamepad collection of a resource object and decides between collecting it and
 * refusing it at the storage limit. When under the limit, CollectResource marks the object
 * collected, releases its inputs, adds the resource temporarily, starts the fly-to-display
 * animation and reports challenge progress. When at the limit, it schedules destruction and, for
 * direct input, may queue a storage-increase popup. The object sits in the gamepad controller's
 * collectable list from Start until OnDestroy. Its position and collected flag are saved, and
 * pooled reuse resets the flag in OnActivated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class ResourceInputHandler : CollectableInputHandler, Highlightable, ISavegameSerializeable
{
	public bool DoNotCollect;

	#region ISavegameSerializeable

	/// <summary>
	/// Reads through GetPositionForSaveGame so subclasses can choose the saved point; writing moves
	/// the transform directly with no ground snapping.
	/// </summary>
	[SaveGameValue]
	public Vector3 position
	{
		get
		{
			return GetPositionForSaveGame();
		}
		
		set
		{
			transform.position = value;
		}
	}
	
	[SaveGameValue]
	public bool isCollected
	{
		get
		{
			return mIsCollected;
		}
		
		// Each assignment of true replays the hit animation, so a loaded collected object flies
		// off again instead of staying in place.
		set
		{
			mIsCollected = value;
			if (mIsCollected == true)
			{
				//collect hit
				PlayOnHitAnimation();
			}
		}
	}

	#endregion

	public Resource resourceType;
	
	/// <summary>
	/// Guards against collecting twice; it is cleared again in OnActivated when a pooled object is
	/// reused.
	/// </summary>
	protected bool mIsCollected;

	protected override void Start()
	{
		base.Start();
		// The static list is shared with the gamepad controller; the matching Remove in OnDestroy
		// keeps destroyed objects out of it.
		GamePadController.mCollectableObjects.Add(this);
        GetComponent<InputHandler>().SetPriority(1000f);
	}

	protected override void OnDestroy()
	{
		GamePadController.mCollectableObjects.Remove(this);
		base.OnDestroy();
	}

    public override bool WantsToClaim()
    {
        return !mIsCollected;
    }

	protected override void OnHit(bool isInput)
	{
		ResourceManager resourceManager = GlobalGameObjects.ResourceManager;
		if (resourceManager.IsAtResourceLimit(resourceType))
		{	
            // At the limit the tap is not counted, so the object stays uncollected.
            mWasTapped = false;
            
            // The coroutine is started only once and stored so PlayOnHitAnimation can stop it if
            // the object is collected later.
            if (DestroyCoroutine == null)
            {
                DestroyCoroutine = DestroyLater();
                StartCoroutine(DestroyCoroutine);
            }
            
            if (isInput)
            {
                GlobalGameObjects.ResourceDisplay.ShowTutorial(resourceType);
                
                // The full animation and popup are skipped while the storage-increase tutorial is
                // available.
                if (TutorialSystem.GetInstance().GetTutorialState<TutorialIncreaseStorage>() != Tutorial.TutorialState.kStateAvailable)
                {
                    GlobalGameObjects.ResourceDisplay.PlayResourceAnimation(resourceType, ResourceDisplay.ResourceAnimation.kFull);
            
                    PopupQueue.PopupStorageIncreaseParameters params1 = new PopupQueue.PopupStorageIncreaseParameters();
                    params1.ShouldPause = false;
                    params1.resourceType = resourceType;
                    params1.resourceInputHandler = this;
                    params1.ShopVisibility = PopupQueue.Visibility.kShow;
                    params1.PopupPriority = -1;
            
                    // A popup is created only if none of this kind is queued or currently open and
                    // the object is still uncollected.
                    if (!PopupQueue.PopupAlreadyInQueue(params1))
                    {
                        if (PopupQueue.currentlyOpenPopupParameters == null || PopupQueue.currentlyOpenPopupParameters.GetType() != params1.GetType())
                        {
                            if (!mIsCollected)
                            {
                                PopupQueue.CreatePopup<PopupStorageIncrease>(params1);
                            }
                        }
                    }
                }
            }
		}
		else
		{
			CollectResource();
		}
	}

    public override void CollectWithGamepad(GamePad gamePad)
    {
        // Under the limit, the flag is set here directly; UseObject runs in both cases.
        if (!GlobalGameObjects.ResourceManager.IsAtResourceLimit(resourceType))
        {
            ActivateOnTap activateOnTap = GetComponent<ActivateOnTap>();
            if (activateOnTap != null)
            {
                activateOnTap.InvokeActivation(gamePad.GetCursorScreenPosition(), ActivateOnTap.ActivatedByInputMethod.kGamePad);
            }
		   mIsCollected = true;
        }
		UseObject(WasTapped(gamePad));
    }


	private void CollectResource()
	{
		// Repeated hits after the first do nothing.
		if (!mIsCollected)
		{
	        mIsCollected = true;
	        // Releasing inputs stops further touches on the dispatcher from reaching the collected
	        // object.
	        InputHandler iterator = mModuleDispatcher as InputHandler;
	        if(iterator != null)
	        {
	            iterator.ReleaseAllInputs();
	        }

	        GlobalGameObjects.ResourceManager.AddTemporary(resourceType);

	        PlayOnHitAnimation();
	        // Happy stars add 1 to two challenges and 5 to the single-collect one; any type not
	        // listed reports no progress.
	        switch (resourceType)
	        {
	            case Resource.HappyStars:
	                GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeCollectHappystars>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
                    GlobalGameObjects.ChallengeController.OnChallengeProgress<GemChallengeCollectHappystars>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
                    GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeCollectHappystarSingle>(5, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
	                break;
	            case Resource.Petal:
	                TutorialSystem.GetInstance().FinishTutorial<TutorialPickFlowers>(0, false, transform.position + Checkmark.OFFSET_SHEEP);
	                GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeCollectPetals>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
                    GlobalGameObjects.ChallengeController.OnChallengeProgress<GemChallengeCollectPetals>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
	                break;
	            case Resource.Wood:
	                GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeCollectWood>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
	                GlobalGameObjects.ChallengeController.OnChallengeProgress<GemChallengeCollectWood>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
	                break;
	            case Resource.Wool:
	                GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeCollectWool>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
	                GlobalGameObjects.ChallengeController.OnChallengeProgress<GemChallengeCollectWool>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
	                break;
	        }

        }
	}

	protected virtual void PlayOnHitAnimation()
	{
        // Stops a pending destroy from the at-limit path so the object is not removed mid-flight.
        if (DestroyCoroutine != null)
        {
            StopCoroutine(DestroyCoroutine);
        }
        
        // A new fly component is added on each call.
        FlyTowardsRessourceDisplay fly = gameObject.AddComponent<FlyTowardsRessourceDisplay>();
        fly.Init(resourceType);
	}

    protected override IEnumerator BounceAndActivate(bool isInput)
    {
        // Collection happens at once, with no bounce step.
        OnHit(isInput);
        yield break;
    }

    public override bool CanBeAttracted()
    {
       // Objects are not attracted once storage for their type is full.
       return !GlobalGameObjects.ResourceManager.IsAtResourceLimit(resourceType);
    }

    public virtual int GetHighlightMask()
    {
        return mIsCollected
            ? HighlightProperties.HIGHLIGHT_RESOURCE_COLLECTED
            : HighlightProperties.HIGHLIGHT_RESOURCE;
    }

	#region ISavegameSerializeable
	public void OnLoad(List<Type> attributes)
	{
	}
	#endregion
	
	#region IResetable

	public override void OnActivated()
	{
		base.OnActivated();
		// Pooled objects return uncollected, at 0.8 scale and with a 0.5 by 0.5 shadow, whatever
		// state they were pooled in.
		mIsCollected = false;
		transform.localScale = Vector3.one * 0.8f;

		ShadowMeshGenerator generator = GetComponent<ShadowMeshGenerator>();
        if (generator != null)
        {
            generator.shadowSize = new Vector2(0.5f, 0.5f);
            generator.SetDirty();
        }
	}
	#endregion
	
	protected virtual Vector3 GetPositionForSaveGame()
	{
		Vector3 position = transform.position;
		// Only y is snapped, e.g. (3, 2.4, 5) is saved as (3, ground height at that point, 5).
		position.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(position);
		return position;
	}
}
