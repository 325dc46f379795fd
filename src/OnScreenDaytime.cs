/*
 * Shows a row of buttons that each set the day controller's time value to a fixed preset. The
 * buttons are linked left and right so the gamepad can step along the row.
 */
using UnityEngine;
using System.Collections.Generic;

public class OnScreenDaytime : OnScreenWindow {
	
    public override string windowTitle { get { return "Daytime"; } }
	
	List<PresetButton> mBtnPresets;

    protected void Awake() {
        this.rect = new Rect(0, 0, Screen.width / 3, OnScreenWindowManager.BUTTON_HEIGHT * 2f + 50);
		
		mBtnPresets = new List<PresetButton>();
		mBtnPresets.Add(new PresetButton("Sunrise", 0.2f));
		mBtnPresets.Add(new PresetButton("Midday", 0.5f));
		mBtnPresets.Add(new PresetButton("Sunset", 0.8f));
		mBtnPresets.Add(new PresetButton("Midnight", 0f));
		
		// The ends of the row get no outer link, so Left on Sunrise and Right on Midnight keep
		// focus where it is.
		for(int i = 0; i < mBtnPresets.Count; i++) {
			if(i > 0) {
				mBtnPresets[i].gamepadNeighbours.Add(GamePadDirection.Left, mBtnPresets[i-1]);
			}
			if(i < mBtnPresets.Count - 1) {
				mBtnPresets[i].gamepadNeighbours.Add(GamePadDirection.Right, mBtnPresets[i+1]);
			}
		}

        this.firstSelected = mBtnPresets[0];
    }
	
	protected override void DrawWindow() {
		GUILayout.BeginHorizontal();
		foreach(PresetButton button in mBtnPresets) {
			button.Draw();
		}
		GUILayout.EndHorizontal();
	}
	
	class PresetButton : OnScreenButton {
		public PresetButton(string text, float time) {
			this.text = text;
			this.time = time;
			
			// The lambda captures the constructor parameter, so each button sets its own value;
			// for example, Midday sets 0.5.
			this.callback = () => {
                GlobalGameObjects.DayController.timeValue = time;
			};
		}
		
		public float time { get; private set; }
	}
}
