/*
 * Swaps this consumable's sprite and its matching collider mesh according to how much of it is
 * left. UpdateVisual turns the consumed amount into a percentage of the maximum, keeps only the
 * configured ranges that contain it, and assigns a random sprite/mesh pair from one of them.
 * GetRequiredComponents finds and caches the renderer, collider and optional bounce effect before
 * any change is made.
 */
using UnityEngine;
using System.Linq;

public class SpriteConsumable : SaveableConsumable
{
	// Inspector
	public SpriteRange[] range;
	// Members
	private SpriteRenderer mRenderer;
	private MeshCollider mCollider;
	private BounceOnTap mBounceOnTap;
	
	private Sprite currentSprite;
	private Mesh currentMesh;
	// MonoBehaviour
	protected void Start()
	{
		// Get Components
		GetRequiredComponents();
	}
	// Getter & Setter
	public override void UpdateVisual()
	{
		// Check required Components
		if (!GetRequiredComponents())
			return;
		
		if (range!=null && range.Length>0)
		{
			// For example, consumeValue 30 of a maximum 60 gives 50; both range bounds are
			// inclusive, so a value on a shared boundary matches two ranges.
			float percentage = this.consumeValue/this.maxConsumeValue*100;
			SpriteRange[] rangeOK = range.Where(x=>x.minValue<=percentage && x.maxValue>=percentage).ToArray();
			// If the pair already shown belongs to any matching range, it is kept, so repeated
			// updates at the same fill level don't reshuffle the sprite.
			if (rangeOK.Any(x=>x.availiableSprites.Any(a=>a.sprite==currentSprite && a.mesh==currentMesh)))
				return;
			
			SpriteRange myRange;
			if (rangeOK.Length==1)
			{
				myRange = rangeOK[0];
			}
			else if (rangeOK.Length>1)
			{
				// Overlapping ranges are picked at random; the integer Random.Range excludes its
				// upper bound, so the index stays inside the array.
				myRange = rangeOK[Random.Range(0,rangeOK.Length)];
			}
			else
			{
				this.Log (true, "Sprites missing for : " + consumeValue);
				return;
			}
			
			// Get Properties
			SpriteWithColliderMesh sprite = myRange.availiableSprites[Random.Range(0,myRange.availiableSprites.Length)];
			Sprite mySprite = sprite.sprite;
			Mesh myMesh = sprite.mesh;
			
			// Assign
			mRenderer.sprite = mySprite;
			mCollider.sharedMesh = myMesh;
			if (mBounceOnTap!=null)
				mBounceOnTap.TriggerBounce(false, .25f, 1.1f);
			
			// Cache
			currentSprite = mySprite;
			currentMesh	  = myMesh;
		}
		else
		{
			this.Log (true, "Can not update Sprites for \"{0}\"", this.consumableTypeName);
		}
	}
	// Methods
	private bool GetRequiredComponents()
	{
		// BounceOnTap is optional, but the renderer and collider are required; each is cached once
		// found, and a false result makes UpdateVisual return without changes.
		if (this.mBounceOnTap==null)
		{
			this.mBounceOnTap = GetComponent<BounceOnTap>();
		}
		
		if (this.mRenderer==null)
		{
			Transform child = transform.GetChildWithTag("SpriteConsumableMain");
			if (child!=null)
			{
				this.mRenderer = child.GetComponent<SpriteRenderer>();
				if (this.mRenderer==null)
				{
					this.Log (true, "No SpriteRenderer found, that is tagged with \"SpriteConsumableMain\".");
					return false;
				}
			}
			else
			{
				this.Log (true, "No SpriteRenderer found, that is tagged with \"SpriteConsumableMain\".");
				return false;
			}
		}
		
		if (this.mCollider==null)
		{
			this.mCollider = GetComponentInChildren<MeshCollider>();
			if (this.mCollider==null)
			{
				this.Log (true, "No MeshCollider found.");
				return false;
			}
		}
		return true;
	}
}
