/*
 * Stores per-resource amounts as byte pairs and converts them to and from a flat byte array. A
 * missing identifier and a zero amount mean the same thing: GetInfo returns 0 for absent keys, and
 * SetInfo never stores 0.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ResourcePackage
{
    public const byte CURRENT_VERSION = 1;

    public const byte VERSION_IDENTIFIER = 0;
    public const byte GEM_IDENTIFIER = 1;
    public const byte HAPPYSTAR_IDENTIFIER = 2;
    public const byte WOOL_IDENTIFIER = 3;
    public const byte WOOD_IDENTIFIER = 4;
    public const byte PETAL_IDENTIFIER = 5;
    public const byte EXPERIENCE_IDENTIFIER = 6;
    public const byte TYPE_IDENTIFIER = 7;

    private Dictionary<byte, byte> mRewards;

    public ResourcePackage()
    {
        mRewards = new Dictionary<byte, byte>();
    }

    /// <summary>
    /// The output starts with the version pair, then one identifier/value pair per entry in the
    /// dictionary's enumeration order. Amounts {1:5, 4:2} give 0,1,1,5,4,2. Index i maps to entry
    /// (i - 1) / 2, so indices 2 and 4 map to entries 0 and 1.
    /// </summary>
    public byte[] Bytes
    {
        get
        {
            var byteArray = new byte[mRewards.Keys.Count * 2 + 2];

            byteArray[0] = VERSION_IDENTIFIER;
            byteArray[1] = CURRENT_VERSION;

            for (var i = 2; i < ((mRewards.Keys.Count + 1) * 2); i += 2)
            {
                var identifier = mRewards.Keys.ElementAt((i - 1) / 2);
                var value = mRewards[identifier];
                byteArray[i] = identifier;
                byteArray[i + 1] = value;
            }

            return byteArray;
        }
        // Odd-length input is logged and ignored, keeping the previous contents. Otherwise every
        // pair goes through SetInfo, including the leading version pair, so zero values are
        // dropped.
        set
        {
            if (value.Length % 2 != 0)
            {
                Debug.Log("Invalid Quest Reward Data!");
                return;
            }

            mRewards = new Dictionary<byte, byte>();
            for (var i = 0; i < value.Length; i += 2)
            {
                SetInfo(value[i], value[i + 1]);
            }
        }
    }

    public byte GetInfo(byte identifier)
    {
        if (!mRewards.ContainsKey(identifier))
        {
            return 0;
        }

        return mRewards[identifier];
    }

    /// <summary>
    /// Amounts are single bytes, from 0 to 255; storing 0 removes the entry.
    /// </summary>
    public void SetInfo(byte identifier, byte value)
    {
        if (!mRewards.ContainsKey(identifier))
        {
            if (value == 0)
            {
                return;
            }

            mRewards.Add(identifier, value);
        }
        else if (value == 0)
        {
            mRewards.Remove(identifier);
        }
        else
        {
            mRewards[identifier] = value;
        }
    }
}
