using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On every sheep: registers the sheep with the ChallengeController as a carrier of challenge
/// offers, shows the "!" mark the controller asks for, and on a tap on the marked sheep starts a
/// challenge through ChallengeController.ActivateChallengeForSheep. The mark is saved with the
/// sheep and announced to the controller again after a load.
/// </summary>
public class SheepChallengeHandler : MonoBehaviour, ISavegameSerializeable, IActivatableOnTap
{
	/// <summary>
	/// Height of the mark above the sheep's origin.
	/// </summary>
	public float exclamationMarkHeight = 1.5f;

	private GameObject mExclamationMark;
	private bool mRegistered;

	/// <summary>
	/// True while a running tutorial works with this sheep.
	/// </summary>
	public bool hasTutorial
	{
		get
		{
			TutorialSystem tutorialSystem = TutorialSystem.GetInstance();
			return tutorialSystem != null && tutorialSystem.IsTutorialTarget(gameObject);
		}
	}

	/// <summary>
	/// True while the sheep carries the "!" of a challenge offer.
	/// </summary>
	public bool hasChallenge
	{
		get { return mExclamationMark != null; }
	}

	[SaveGameValue]
	public bool hasExclamationMark
	{
		get { return mExclamationMark != null; }
		set
		{
			if (value)
			{
				CreateExclamationMark();
			}
			else
			{
				DestroyExclamationMark();
			}
		}
	}

	private void Start()
	{
		Register();
		ActivateOnTap activate = GetComponent<ActivateOnTap>();
		if (activate != null)
		{
			activate.RegisterActivatable(this);
		}
	}

	private void OnEnable()
	{
		Register();
	}

	private void OnDisable()
	{
		Unregister();
	}

	private void OnDestroy()
	{
		ActivateOnTap activate = GetComponent<ActivateOnTap>();
		if (activate != null)
		{
			activate.UnregisterActivatable(this);
		}
		Unregister();
	}

	private void Register()
	{
		if (!mRegistered && GlobalGameObjects.ChallengeController != null)
		{
			mRegistered = true;
			GlobalGameObjects.ChallengeController.AddSheepChallengeHandler(this);
		}
	}

	private void Unregister()
	{
		if (mRegistered)
		{
			mRegistered = false;
			// Dropping the handler also frees the controller's mark, so another sheep gets the next.
			DestroyExclamationMark();
			if (GlobalGameObjects.ChallengeController != null)
			{
				GlobalGameObjects.ChallengeController.RemoveSheepChallengeHandler(this);
			}
		}
	}

	/// <summary>
	/// Puts the "!" over the sheep; false when the sheep already has one or cannot take one now.
	/// </summary>
	public bool AddExclamationMark()
	{
		if (mExclamationMark != null || !isActiveAndEnabled || hasTutorial)
		{
			return false;
		}
		CreateExclamationMark();
		return true;
	}

	public void RemoveExclamationMark()
	{
		if (mExclamationMark != null)
		{
			DestroyExclamationMark();
			if (GlobalGameObjects.ChallengeController != null)
			{
				GlobalGameObjects.ChallengeController.RemoveExclamationMarkFromSheep(this);
			}
		}
	}

	private void CreateExclamationMark()
	{
		if (mExclamationMark != null)
		{
			return;
		}
		mExclamationMark = new GameObject("ExclamationMark");
		mExclamationMark.transform.SetParent(transform, false);
		mExclamationMark.transform.localPosition = Vector3.up * exclamationMarkHeight;
	}

	private void DestroyExclamationMark()
	{
		if (mExclamationMark != null)
		{
			Destroy(mExclamationMark);
			mExclamationMark = null;
		}
	}

	public void OnLoad(List<Type> attributes)
	{
		if (mExclamationMark != null && GlobalGameObjects.ChallengeController != null)
		{
			Register();
			GlobalGameObjects.ChallengeController.OnSheepLoadedWithExclamationMark(this);
		}
	}

	#region IActivatableOnTap implementation

	public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		// The press goes on to the sheep; the tap itself is taken here ahead of the turn (GetPriority).
		return false;
	}

	public bool OnTapSuccess(Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		if (justCleanUp || mExclamationMark == null)
		{
			return false;
		}
		DestroyExclamationMark();
		GlobalGameObjects.ChallengeController.ActivateChallengeForSheep(gameObject);
		return true;
	}

	/// <summary>
	/// Ahead of the sheep's own tap reaction (SheepTapped, priority 0).
	/// </summary>
	public int GetPriority()
	{
		return 100;
	}

	public bool ReceiveHitEvents()
	{
		return false;
	}

	#endregion
}
