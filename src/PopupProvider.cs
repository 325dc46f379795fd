using UnityEngine;

/// <summary>
/// Scene component holding the materials and fonts the popups draw with (reached as
/// GlobalGameObjects.PopupProvider). Assigned in the scene; PopupConfigurationSpeed extends it
/// with the quest popup's amount style.
/// </summary>
public class PopupProvider : MonoBehaviour
{
	[Header("Text")]
	public Material materialText;
	public Material materialShadow;
	public Material buttonMaterial;

	[Header("Backgrounds")]
	public Material materialBackground;
	public Material materialStretchbox;
	public Material materialSpeechBubble;
	public Material materialTutorialBoard;

	[Header("Quest popup")]
	public Material materialChallengeTitle;
	public Material materialChallengeDescription;
	public Material materialChallengeReward;
	public CCFont fontChallengeReward;

	[Header("Pasture upgrade popup")]
	public Material materialUpgradePasture;
	public CCFont fontUpgradePasture;
}
