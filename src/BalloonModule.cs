using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the balloons that float over the pasture for a running challenge or tutorial. The
/// ChallengeController keeps each balloon under its identifier (the challenge's or tutorial's type
/// name); the identifier is saved with the pooled balloon, so a balloon restored from a save
/// registers itself again. A tap on the balloon reaches OnBalloonTapped.
/// </summary>
[RequireComponent(typeof(ActivateOnTap))]
public class BalloonModule : MonoBehaviour, ISavegameSerializeable, IActivatableOnTap
{
	[SaveGameValue]
	public string identifier { get; set; }

	protected bool mDestroyed;

	protected virtual void Start()
	{
		ActivateOnTap activate = GetComponent<ActivateOnTap>();
		if (activate != null)
		{
			activate.RegisterActivatable(this);
		}
	}

	protected virtual void OnDestroy()
	{
		ActivateOnTap activate = GetComponent<ActivateOnTap>();
		if (activate != null)
		{
			activate.UnregisterActivatable(this);
		}
	}

	protected void SetIdentifier(string id)
	{
		identifier = id;
		mDestroyed = false;
	}

	/// <summary>
	/// Removes the balloon: it goes back to the object pool (or is destroyed when it has none).
	/// success tells whether its challenge or tutorial was solved.
	/// </summary>
	public virtual void DestroyBallon(bool success)
	{
		if (mDestroyed)
		{
			return;
		}
		mDestroyed = true;
		// A balloon lesson still pointing at the balloon ends with it, tapped or not (it can be
		// solved during its highlight), rather than being queued again onto a sheep.
		TutorialSystem.GetInstance().FinishTutorial<TutorialReadBalloon>(0, false, null, gameObject);
		OnBalloonRemoved(success);
		identifier = null;
		ObjectPool pool = ObjectPool.GetInstance();
		if (pool != null && GetComponent<SaveGameObjectPool>() != null)
		{
			pool.TryToPoolObject(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	protected virtual void OnBalloonRemoved(bool success)
	{
	}

	protected virtual void OnBalloonTapped()
	{
	}

	/// <summary>
	/// A balloon read from a save registers again under its saved identifier.
	/// </summary>
	public virtual void OnLoad(List<Type> attributes)
	{
		if (!string.IsNullOrEmpty(identifier) && GlobalGameObjects.ChallengeController != null)
		{
			GlobalGameObjects.ChallengeController.AddBalloon(identifier, gameObject);
			OnRestored();
		}
	}

	/// <summary>
	/// Called after a balloon from a save registered again, to rebuild what was not saved.
	/// </summary>
	protected virtual void OnRestored()
	{
	}

	#region IActivatableOnTap implementation

	public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		return false;
	}

	public bool OnTapSuccess(Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		if (justCleanUp || mDestroyed)
		{
			return false;
		}
		OnBalloonTapped();
		return true;
	}

	public int GetPriority()
	{
		return 0;
	}

	public bool ReceiveHitEvents()
	{
		return false;
	}

	#endregion
}
