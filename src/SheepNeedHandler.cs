using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What a sheep needs and what helps it. A long press shows the most urgent need with the
/// solutions for it that the player has available (the prefab's solution entries); solved needs
/// are remembered, and solutions the sheep has already been helped with are listed first.
/// </summary>
public class SheepNeedHandler : MonoBehaviour
{
	public SheepNeedSolution[] solutions = new SheepNeedSolution[0];

	private HashSet<SheepNeedSolution.Solution> mSolvedBy = new HashSet<SheepNeedSolution.Solution>();
	private FlockSheep mFlockSheep;

	private void Awake()
	{
		mFlockSheep = GetComponent<FlockSheep>();
	}

	/// <summary>
	/// Called where a solution was applied to the sheep (food, items, ramp ...).
	/// </summary>
	public void OnNeedSolved(SheepNeedSolution.Solution solution)
	{
		mSolvedBy.Add(solution);
	}

	/// <summary>
	/// The available solutions for a need, those already used on this sheep first; adult-only
	/// solutions are left out for lambs.
	/// </summary>
	private List<SheepNeedSolution> GetSolutions(FlockSheep.Needs need)
	{
		bool isBaby = mFlockSheep != null && mFlockSheep.IsBaby();
		List<SheepNeedSolution> known = new List<SheepNeedSolution>();
		List<SheepNeedSolution> other = new List<SheepNeedSolution>();
		for (int i = 0; i < solutions.Length; i++)
		{
			SheepNeedSolution solution = solutions[i];
			if (solution == null || solution.need != need || (solution.AdultsOnly && isBaby) || !solution.IsAvailable())
			{
				continue;
			}
			if (mSolvedBy.Contains(solution.solution))
			{
				known.Add(solution);
			}
			else
			{
				other.Add(solution);
			}
		}
		known.AddRange(other);
		return known;
	}

	/// <summary>
	/// Shows a speech bubble at the sheep's head naming its most urgent need's solutions; nothing
	/// when the sheep needs nothing.
	/// </summary>
	public void DisplayMostUrgentNeed()
	{
		if (mFlockSheep == null)
		{
			mFlockSheep = GetComponent<FlockSheep>();
		}

		List<FlockSheep.Needs> needs = mFlockSheep.GetNeedsByImportance(0f);
		if (needs == null || needs.Count == 0)
		{
			return;
		}

		List<SheepNeedSolution> available = GetSolutions(needs[0]);
		if (available.Count == 0)
		{
			return;
		}

		System.Text.StringBuilder text = new System.Text.StringBuilder();
		for (int i = 0; i < available.Count; i++)
		{
			if (i > 0)
			{
				text.Append("\n");
			}
			text.Append(galrerel.Language.Get(available[i].name));
		}

		SheepPartHead head = GetComponentInChildren<SheepPartHead>();
		PopupQueue.PopupSpeechbubbleParameters parameters = new PopupQueue.PopupSpeechbubbleParameters();
		parameters.Target = (head != null) ? head.gameObject : gameObject;
		parameters.Description = text.ToString();
		parameters.faceLeft = transform.localScale.x > 0f;
		parameters.ShouldPause = false; // time runs on, so the hold is measured and the bubble stays after the lift
		PopupQueue.CreatePopup<PopupSpeechbubble>(parameters);
	}
}
