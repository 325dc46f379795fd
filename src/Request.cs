using System;

/// <summary>
/// The resources of a friend's wish or gift, carried as the payload of a play-service request:
/// one format byte followed by the happy star, wool, wood and petal amounts.
/// </summary>
public class Request
{
	/// <summary>
	/// Format of the payload; a request written with another format is not compatible.
	/// </summary>
	public const byte VERSION = 1;

	private const int PAYLOAD_LENGTH = 5;

	private byte mVersion = VERSION;

	public byte HappyStarAmount { get; set; }

	public byte WoolAmount { get; set; }

	public byte WoodAmount { get; set; }

	public byte PetalAmount { get; set; }

	public Request()
	{
	}

	public Request(byte happyStarAmount, byte woolAmount, byte woodAmount, byte petalAmount)
	{
		HappyStarAmount = happyStarAmount;
		WoolAmount = woolAmount;
		WoodAmount = woodAmount;
		PetalAmount = petalAmount;
	}

	/// <summary>
	/// True when the payload this request was read from has the current format.
	/// </summary>
	public bool VersionCompatible
	{
		get { return mVersion == VERSION; }
	}

	public byte[] Bytes
	{
		get
		{
			return new byte[] { VERSION, HappyStarAmount, WoolAmount, WoodAmount, PetalAmount };
		}
		set
		{
			// A missing or short payload reads as an empty request of an unknown format.
			if (value == null || value.Length < PAYLOAD_LENGTH)
			{
				mVersion = 0;
				HappyStarAmount = 0;
				WoolAmount = 0;
				WoodAmount = 0;
				PetalAmount = 0;
				return;
			}
			mVersion = value[0];
			HappyStarAmount = value[1];
			WoolAmount = value[2];
			WoodAmount = value[3];
			PetalAmount = value[4];
		}
	}

	public override string ToString()
	{
		return string.Format("Request(v{0}: {1} happy stars, {2} wool, {3} wood, {4} petals)", mVersion, HappyStarAmount, WoolAmount, WoodAmount, PetalAmount);
	}
}
