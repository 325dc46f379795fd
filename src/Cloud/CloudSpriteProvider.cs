using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cloud
{
	/// <summary>
	/// Hands out the sprites a cloud is drawn with, by its size class and the frame it shows
	/// (plain, raining, thundering). A frame type without sprites of its own for a size falls
	/// back to the plain ones; a size without any falls back to the next smaller size.
	/// </summary>
	public class CloudSpriteProvider : MonoBehaviour
	{
		public enum FrameType
		{
			kNormal,
			kRain,
			kThunder,
		}

		[Serializable]
		public class SpriteSet
		{
			public SizeCategory size;
			public FrameType frame;
			public Sprite[] sprites;
		}

		public SpriteSet[] spriteSets = new SpriteSet[0];

		private static readonly SizeCategory[] SIZES_DESCENDING = new SizeCategory[]
		{
			SizeCategory.kLarge, SizeCategory.kBig, SizeCategory.kMedium, SizeCategory.kSmall, SizeCategory.kNone
		};

		/// <summary>
		/// Never empty: when nothing is set up at all, one null sprite is returned (nothing drawn).
		/// </summary>
		public Sprite[] GetSpritesForCloud(SizeCategory size, FrameType frame)
		{
			int start = Array.IndexOf(SIZES_DESCENDING, size);
			if (start < 0)
			{
				start = 0;
			}
			for (int i = start; i < SIZES_DESCENDING.Length; i++)
			{
				Sprite[] sprites = Find(SIZES_DESCENDING[i], frame);
				if (sprites == null && frame != FrameType.kNormal)
				{
					sprites = Find(SIZES_DESCENDING[i], FrameType.kNormal);
				}
				if (sprites != null)
				{
					return sprites;
				}
			}
			return new Sprite[] { null };
		}

		private Sprite[] Find(SizeCategory size, FrameType frame)
		{
			if (spriteSets == null)
			{
				return null;
			}
			for (int i = 0; i < spriteSets.Length; i++)
			{
				SpriteSet set = spriteSets[i];
				if (set != null && set.size == size && set.frame == frame && set.sprites != null && set.sprites.Length > 0)
				{
					return set.sprites;
				}
			}
			return null;
		}
	}
}
