/*
 * Shows a hat sprite picked by orientation: callers supply one sprite per orientation and a
 * current orientation, and either setter re-applies the matching sprite to the renderer from the
 * base Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class HatSpriteAnimationData : SpriteAnimationData
{
    public enum HatOrientation
    {
        kDown,
        kUp,
        kFront
    }

    HatOrientation spriteOrientation;
    Dictionary<HatOrientation, Sprite> sprites = new Dictionary<HatOrientation, Sprite>();

    public void SetSprites(Dictionary<HatOrientation, Sprite> newSprites)
    {
        sprites = newSprites;
        SetSpriteByCurrentOrientation();
    }

    public void SetOrientation(HatOrientation newOrientation)
    {
        spriteOrientation = newOrientation;
        SetSpriteByCurrentOrientation();
    }

    void SetSpriteByCurrentOrientation()
    {
        // Before Init the renderer is null and nothing is shown, and values stored meanwhile
        // appear only after a later setter call.
        if (renderer != null)
        {
            // An orientation missing from the dictionary clears the sprite instead of keeping the
            // previous one.
            if (sprites.ContainsKey(spriteOrientation))
                renderer.sprite = sprites[spriteOrientation];
            else
                renderer.sprite = null;
        }
    }

}
