/*
 * Builds and drives a shop category tab. On first use it creates a child icon sprite. For normal
 * tabs it also adds a hidden selected background with a foreground on top, and every tab gets an
 * unselected background, all on the UI layer. Select and UnSelect swap the visible background and
 * scale the tab to a size derived from categoryTabSize and the icon width. The scale animates over
 * 0.1 s, or applies instantly while the shop HUD is hidden. Init runs lazily from Start, Select or
 * GetSize and builds only once, so any of them may be called first.
 */
using UnityEngine;
using System.Collections;

public class CategoryTab : HighlightableCategory
{
	private const float SELECTED_SCALE = 1f;
	private const float UNSELECTED_SCALE = 0.75f;

	/// <summary>
	/// Backing field; the setter also pushes the sprite to the icon renderer once Init has created
	/// it, otherwise Init picks it up when building a back button.
	/// </summary>
	private Sprite _backIcon;
	public Sprite backIcon
	{
		set
		{
			if (mCategoryTabIconSpriteRenderer != null) 
			{
				mCategoryTabIconSpriteRenderer.sprite = value;
			}
			_backIcon = value;
		}
		get
		{
			return _backIcon;
		}
	}
	
	public Sprite categorySmall;
	/// <summary>
	/// Serves as the sprite of both the selected and the unselected background; only the selected
	/// one gets categoryBigForeground layered over it.
	/// </summary>
	public Sprite categoryBigBackground;
	public Sprite categoryBigForeground;

	public bool isBackButton;

	protected GameObject mCategoryTabSelectedGameObject;
	protected GameObject mCategoryTabUnselectedGameObject;
	protected GameObject mCategoryTabIconGameObject;

	protected SpriteRenderer mCategoryTabSelectedSpriteRenderer;
	protected SpriteRenderer mCategoryTabUnselectedSpriteRenderer;
	protected SpriteRenderer mCategoryTabIconSpriteRenderer;

	protected GameObject mSelectedForeground;

	//InitCheck
	private bool mInitialized;
	
	//selection flag for hiding/showing
	private bool mIsSelected;

	/// <summary>
	/// Only x is read: GetTargetScale divides it by the icon sprite's width, so it is the tab's
	/// width in the parent's units at full size.
	/// </summary>
	public Vector3 categoryTabSize;

	public override void Start ()
	{
		base.Start();

		// Init returns false when a Select or GetSize before Start already built the tab, so that
		// tab is not reset to unselected here.
		if(Init())
		{
			UnSelect();
		}
	}

	/// <summary>
	/// Returns true only on the call that actually builds the children, letting callers apply an
	/// initial state or retry. The icon sits 0.1 toward −z from the tab, and MoveShadowToIndex
	/// places the backgrounds behind it.
	/// </summary>
	protected bool Init()
	{
		if(mInitialized)
			return false;
	
		mInitialized = true;

		mCategoryTabIconGameObject = new GameObject("_icon");
		mCategoryTabIconGameObject.transform.parent = transform;
		mCategoryTabIconGameObject.transform.localPosition = Vector3.zero + Vector3.back * 0.1f;
		mCategoryTabIconGameObject.layer = LayerMask.NameToLayer("UI");
		mCategoryTabIconGameObject.transform.localScale = Vector3.one;

		mCategoryTabIconSpriteRenderer = mCategoryTabIconGameObject.AddComponent<SpriteRenderer>();
		if (isBackButton)
		{
			mCategoryTabIconSpriteRenderer.sprite = backIcon;
		}
		else
		{
			mCategoryTabIconSpriteRenderer.sprite = GlobalGameObjects.ShopItemHolder.GetCategoryIcon(category);
		}
		// Back buttons get no selected background or foreground, which is why Select and UnSelect
		// read a null selected object as either not built yet or a back button.
		if (!isBackButton) 
		{
			mCategoryTabSelectedGameObject = new GameObject("_Selected");
			mCategoryTabSelectedGameObject.transform.parent = mCategoryTabIconGameObject.transform;
			mCategoryTabSelectedGameObject.transform.localScale = Vector3.one;
			mCategoryTabSelectedGameObject.layer = LayerMask.NameToLayer("UI");
	
			mCategoryTabSelectedSpriteRenderer = mCategoryTabSelectedGameObject.AddComponent<SpriteRenderer>();
			mCategoryTabSelectedSpriteRenderer.sprite = categoryBigBackground;
			mCategoryTabSelectedGameObject.SetActive(false);

			mSelectedForeground = new GameObject("_Selected");
			mSelectedForeground.transform.parent = mCategoryTabSelectedSpriteRenderer.transform;
			mSelectedForeground.transform.localScale = Vector3.one;
			mSelectedForeground.layer = LayerMask.NameToLayer("UI");

			SpriteRenderer renderer = mSelectedForeground.AddComponent<SpriteRenderer>();
			renderer.sprite = categoryBigForeground;
		}

		mCategoryTabUnselectedGameObject = new GameObject("_Unselected");
		mCategoryTabUnselectedGameObject.transform.parent = mCategoryTabIconGameObject.transform;
		mCategoryTabUnselectedGameObject.transform.localScale = Vector3.one;
		mCategoryTabUnselectedGameObject.layer = LayerMask.NameToLayer("UI");

		mCategoryTabUnselectedSpriteRenderer = mCategoryTabUnselectedGameObject.AddComponent<SpriteRenderer>();
		mCategoryTabUnselectedSpriteRenderer.sprite = categoryBigBackground;

		// Index 0 of 1 gives no stacking offset until a caller passes the tab's real position.
		MoveShadowToIndex(0, 1);

		// Back buttons start at the 0.75 size and normal tabs at full size; Start then calls
		// UnSelect, which shrinks normal tabs as well.
		if (isBackButton)
			transform.localScale = GetTargetScale(false);
		else
			transform.localScale = GetTargetScale(true);

		return true;
	}

	/// <summary>
	/// Pushes the backgrounds behind the icon by a depth that grows with the tab's position, so
	/// overlapping tabs sort consistently. With index 2 of 4 the offset is 0.01 × 0.5 = 0.005, so
	/// the selected z is 0.205 and the unselected z is 0.105. The foreground is a child of the
	/// selected object, so its z first cancels that depth: −0.205 + 0.01 + 0.005 = −0.19. That
	/// leaves it 0.015 from the icon, closer than its own background.
	/// </summary>
	public void MoveShadowToIndex(int indexInShow, int amountOfDisplayedCategories)
	{
		float factor = 0.01f;

		if(mCategoryTabSelectedGameObject)
			mCategoryTabSelectedGameObject.transform.localPosition = Vector3.zero + Vector3.forward * (0.2f + factor * ((indexInShow*1.0f) / (amountOfDisplayedCategories*1.0f)));
		if(mSelectedForeground != null)
			mSelectedForeground.transform.localPosition = Vector3.forward * (-mCategoryTabSelectedGameObject.transform.localPosition.z + 0.01f + factor * ((indexInShow*1.0f) / (amountOfDisplayedCategories*1.0f)));
		if(mCategoryTabUnselectedGameObject)
			mCategoryTabUnselectedGameObject.transform.localPosition = Vector3.zero + Vector3.forward * (0.1f + factor * ((indexInShow*1.0f) / (amountOfDisplayedCategories*1.0f)));
	}

	/// <summary>
	/// Acts only once both backgrounds exist; otherwise it builds them and calls itself once more.
	/// </summary>
	public void Select()
	{
		mIsSelected = true;
		if(mCategoryTabSelectedGameObject != null && mCategoryTabUnselectedGameObject != null)
		{
			if (isBackButton)
				return;

			mCategoryTabSelectedGameObject.SetActive(true);
			mCategoryTabUnselectedGameObject.SetActive(false);

			mCategoryTabIconGameObject.transform.localPosition = new Vector3(0, 0, mCategoryTabIconGameObject.transform.localPosition.z);

			// Coroutines can't start on an inactive object, so an inactive tab only records
			// mIsSelected and OnEnable applies the scale later.
			if(gameObject.activeSelf && gameObject.activeInHierarchy)
				StartCoroutine(Scale(true, !GlobalGameObjects.ShopHud.shopVisible));
		}
		else
		{
			// Selecting before Init builds the children and retries once; a back button never has
			// a selected object, so the retry only happens when Init just ran.
			if(Init())
				Select();
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		if(mInitialized)
		{
			// mDefaultScale is inherited; setting it before the coroutine means it already holds
			// the final scale while the animation runs.
			mDefaultScale = GetTargetScale(mIsSelected);

			// Restarts the scale because Unity stops a coroutine when its object is disabled,
			// which could leave the tab mid-animation.
			StartCoroutine(Scale(mIsSelected, !GlobalGameObjects.ShopHud.shopVisible));
		}
	}

	/// <summary>
	/// Example: size.x 2 and a sprite 4 wide give a scale of 0.5 when big and 0.375 otherwise.
	/// </summary>
	private Vector3 GetTargetScale(bool big)
	{
		return Vector3.one * (categoryTabSize.x / mCategoryTabIconSpriteRenderer.sprite.bounds.size.x) * (big ? 1.0f : UNSELECTED_SCALE);
	}
	
	/// <summary>
	/// Lerp clamps timer/duration above 1, and the assignment after the loop snaps exactly to the
	/// target. With instant the loop is skipped, so the target is applied as soon as the coroutine
	/// starts.
	/// </summary>
	private IEnumerator Scale(bool big, bool instant = false)
	{
		Vector3 origin = transform.localScale;

		float timer = 0.0f;
		float duration = 0.1f;

		Vector3 target = GetTargetScale(big);
			
		if(!instant)
		{
			while(timer < duration)
			{
				timer += Time.deltaTime;
			
				transform.localScale = Vector3.Lerp(origin, target, timer/duration);
			
				yield return null;
			}
		}

		transform.localScale = target;
		mDefaultScale = target;

		yield return null;
	}

	public void UnSelect()
	{
		mIsSelected = false;

		// Normal tabs need the selected object to be built; back buttons never have one and only
		// need the unselected background.
		if(mCategoryTabSelectedGameObject != null || isBackButton) 
		{
			if(mCategoryTabUnselectedGameObject != null)
			{
				mCategoryTabUnselectedGameObject.SetActive(true);
				mCategoryTabIconGameObject.transform.localPosition = new Vector3(0, 0, mCategoryTabIconGameObject.transform.localPosition.z);

				if (!isBackButton) 
				{
					mCategoryTabSelectedGameObject.SetActive (false);
				}
	
				// An inactive tab can't run the coroutine, so the unselected scale is set
				// directly.
				if(gameObject.activeSelf && gameObject.activeInHierarchy)
					StartCoroutine(Scale(false, !GlobalGameObjects.ShopHud.shopVisible));
				else
				{
					transform.localScale = GetTargetScale(false);
					mDefaultScale = GetTargetScale(false);
				}
			}
		}
	}

	/// <summary>
	/// Initializes and unselects lazily, so the size can be read before Start. Renderer bounds are
	/// in world space and include the tab's current scale; the result is a square of the icon
	/// height.
	/// </summary>
	public Vector2 GetSize()
	{
		if(mCategoryTabIconSpriteRenderer == null)
		{
			Init();
			UnSelect();
		}

		return Vector2.one * mCategoryTabIconSpriteRenderer.bounds.size.y;
	}

	/// <summary>
	/// Unlike GetSize, this uses the sprite's own bounds, unaffected by transform scale, and it
	/// needs Init to have run.
	/// </summary>
	public override Vector3 GetAbsoluteSize()
	{
		return mCategoryTabIconSpriteRenderer.sprite.bounds.size;
	}
}
