using UnityEngine;

/// <summary>
/// One sprite animation of the sheep: the frames named after it in the sheep atlas, played at
/// framesPerSecond. Head animations play on the head layer only, the others on the whole body.
/// </summary>
public class AnimationData
{
	public enum Layer
	{
		kFull,
		kBody,
		kHead
	}

	public string name;
	public Layer layer;
	public int frameCount;
	public float framesPerSecond;
	public bool loop;
	public bool isBaby;
	public bool lookingIntoCamera;
	public bool showPoisonEffect;

	public AnimationData(string _name, Layer _layer, int _frameCount, bool _loop, bool _isBaby, bool _lookingIntoCamera = false, bool _showPoisonEffect = true, float _framesPerSecond = 24f)
	{
		name = _name;
		layer = _layer;
		frameCount = _frameCount;
		loop = _loop;
		isBaby = _isBaby;
		lookingIntoCamera = _lookingIntoCamera;
		showPoisonEffect = _showPoisonEffect;
		framesPerSecond = _framesPerSecond;
	}

	/// <summary>
	/// Length of one run of the animation in seconds.
	/// </summary>
	public float duration
	{
		get
		{
			return (framesPerSecond > 0f) ? frameCount / framesPerSecond : 0f;
		}
	}

	/// <summary>
	/// Frame shown after time seconds: a looping animation wraps, any other holds its last frame.
	/// </summary>
	public int GetFrame(float time)
	{
		if (frameCount <= 0)
		{
			return 0;
		}

		int frame = Mathf.FloorToInt(time * framesPerSecond);
		if (loop)
		{
			return frame % frameCount;
		}
		return Mathf.Min(frame, frameCount - 1);
	}

	public override string ToString()
	{
		return name;
	}
}
