/*
 * Shop subcategory entry that keeps a lock flag and reports its size from a child sprite named
 * subcategoryBackground. The renderer is found lazily on first use and then cached.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class SubCategoryShopItem : HighlightableCategory
{
    private bool mLocked;
    private SpriteRenderer _renderer;
    private SpriteRenderer mRenderer
    {
        // The first access searches all children, inactive ones included, and takes the first
        // match. If no child has that name, arr[0] throws IndexOutOfRangeException.
        get
        {
            if( _renderer == null )
            {
                Transform[] children = gameObject.GetComponentsInChildren<Transform>(true);
                IEnumerable<Transform> filteredChildren = children.Where(x => x.name == "subcategoryBackground");
                Transform[] arr = filteredChildren.ToArray();
                GameObject obj = arr[0].gameObject;
                _renderer = obj.GetComponent<SpriteRenderer>();
            }
            return _renderer;
        }
        set
        {
            _renderer = value;
        }
    }

    public override Vector3 GetAbsoluteSize()
    {
        // Size of the background sprite's own bounds, read from the sprite asset, so the
        // transform's scale is not applied.
        return mRenderer.sprite.bounds.size;
    }

    protected override bool IsAllowedToDisplayUnlock()
    {
        // Always returns true, so this entry is always allowed to show an unlock.
        return true;
    }
    
    public bool IsLocked()
    {
        return mLocked;
    }

    public void SetLocked( bool locked )
    {
        mLocked = locked;
    }
}
