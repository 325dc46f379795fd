using UnityEngine;

/// <summary>
/// The popup provider of the scene with the quest popup's amount style added: the "x N" target
/// amount on the quest card is drawn with materialChallengeAmount and fontChallengeAmount. The
/// quest popups reach it as GlobalGameObjects.PopupProvider cast to this class.
/// </summary>
public class PopupConfigurationSpeed : PopupProvider
{
	[Header("Quest amount")]
	public Material materialChallengeAmount;
	public CCFont fontChallengeAmount;
}
