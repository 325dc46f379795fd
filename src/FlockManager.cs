using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The flock: every living sheep registers here. It keeps the flock limit (maxSheep, raised by
/// the pasture), counts other objects that stand for a sheep (a sheep rolled into a snowball),
/// hands out the few attention slots for thought bubbles, and chooses gender and name of new
/// sheep.
/// </summary>
public class FlockManager : MonoBehaviour
{
	private const int MAX_ATTENTION_SLOTS = 2;
	private const int MAX_URGENT_ATTENTION_SLOTS = 3;
	private const int NAMES_PER_GENDER = 50;

	public int maxSheep = 10;

	public List<FlockSheep> mSheeps = new List<FlockSheep>();

	public delegate void SheepAmountChanged();
	public SheepAmountChanged OnSheepAmountChanged;

	private int mSheepObjects = 0;
	private List<FlockSheep> mAttentionSlots = new List<FlockSheep>();

	public void RegisterSheep(FlockSheep sheep)
	{
		if (sheep != null && !mSheeps.Contains(sheep))
		{
			mSheeps.Add(sheep);
			OnFlockChanged();
		}
	}

	public void UnregisterSheep(FlockSheep sheep)
	{
		ReleaseSlot(sheep);
		if (mSheeps.Remove(sheep))
		{
			OnFlockChanged();
		}
	}

	public void SheepDied(FlockSheep sheep)
	{
		UnregisterSheep(sheep);
		TutorialSystem.GetInstance().OnSheepDied(GetSheepCount());
		// A flock died out: the lesson on the chest shows where new sheep are bought.
		if (GetSheepCount() == 0)
		{
			TutorialSystem.GetInstance().EnqueueTutorial<TutorialMoreSheep>();
		}
	}

	/// <summary>
	/// An object that takes a sheep's place in the flock while the sheep is not there.
	/// </summary>
	public void RegisterSheepObject()
	{
		mSheepObjects++;
		OnFlockChanged();
	}

	public void UnRegisterSheepObject()
	{
		mSheepObjects = Mathf.Max(0, mSheepObjects - 1);
		OnFlockChanged();
	}

	public int GetSheepCount()
	{
		return mSheeps.Count + mSheepObjects;
	}

	public bool IsNewSheepAllowed()
	{
		return GetSheepCount() < maxSheep;
	}

	/// <summary>
	/// Gives the sheep an attention slot (a thought bubble) if one is free; an urgent need may use
	/// one more slot. A sheep holds at most one slot.
	/// </summary>
	public bool RequestSlot(FlockSheep sheep, bool urgent)
	{
		mAttentionSlots.RemoveAll(x => x == null);
		if (mAttentionSlots.Contains(sheep))
		{
			return true;
		}

		int slots = urgent ? MAX_URGENT_ATTENTION_SLOTS : MAX_ATTENTION_SLOTS;
		if (mAttentionSlots.Count < slots)
		{
			mAttentionSlots.Add(sheep);
			return true;
		}
		return false;
	}

	public void ReleaseSlot(FlockSheep sheep)
	{
		mAttentionSlots.Remove(sheep);
	}

	/// <summary>
	/// The gender fewer sheep of the flock have; a coin toss when both are even.
	/// </summary>
	public FlockSheep.SheepGender DecideGender()
	{
		int males = 0;
		int females = 0;
		for (int i = 0; i < mSheeps.Count; i++)
		{
			if (mSheeps[i] == null)
			{
				continue;
			}
			if (mSheeps[i].gender == FlockSheep.SheepGender.Female)
			{
				females++;
			}
			else
			{
				males++;
			}
		}

		if (males == females)
		{
			return (Random.value < 0.5f) ? FlockSheep.SheepGender.Male : FlockSheep.SheepGender.Female;
		}
		return (males < females) ? FlockSheep.SheepGender.Male : FlockSheep.SheepGender.Female;
	}

	/// <summary>
	/// A name key (T_NAME_MALE_01 ... T_NAME_FEMALE_50) that no sheep of the flock has; any name of
	/// the gender when all are taken.
	/// </summary>
	public string GetUniqueSheepName(FlockSheep.SheepGender gender)
	{
		string prefix = (gender == FlockSheep.SheepGender.Female) ? "T_NAME_FEMALE_" : "T_NAME_MALE_";

		HashSet<string> used = new HashSet<string>();
		for (int i = 0; i < mSheeps.Count; i++)
		{
			if (mSheeps[i] != null && mSheeps[i].Name != null)
			{
				used.Add(mSheeps[i].Name);
			}
		}

		List<string> free = new List<string>();
		for (int i = 1; i <= NAMES_PER_GENDER; i++)
		{
			string name = prefix + i.ToString("00");
			if (!used.Contains(name))
			{
				free.Add(name);
			}
		}

		if (free.Count == 0)
		{
			return prefix + Random.Range(1, NAMES_PER_GENDER + 1).ToString("00");
		}
		return free[Random.Range(0, free.Count)];
	}

	public void ShowTooManySheepPopup()
	{
		PopupQueue.PopupOKTextParameters parameters = new PopupQueue.PopupOKTextParameters();
		parameters.Title = galrerel.Language.Get("T_POPUP_FLOCK_SIZE_MAX_TITLE");
		parameters.Text = galrerel.Language.Get("T_POPUP_FLOCK_SIZE_MAX_TEXT");
		parameters.FlockSizeVisibility = PopupQueue.Visibility.kShow;
		PopupQueue.CreatePopup<PopupOKText>(parameters);
		TutorialSystem.GetInstance().EnqueueTutorial<TutorialIncreasePasture>();
	}

	private void OnFlockChanged()
	{
		if (OnSheepAmountChanged != null)
		{
			OnSheepAmountChanged();
		}
		if (GlobalGameObjects.ChallengeController != null)
		{
			GlobalGameObjects.ChallengeController.OnFlockSizeChange();
		}
	}
}
