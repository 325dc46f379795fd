using UnityEngine;

/// <summary>
/// The notice that a quest is solved: the quest's icon and "quest solved" with its description.
/// </summary>
public class QuestSolvedMessage : TextWithIconMessage
{
	public Challenge challenge;

	public override void Initialize()
	{
		if (challenge != null)
		{
			ChallengeController.ChallengeIcon icon = challenge.GetChallengeIcon();
			if (icon != null && sprite == null)
			{
				sprite = icon.Icon;
			}
			string description = challenge.GetChallengeDescription();
			MessageText = galrerel.Language.Get("T_CHALLENGE_SOLVED");
			if (!string.IsNullOrEmpty(description))
			{
				MessageText += "\n" + description;
			}
		}
		else if (string.IsNullOrEmpty(MessageText))
		{
			MessageText = galrerel.Language.Get("T_CHALLENGE_SOLVED");
		}
		base.Initialize();
	}
}
