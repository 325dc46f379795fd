/*
 * Base for focusable on-screen controls. Gamepad navigation moves focus to a neighbour by
 * direction, or to whatever an optional custom handler returns, and hands back the element that
 * now holds focus.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public abstract class OnScreenElement {
	
	public bool gamepadActive { get; private set; }
	
	public Dictionary<GamePadDirection, OnScreenElement> gamepadNeighbours = new Dictionary<GamePadDirection, OnScreenElement>();
	public Func<GamePadDirection, OnScreenElement> customGamepadHandler = null;
	
	/// <summary>
	/// The custom handler wins when it returns non-null. Otherwise a missing or null map entry
	/// returns this, with focus flags untouched.
	/// </summary>
	public virtual OnScreenElement GamepadInput(GamePadDirection direction) {
		if(customGamepadHandler != null) {
			OnScreenElement retElement = customGamepadHandler(direction);
			if(retElement != null) {
				OnGamepadInactive();
				retElement.OnGamepadActive();
				return retElement;
			}
		}
		if(!this.gamepadNeighbours.ContainsKey(direction)) {
			return this;
		}
		if(this.gamepadNeighbours[direction] == null) {
			return this;
		}
		OnGamepadInactive();
		this.gamepadNeighbours[direction].OnGamepadActive();
		return this.gamepadNeighbours[direction];
	}
	
	public virtual void OnGamepadClick() {
	}
	
	public virtual void OnGamepadActive() {
		this.gamepadActive = true;
	}
	
	public virtual void OnGamepadInactive() {
		this.gamepadActive = false;
	}
	
    public abstract void Draw();
}
