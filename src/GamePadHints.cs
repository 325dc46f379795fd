using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using galrerel;

/// <summary>
/// Shows along the lower edge of the screen which gamepad buttons do what for the handler that
/// holds the pad or that the cursor is over: one hint per RegisterButtonCombination of the
/// handler and its input modules (GamePad.UpdateGamePadHints), each the sprites of its buttons
/// followed by its description. The hints are shown only while a gamepad is active. Also supplies
/// the button sprites to GamePadButtonHint and the HUD.
/// </summary>
public class GamePadHints : MonoBehaviour
{
	/// <summary>
	/// Button sprites in the order of the GamePadButton bits (A, B, X, Y, left shoulder, right
	/// shoulder, start, select, left stick, right stick). A missing one is loaded from
	/// Resources/GamePad/ by the button's name.
	/// </summary>
	public Sprite[] buttonSprites = new Sprite[10];
	public Material textMaterial;

	/// <summary>
	/// Height of a hint in world units of the UI camera.
	/// </summary>
	public float hintHeight = 0.3f;
	public float spacing = 0.15f;

	private GameObject mRoot;
	private RegisterButtonCombination[] mCurrentCombis = new RegisterButtonCombination[0];
	private InputHandler mCurrentHandler;
	private List<GameObject> mHintObjects = new List<GameObject>();

	//===================================================================================
	//SPRITES
	//===================================================================================
	public Sprite GetSpriteForButton(GamePadButton button)
	{
		int index = GetButtonIndex(button);
		if (index < 0)
		{
			return null;
		}
		if (buttonSprites == null || buttonSprites.Length <= index)
		{
			Sprite[] sprites = new Sprite[10];
			if (buttonSprites != null)
			{
				System.Array.Copy(buttonSprites, sprites, buttonSprites.Length);
			}
			buttonSprites = sprites;
		}
		if (buttonSprites[index] == null)
		{
			buttonSprites[index] = Resources.Load<Sprite>("GamePad/" + button.ToString());
		}
		return buttonSprites[index];
	}

	/// <summary>
	/// Number of the single bit of the button, -1 for none or several.
	/// </summary>
	private static int GetButtonIndex(GamePadButton button)
	{
		int value = (int)button;
		if (value <= 0 || (value & (value - 1)) != 0)
		{
			return -1;
		}
		int index = 0;
		while ((value >> index) != 1)
		{
			index++;
		}
		return index;
	}

	//===================================================================================
	//HINTS
	//===================================================================================
	/// <summary>
	/// Shows the hints of the given combinations; the handler supplies descriptions that are read
	/// from a method. The same set again changes nothing.
	/// </summary>
	public void SetHints(RegisterButtonCombination[] combis, InputHandler handler)
	{
		if (combis == null)
		{
			combis = new RegisterButtonCombination[0];
		}
		if (handler == mCurrentHandler && SameCombis(combis, mCurrentCombis))
		{
			return;
		}

		mCurrentCombis = combis;
		mCurrentHandler = handler;
		Rebuild();
	}

	public RegisterButtonCombination[] GetHints()
	{
		return mCurrentCombis;
	}

	private static bool SameCombis(RegisterButtonCombination[] a, RegisterButtonCombination[] b)
	{
		if (a.Length != b.Length)
		{
			return false;
		}
		for (int i = 0; i < a.Length; i++)
		{
			if (a[i] != b[i])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The description of a combination: read from its getter on the handler or on the module of
	/// the getter's type, else its text key translated.
	/// </summary>
	public string GetDescription(RegisterButtonCombination combi, InputHandler handler)
	{
		MethodInfo getter = combi.descriptionGetter;
		if (getter != null && handler != null)
		{
			object target = null;
			if (getter.DeclaringType.IsInstanceOfType(handler))
			{
				target = handler;
			}
			else if (typeof(Component).IsAssignableFrom(getter.DeclaringType))
			{
				target = handler.GetComponent(getter.DeclaringType);
			}
			if (target != null)
			{
				object description = getter.Invoke(target, null);
				return description != null ? description.ToString() : string.Empty;
			}
		}
		if (string.IsNullOrEmpty(combi.CombiDescription))
		{
			return string.Empty;
		}
		return Language.Get(combi.CombiDescription);
	}

	private void Rebuild()
	{
		for (int i = 0; i < mHintObjects.Count; i++)
		{
			if (mHintObjects[i] != null)
			{
				Destroy(mHintObjects[i]);
			}
		}
		mHintObjects.Clear();

		if (mCurrentCombis.Length == 0)
		{
			return;
		}

		EnsureRoot();
		if (mRoot == null)
		{
			return;
		}

		float x = 0.0f;
		for (int i = 0; i < mCurrentCombis.Length; i++)
		{
			RegisterButtonCombination combi = mCurrentCombis[i];
			GameObject hint = new GameObject("gamepad_hint_" + i);
			hint.layer = mRoot.layer;
			hint.transform.parent = mRoot.transform;
			hint.transform.localScale = Vector3.one;
			hint.transform.localPosition = new Vector3(x, 0.0f, 0.0f);

			float width = 0.0f;
			int[] buttons = combi.ButtonCombis ?? new int[0];
			for (int b = 0; b < buttons.Length; b++)
			{
				// An entry may hold several buttons pressed together.
				for (int bit = 0; bit < 10; bit++)
				{
					if ((buttons[b] & (1 << bit)) == 0)
					{
						continue;
					}
					GameObject buttonObject = new GameObject("button_" + (GamePadButton)(1 << bit));
					buttonObject.layer = mRoot.layer;
					SpriteRenderer spriteRenderer = buttonObject.AddComponent<SpriteRenderer>();
					spriteRenderer.sprite = GetSpriteForButton((GamePadButton)(1 << bit));
					buttonObject.transform.parent = hint.transform;
					float size = hintHeight;
					if (spriteRenderer.sprite != null && spriteRenderer.sprite.bounds.size.y > 0.0f)
					{
						buttonObject.transform.localScale = Vector3.one * (hintHeight / spriteRenderer.sprite.bounds.size.y);
					}
					buttonObject.transform.localPosition = new Vector3(width + size * 0.5f, 0.0f, 0.0f);
					width += size;
				}
			}

			GameObject textObject = new GameObject("description");
			textObject.layer = mRoot.layer;
			textObject.transform.parent = hint.transform;
			textObject.transform.localScale = Vector3.one * hintHeight;
			textObject.transform.localPosition = new Vector3(width + spacing * 0.5f, 0.0f, 0.0f);
			CCText text = textObject.AddComponent<CCText>();
			if (textMaterial != null)
			{
				text.GetComponent<Renderer>().sharedMaterial = textMaterial;
			}
			text.Font = BitmapManager.smallFont;
			text.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
			text.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
			text.Text = GetDescription(combi, mCurrentHandler);
			text.mesh.RecalculateBounds();
			width += spacing * 0.5f + text.mesh.bounds.size.x * hintHeight;

			x += width + spacing;
			mHintObjects.Add(hint);
		}
	}

	/// <summary>
	/// The hints hang under the UI camera at the lower left corner of the screen.
	/// </summary>
	private void EnsureRoot()
	{
		if (mRoot != null)
		{
			return;
		}
		Camera uiCamera = GlobalGameObjects.UICamera;
		mRoot = new GameObject("gamepad_hints");
		mRoot.layer = LayerMask.NameToLayer("UI");
		if (uiCamera != null)
		{
			mRoot.transform.parent = uiCamera.transform;
		}
		else
		{
			mRoot.transform.parent = transform;
		}
		mRoot.transform.localScale = Vector3.one;
		PlaceRoot();
		mRoot.SetActive(IsAnyGamePadActive());
	}

	private void PlaceRoot()
	{
		if (mRoot == null || GlobalGameObjects.UICamera == null)
		{
			return;
		}
		Vector3 lowerLeft = ScreenHelper.GetScreenLowerLeftCorner();
		mRoot.transform.position = new Vector3(lowerLeft.x + spacing + hintHeight * 0.5f, lowerLeft.y + spacing + hintHeight * 0.5f, mRoot.transform.position.z);
	}

	private static bool IsAnyGamePadActive()
	{
		List<GamePad> gamePads = GamePadController.GetActiveGamePads();
		for (int i = 0; i < gamePads.Count; i++)
		{
			if (gamePads[i].IsActive())
			{
				return true;
			}
		}
		return false;
	}

	void LateUpdate()
	{
		if (mRoot == null)
		{
			return;
		}
		bool show = IsAnyGamePadActive();
		if (mRoot.activeSelf != show)
		{
			mRoot.SetActive(show);
		}
		if (show)
		{
			PlaceRoot();
		}
	}

	void OnDestroy()
	{
		if (mRoot != null)
		{
			Destroy(mRoot);
		}
	}
}
