/*
 * Builds a banner announcing a quest from the static QuestData and hands it to the base message's
 * start routine. Initialize loads the style data first. It then lays out a two-layer background,
 * the quest icon on the left, and heading and body text to its right within a 1.6 by 0.575 box.
 * After that it positions and scales the whole banner. QuestData is shared static state and must
 * be filled before Initialize runs, because CreateIcon and CreateText read it directly. The banner
 * begins just above the top edge of the screen, and its second point lies within the height left
 * after the ad.
 */
using UnityEngine;
using System;

public class NewQuestImportantMessage : ImportantMessage 
{
	/// <summary>
	/// Style assets supplied by PopupConfiguration: two background sprites, the tint for the front
	/// one, and the materials for the heading and body text.
	/// </summary>
	[System.Serializable]
	public class Data 
	{
		public Sprite backgroundBack;
		public Sprite backgroundFront;
		public Color backgroundColor;
		public Material gemsTextMaterial;
		public Material stateTextMaterial;
	}

	/// <summary>
	/// Content of one banner: the icon sprite, the heading and the body text.
	/// </summary>
	public class MessageData 
	{
        public Sprite Icon;
		public string Text;
        public string Heading;
	}

	public static MessageData QuestData;
	
	Data data;
	
	public NewQuestImportantMessage() : base() 
	{
	}
	
	public override void Initialize(MessageSystem messageSystem)
	{
		base.Initialize(messageSystem);

		data = PopupConfiguration.NewQuestImportantMessageData();

		// All child offsets derive from this size. The icon is 0.65 of its height (0.37375) and
		// sits at x -0.608, y 0.08625. The text area is 0.96 by 0.244375 and sits at x -0.312.
		Vector2 size = new Vector2(1.6f, 0.575f);

		GameObject backgroundRoot = CreateBackground(size);
		backgroundRoot.transform.localPosition = Vector3.zero;
        
        GameObject icon = CreateIcon(size.y * 0.65f);
        icon.transform.localPosition = new Vector3(-size.x * 0.38f, size.y * 0.15f, -0.1f);

        GameObject textRoot = CreateText(new Vector2(size.x * 0.6f, size.y * 0.425f));
        textRoot.transform.localPosition = new Vector3(- size.x * 0.195f, 0.01f, -0.15f); // grow to the left regarding startpos

        // The z of -9 sets the world distance from the UI camera. startPos is the top centre of
        // the screen. ziel is horizontally centred at 80% of the height left after the ad, so a
        // height of 1000 and an ad of 100 give y 720 pixels.
        Vector3 startPos = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height, -9.0f));
		startPos.y += size.y * 0.5f; //stands on the bottom edge, so add half of its height to be invisible on startup

        Vector3 ziel = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, (Screen.height - Config.GetAdHeight()) * 0.8f, -9.0f));
		
		transform.position = startPos;
		
		// Input components receive the unscaled size. The scale by available screen height is
		// applied to the whole banner afterwards, and only then is StartMessage called with the
		// two points.
		AddInputComponents(new Vector3(size.x, size.y, 0.0f));
		
		transform.localScale *= Config.GetAvailableScreenHeight();
		
		StartMessage(startPos, ziel);
	}
	
	/// <summary>
	/// Creates two stretch boxes of the same size, both shifted by minus half the size (-0.8,
	/// -0.2875) relative to the root. The front box sits 0.05 further along negative z and carries
	/// the configured tint.
	/// </summary>
	private GameObject CreateBackground(Vector2 size) 
	{
		float SCALE = 0.8f;
		
		GameObject backgroundRoot = new GameObject("BackgroundRoot");
		backgroundRoot.transform.parent = transform;
		
		StretchBox backgroundBox = new StretchBox(size.x, size.y, SCALE, data.backgroundBack, mMessageSystem.defaultStretchboxMaterial, false);
		backgroundBox.gameObject.transform.parent = backgroundRoot.transform;
		backgroundBox.gameObject.transform.localPosition = new Vector3(-size.x * 0.5f, -size.y * 0.5f, 0.0f);
		backgroundBox.gameObject.layer = LayerMask.NameToLayer("UI");
		
		StretchBox backgroundBox2 = new StretchBox(size.x, size.y, SCALE, data.backgroundFront, mMessageSystem.defaultStretchboxMaterial, false);
		backgroundBox2.gameObject.transform.parent = backgroundRoot.transform;
		backgroundBox2.gameObject.transform.localPosition = new Vector3(-size.x * 0.5f, -size.y * 0.5f, -0.05f);
		backgroundBox2.SetColor(data.backgroundColor);
		backgroundBox2.gameObject.layer = LayerMask.NameToLayer("UI");
		
		return backgroundRoot;
	}
	
    private GameObject CreateIcon(float height) 
    {
        GameObject iconGO = new GameObject("Icon");
        iconGO.layer = LayerMask.NameToLayer("UI");
        iconGO.transform.parent = transform;

        SpriteRenderer iconSR = iconGO.AddComponent<SpriteRenderer>();
        iconSR.sprite = QuestData.Icon;

        // A uniform scale makes the sprite's height equal the requested height, whatever its pixel
        // size.
        iconGO.transform.localScale = Vector3.one * (height / iconSR.bounds.size.y);

        return iconGO;
    }

	private GameObject CreateText(Vector2 size) 
	{
		GameObject textRoot = new GameObject("TextRoot");
		textRoot.transform.parent = transform;
		
		GameObject gemsTextGO = new GameObject("GemsText");
		gemsTextGO.layer = LayerMask.NameToLayer("UI");
		gemsTextGO.transform.parent = textRoot.transform;

        CCText gemsText = Helper.CreateText(gemsTextGO, data.gemsTextMaterial, QuestData.Heading);
		gemsText.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
		gemsText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		gemsText.Alignment = CCText.AlignmentMode.Left;
		
        // Bounds are recomputed right after the text is built, so the scale below uses the text's
        // actual extent.
        gemsText.mesh.RecalculateBounds(); // calculate the right size

        // The heading must fit both the full width and 40% of the height. The smaller ratio wins,
        // so long headings are limited by width.
        gemsTextGO.transform.localScale = Vector3.one * Mathf.Min(size.x / gemsText.mesh.bounds.size.x, size.y * 0.4f / gemsText.mesh.bounds.size.y);

        // With body text, the heading anchors at the top edge and the body at the bottom edge of
        // the area, each taking up to 40% of its height. Without body text, the heading stays
        // vertically centred at the origin.
        if (QuestData.Text != string.Empty)
        {
            gemsText.VerticalAnchor = CCText.VerticalAnchorMode.Top;
            gemsTextGO.transform.localPosition = new Vector3(0.0f, size.y * 0.5f, 0.0f);

            GameObject stateTextGO = new GameObject("StateText");
            stateTextGO.layer = LayerMask.NameToLayer("UI");
            stateTextGO.transform.parent = textRoot.transform;

            CCText stateText = Helper.CreateText(stateTextGO, data.stateTextMaterial, QuestData.Text); 
            stateText.HorizontalAnchor = CCText.HorizontalAnchorMode.Left; 
            stateText.VerticalAnchor = CCText.VerticalAnchorMode.Bottom;
            stateText.Alignment = CCText.AlignmentMode.Left;

            stateText.mesh.RecalculateBounds(); // calculate the right size

            stateTextGO.transform.localScale = Vector3.one * Mathf.Min(size.x / stateText.mesh.bounds.size.x, size.y * 0.4f / stateText.mesh.bounds.size.y);
            stateTextGO.transform.localPosition = new Vector3(0.0f, -size.y * 0.5f, 0.0f);
        }
		
        // Only the heading gets a shadow, offset 0.02 downward.
        Helper.CreateTextShadow(gemsTextGO, GlobalGameObjects.PopupProvider.materialShadow, new Vector2(0.0f, -0.02f));

		return textRoot;
	}
}
