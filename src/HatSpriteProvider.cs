/*
 * Awake flattens the inspector list hatData into a static table keyed by an integer that encodes
 * hat, layer and adult or baby. Each key maps the orientations down, up and front to a sprite. The
 * static getters read that table, so they only work after an instance has run Awake, and each
 * Awake replaces the table for all callers.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class provides the sprites for the hats the sheeps can wear in dependency of current orientation and the hat.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/HatSpriteProvider")]
public class HatSpriteProvider : MonoBehaviour
{
    private enum HatLayout
    {
        /// <summary>
        /// Starts at 1, so the layer adds 1 to 3 to the key.
        /// </summary>
        kLayoutFront = 1,
        kLayoutMiddle,
        kLayoutBack
    }
    public enum Hat
    {
        kHatNone,
        kHatCowboy,
        kHatZylinder,
        kHatBasecap,
        kHatBeret,
        kHatChinese,
        kHatSombrero,
        kHatViking,
        kHatFootball,
        kHatScarf,
        kHatPirate,
        kHatFloppy,
        kHatShepherd,
        kHatFeather,
        kHatSoldier,
        kHatFemale01,
        kHatFemale02,
        kHatFemale03,
        kHatFemale04,
        kHatFemale05,
        kHatFemale06,
        kHatChristmas,
        kHatEarMuffs,
        kHatFur,
        kHatWoolenCap,
        kHatBunny,
        kHatEasterBasket,
    }

    [System.Serializable]
    public class HatData
    {
        public Sprite spriteFront;
        public Sprite spriteMiddle;
        public Sprite spriteBack;
    }

    [System.Serializable]
    public class HatSpriteData
    {
        public Hat hat;
        public HatSpriteProvider.HatData orientationDown;
        public HatSpriteProvider.HatData orientationUp;
        public HatSpriteProvider.HatData orientationCamera;
        public HatSpriteProvider.HatData orientationDownBaby;
        public HatSpriteProvider.HatData orientationCameraBaby;
    }

    public HatSpriteData[] hatData;

    /// <summary>
    /// Static and shared by every instance; keys come from GetIndex.
    /// </summary>
    private static Dictionary<int, Dictionary<HatSpriteAnimationData.HatOrientation, Sprite>> sHats;

    private void Awake()
    {
        sHats = new Dictionary<int, Dictionary<HatSpriteAnimationData.HatOrientation, Sprite>>();
        // Two entries with the same hat produce the same keys, and Dictionary.Add throws on the
        // second.
        foreach (HatSpriteData data in hatData)
        {
            AddEntry(GetIndex(data.hat, HatLayout.kLayoutFront), data.orientationDown.spriteFront, data.orientationUp.spriteFront, data.orientationCamera.spriteFront);
            AddEntry(GetIndex(data.hat, HatLayout.kLayoutMiddle), data.orientationDown.spriteMiddle, data.orientationUp.spriteMiddle, data.orientationCamera.spriteMiddle);
            AddEntry(GetIndex(data.hat, HatLayout.kLayoutBack), data.orientationDown.spriteBack, data.orientationUp.spriteBack, data.orientationCamera.spriteBack);

            // Baby hats have no middle layer and no up orientation, so up is stored as null.
            AddEntry(GetIndex(data.hat, HatLayout.kLayoutFront, true), data.orientationDownBaby.spriteFront, null, data.orientationCameraBaby.spriteFront);
            AddEntry(GetIndex(data.hat, HatLayout.kLayoutBack, true), data.orientationDownBaby.spriteBack, null, data.orientationCameraBaby.spriteBack);
        }
    }

    private void AddEntry(int id, Sprite down, Sprite up, Sprite front)
    {
        // The front argument is stored under kFront and comes from the camera-facing sprites.
        sHats.Add(id, new Dictionary<HatSpriteAnimationData.HatOrientation, Sprite>());
        sHats[id].Add(HatSpriteAnimationData.HatOrientation.kDown, down);
        sHats[id].Add(HatSpriteAnimationData.HatOrientation.kUp, up);
        sHats[id].Add(HatSpriteAnimationData.HatOrientation.kFront, front);
    }

    private static int GetIndex(Hat hat, HatLayout hatLayout, bool isBaby = false)
    {
        if (isBaby)
        {
            // Key is hat times 100 plus the layer, plus 50 for adults: a cowboy hat gives 151 for
            // the adult front layer and 103 for the baby back layer, and the ranges never overlap.
            return (int)hat * 100 + 1 * (int)hatLayout;
        }
        return (int)hat * 100 + 50 + 1 * (int)hatLayout;
    }

    public static void GetHatSprites(Hat hat, out Dictionary<HatSpriteAnimationData.HatOrientation, Sprite> frontSprites,
        out Dictionary<HatSpriteAnimationData.HatOrientation, Sprite> middleSprites, out Dictionary<HatSpriteAnimationData.HatOrientation, Sprite> backSprites)
    {
        // The dictionary indexer throws KeyNotFoundException for a hat that hatData does not
        // contain.
        frontSprites = sHats[GetIndex(hat, HatLayout.kLayoutFront)];
        middleSprites = sHats[GetIndex(hat, HatLayout.kLayoutMiddle)];
        backSprites = sHats[GetIndex(hat, HatLayout.kLayoutBack)];
    }

    public static void GetBabyHatSprites(Hat hat, out Dictionary<HatSpriteAnimationData.HatOrientation, Sprite> fronSprites,
        out Dictionary<HatSpriteAnimationData.HatOrientation, Sprite> backSprites)
    {
        fronSprites = sHats[GetIndex(hat, HatLayout.kLayoutFront, true)];
        backSprites = sHats[GetIndex(hat, HatLayout.kLayoutBack, true)];
    }
}
