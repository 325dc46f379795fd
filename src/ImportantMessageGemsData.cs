using System;
using UnityEngine;

/// <summary>
/// The look of one kind of gem banner (purchase or screenshot result), set in the scene on the
/// MessageSystem: back and front of the background, the front's tint, the icon and the materials
/// of the title and the state line.
/// </summary>
[Serializable]
public class ImportantMessageGemsData
{
	public Sprite backgroundBack;
	public Sprite backgroundFront;
	public Color backgroundColor = Color.white;
	public Sprite icon;
	public Material gemsTextMaterial;
	public Material stateTextMaterial;
}
