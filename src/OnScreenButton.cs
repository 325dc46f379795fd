/*
 * Draws a tinted layout button whose callback runs on a mouse click or a gamepad click, dims it
 * while it has gamepad focus, and can record its laid-out rect.
 */
using UnityEngine;
using System;

public class OnScreenButton : OnScreenElement {

    public OnScreenButton() {
	}

    public Rect rect { get; private set; }

	public Action callback = null;
	public bool updateRect = false;
	public string text = "Button";
	public Color color = new Color(1f, 1f, 1f, 1f);
    
	
	public override void OnGamepadClick() {
		if(callback != null) {
			callback();
		}
	}

    public override void Draw() {
        Color oldColor = GUI.color;

        if(gamepadActive) {
            // Only RGB drops by 0.7, so white becomes (0.3, 0.3, 0.3, 1) and alpha is kept.
            GUI.color = color - new Color(0.7f, 0.7f, 0.7f, 0f);
        }
        else {
            GUI.color = color;
        }
        
        if(GUILayout.Button(text) && callback != null) {
            callback();
        }
        
        GUI.color = oldColor;
		if(updateRect) {
	        rect = GUILayoutUtility.GetLastRect();
		}
    }
}
