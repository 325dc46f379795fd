using UnityEngine;

using galrerel;

/// <summary>
/// Balloon of an accepted play-service quest, made by SocialQuestDisplay from its balloon prefab.
/// </summary>
public class SocialQuestBalloon : MonoBehaviour
{
	public SocialGamingManager.Quest Quest { get; private set; }

	public void Init(SocialGamingManager.Quest quest)
	{
		Quest = quest;
		name = "SocialQuestBalloon " + quest.QuestIdentifier;
		CCText text = GetComponentInChildren<CCText>();
		if (text != null)
		{
			text.Text = quest.QuestName;
		}
	}

	public void DestroyBallon()
	{
		Destroy(gameObject);
	}
}
