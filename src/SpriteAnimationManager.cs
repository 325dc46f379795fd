/*
 * Static helpers that load sprites and materials by path from Resources.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

public class SpriteAnimationManager {

    public static Dictionary<string, Sprite> LoadFrames(string atlasName, string spriteName)
    {
        // Keeps every sprite in the atlas whose name contains spriteName anywhere, so "hat" also
        // matches "tophat_01"; keys are full sprite names, and Dictionary.Add throws on a repeated
        // name.
        Sprite[] sprites = Resources.LoadAll<Sprite>(atlasName);
        Dictionary<string, Sprite> frames = new Dictionary<string, Sprite>();
        for (int i = 0; i < sprites.Length; ++i)
        {
            if (sprites[i].name.Contains(spriteName))
                frames.Add(sprites[i].name, sprites[i]);
        }

        return frames;
    }

    public static Sprite LoadFrame(string spriteName)
    {
        return Resources.Load<Sprite>(spriteName);
    }

    public static Material LoadMaterial(string materialName)
    {
        return Resources.Load<Material>(materialName);
    }
}
