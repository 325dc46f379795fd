/*
 * Serializable base for item unlock conditions. GetRequirements asks each known subclass, through
 * reflection, for a requirement that fits the item and collects the non-null ones. Subclasses
 * override IsFulfilled and GetUnlockMessage; the base reports unfulfilled and an empty message.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

[Serializable]
public class Requirement
{
	public string RequirementType;
	protected ItemEnum mItemIdentifier = ItemEnum.PlaceHolder;

	public Requirement()
	{
		// This stores the runtime subclass name, for example "TutorialRequirement", not
		// "Requirement".
		RequirementType = GetType().Name;
	}
	
	public virtual bool IsFulfilled()
	{
		return false;
	}
	
	private static void AddRequirement<T>(List<Requirement> list, ItemEnum itemIdentifier) where T : Requirement
	{
		const BindingFlags flags = BindingFlags.Public | BindingFlags.Static;
		// T must declare a public static method named GetRequirement that takes one item argument;
		// if none is found, T adds nothing.
		MethodInfo method = typeof(T).GetMethod("GetRequirement", flags);
		if (method != null)
		{
			Requirement newRequirement = method.Invoke(null, new object[] { itemIdentifier }) as Requirement;
			if (newRequirement != null)
			{
				// The item id is set here as well, so a subclass's GetRequirement can leave it
				// unset.
				newRequirement.mItemIdentifier = itemIdentifier;
				list.Add(newRequirement);
			}
		}
	}
	
	/// <summary>
	/// Returns an empty array when no subclass applies; otherwise requirements appear in the order
	/// of the calls below.
	/// </summary>
	public static Requirement[] GetRequirements(ItemEnum itemIdentifier)
	{
		List<Requirement> requirementList = new List<Requirement>();
		
		AddRequirement<TutorialRequirement>(requirementList, itemIdentifier);
		AddRequirement<LevelRequirement>(requirementList, itemIdentifier);
		AddRequirement<EnvironmentRequirement>(requirementList, itemIdentifier);
		AddRequirement<PastureSizeRightRequirement>(requirementList, itemIdentifier);
		
		return requirementList.ToArray();
	}

    public virtual string GetUnlockMessage()
    {
        return string.Empty;
    }
}
