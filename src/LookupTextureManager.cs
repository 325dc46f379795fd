using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps one lookup table per key ("shadows", "puddles"): every sprite drawn through a material of
/// that key gets a slot, and a mesh tells its shader which sprite to draw by putting the slot's
/// coordinate into its second uv channel. Slots are handed out in the order sprites are first
/// asked for and stay fixed for the session, so every mesh using a sprite gets the same coordinate.
/// </summary>
public class LookupTextureManager
{
	/// <summary>
	/// Slots per table; the coordinate of slot i is the centre of texel i in a row of this width.
	/// </summary>
	public const int TABLE_SIZE = 64;

	public const string LOOKUP_SIZE_PROPERTY = "_LookupSize";

	private static LookupTextureManager mInstance;

	private Dictionary<string, Dictionary<string, int>> mTables = new Dictionary<string, Dictionary<string, int>>();

	public static LookupTextureManager GetInstance()
	{
		if (mInstance == null)
		{
			mInstance = new LookupTextureManager();
		}
		return mInstance;
	}

	/// <summary>
	/// Prepares a material to read the table of key.
	/// </summary>
	public void InitializeMaterial(Material material, string key)
	{
		GetTable(key);
		if (material != null)
		{
			material.SetFloat(LOOKUP_SIZE_PROPERTY, TABLE_SIZE);
		}
	}

	/// <summary>
	/// The coordinate of the sprite's slot in the table of key; a sprite seen for the first time
	/// gets the next free slot. When the table is full the last slot is shared and a warning is
	/// logged.
	/// </summary>
	public Vector2 GetUv(string key, string spriteName)
	{
		Dictionary<string, int> table = GetTable(key);
		int index;
		if (!table.TryGetValue(spriteName ?? string.Empty, out index))
		{
			index = table.Count;
			if (index >= TABLE_SIZE)
			{
				Debug.LogWarning("LookupTextureManager: table " + key + " is full, " + spriteName + " shares the last slot");
				index = TABLE_SIZE - 1;
			}
			table[spriteName ?? string.Empty] = index;
		}
		return new Vector2((index + 0.5f) / TABLE_SIZE, 0.5f);
	}

	private Dictionary<string, int> GetTable(string key)
	{
		Dictionary<string, int> table;
		if (!mTables.TryGetValue(key, out table))
		{
			table = new Dictionary<string, int>();
			mTables[key] = table;
		}
		return table;
	}
}
