/*
 * Attaches a small item icon to a cursor and turns a trigger into a call on whatever object that
 * cursor currently highlights. Create builds the icon carrier as a child of the cursor object,
 * sizes it, adds a shop item's overlay when there is one, and stores the callback. OnTriggered
 * later looks up the highlighted object through the shared highlight handler. When nothing is
 * highlighted, a clone of the icon plays a half-second fade-and-grow animation instead. For shop
 * items the callback is extended so that a use detaches the module from the cursor and destroys
 * the component.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class CursorInteractModule : MonoBehaviour 
{
	/// <summary>
	/// isForFree defaults to false when callers omit it; the cleanup handler added in Create still
	/// has to declare both parameters to match.
	/// </summary>
	public delegate void InteractCallback(InputHandler ih, bool isForFree = false);
	public delegate void AbortCallback();

	public InteractCallback interactCallback;
	protected SpriteRenderer mSpriteRenderer;
	protected SpriteRenderer mOverlaySpriteRenderer;
	protected GameObject mIconCarrier;

	protected CursorInputHandler mCursorInputHandler;
	
	protected ShopItem mShopItem; 
	
	public AbortCallback abortCallback;
	
	/// <summary>
	/// Does nothing without a callback. The lookup is per cursor, so each cursor acts on its own
	/// highlighted object. The coroutine is started on InputMaster, so it keeps running even if
	/// this component is destroyed meanwhile.
	/// </summary>
	public void OnTriggered()
	{
		if(interactCallback != null)
		{			
			InputHandler highlightedObject = GlobalGameObjects.ObjectHighlightHandler.GetHighlightedObject(mCursorInputHandler);
			
			if(highlightedObject != null)
			{
				interactCallback(highlightedObject);
			}
			else
			{
				GlobalGameObjects.InputMaster.StartCoroutine(ItemNotUsed(mIconCarrier));
			}
		}
	}

	private IEnumerator ItemNotUsed(GameObject animatee) 
	{
		// The clone's copy of this component is removed at once, so the throwaway icon carries no
		// module logic.
		GameObject copy = (GameObject)Instantiate(animatee);
		DestroyImmediate(copy.GetComponent<CursorInteractModule>());
		
		float timer = 0.0f;
		float duration = 0.5f;
		
		SpriteRenderer[] spriteRenderers = copy.GetComponentsInChildren<SpriteRenderer>();
	
		var destinationColor = Color.red; destinationColor.a = 0.0f;
	
		// The clone is moved under the UI camera and placed one unit along negative Z from the
		// original.
		copy.transform.parent = GlobalGameObjects.UICamera.transform;
		copy.transform.position = animatee.transform.position - Vector3.forward;
	
		Vector3 origScale = copy.transform.localScale;
		
		// Multiplies the clone's local scale by the local scale of each ancestor of the original.
		// The clone then starts at roughly the size the icon showed under the cursor. Rotations
		// are ignored.
		Transform animateeParent = animatee.transform.parent;
		while(animateeParent != null)
		{
			origScale.x *= animateeParent.localScale.x;
			origScale.y *= animateeParent.localScale.y;
			origScale.z *= animateeParent.localScale.z;
			
			animateeParent = animateeParent.parent;
		}
		
		// Falls back to black when this module has no overlay renderer.
		Color overlayOrigColor = Color.black;
		if(mOverlaySpriteRenderer != null)
		{
			overlayOrigColor = mOverlaySpriteRenderer.color;
		}
		SpriteRenderer overlaySpriteRenderer = copy.GetComponentInChildren<SpriteRenderer>();
		
		// Runs for 0.5 s. At timer 0.25 the fraction is 0.5, so colours are halfway from white to
		// fully transparent red and the scale is 2x origScale. The scale approaches 3x by the end.
		while(timer < duration)
		{
			Color c = Color.Lerp(Color.white, destinationColor, (timer / duration));
		
			if(spriteRenderers != null)
			{
				foreach(var s in spriteRenderers)
				{
					s.color = c;
				}
			}
			
			if(overlaySpriteRenderer != null)
			{
				overlaySpriteRenderer.color = Color.Lerp(overlayOrigColor, destinationColor, (timer / duration));
			}
		
			copy.transform.localScale = origScale + (origScale) * (timer / duration) * 2.0f;
		
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
	
		DestroyImmediate(copy);
		yield return null;
	}

	/// <summary>
	/// The sprite is fitted into a 0.2 by 0.2 box without distortion. Bounds of 0.4 by 0.8 give
	/// xScale 0.5 and yScale 0.25, so both axes use 0.25 and the icon ends up 0.1 by 0.2.
	/// </summary>
	public static CursorInteractModule Create(Sprite sprite, InteractCallback onExecution, CursorInputHandler cursorInputHandler, ShopItem item = null, AbortCallback ac = null) 
	{
        GameObject iconCarrier = new GameObject("interact_module_icon_carrier");
		
		CursorInteractModule cim = iconCarrier.AddComponent<CursorInteractModule>();
		cim.mCursorInputHandler = cursorInputHandler;
		
		cim.mIconCarrier = iconCarrier;
        cim.mIconCarrier.transform.parent = cursorInputHandler.GetCursorGameObject().transform;
		
		cim.mSpriteRenderer = cim.mIconCarrier.AddComponent<SpriteRenderer>();
		cim.mSpriteRenderer.sprite = sprite;
		// Local scale is reset to one before the bounds are read below, so the measured size does
		// not include any earlier local scale.
		cim.mIconCarrier.transform.localScale = Vector3.one;
		cim.mIconCarrier.layer = LayerMask.NameToLayer("UI");
		
		cim.abortCallback = ac;
				
		// Axis to scale
		Vector2 destinationSize = new Vector2(0.2f, 0.2f);
		
		float xScale = destinationSize.x / cim.mSpriteRenderer.bounds.size.x;
		float yScale = destinationSize.y / cim.mSpriteRenderer.bounds.size.y;
		
		float uniScale = Mathf.Min(xScale, yScale);
		
		cim.mIconCarrier.transform.localPosition = new Vector3(2.5f, 2.5f, 0.0f);
		cim.mIconCarrier.transform.localScale = new Vector3(uniScale, uniScale, 1.0f);
		
		cim.mShopItem = item;
		
		if(item != null && item.hasOverlay)
		{
			GameObject overlayCarrier = new GameObject("overlayCarrier");
			overlayCarrier.transform.parent = cim.mIconCarrier.transform;
			overlayCarrier.transform.localPosition = -Vector3.forward * 0.0001f;
			overlayCarrier.transform.localScale = Vector3.one;
			overlayCarrier.layer = cim.mIconCarrier.layer;
			cim.mOverlaySpriteRenderer = overlayCarrier.AddComponent<SpriteRenderer>();
			cim.mOverlaySpriteRenderer.sprite = item.overlayImage;
			cim.mOverlaySpriteRenderer.color = item.overlayColor;
		}
		
		// Only shop items get the self-removing handler. If onExecution is null, += just yields
		// this handler alone. It runs after the caller's callback, clears the cursor's module and
		// destroys only this component, not the icon carrier GameObject.
		if(item != null)
		{
			onExecution += (InputHandler ih, bool isForFree) =>
			{
				cim.mCursorInputHandler.SetInteractModule(null);
				Destroy(cim);
			};
		}
		
		cim.interactCallback = onExecution;

		return cim;
	}
	
	/// <summary>
	/// Returns 0 when no shop item is attached; otherwise it returns the item's own mask.
	/// </summary>
	public int GetHighlightBitmask()
	{
		if(mShopItem == null)
		{
			return 0;
		}
		return mShopItem.GetHighlightBitMask();
	}
}
