/*
 * Lets a popup class name the gamepad module type that Popup.Start creates, passing the popup to
 * its constructor.
 */
using System;

public abstract class PopupBaseAttribute : Attribute {
	public abstract Type GetModuleType();
}
public class PopupSupportsResourceBarAttribute : PopupBaseAttribute {

	public override Type GetModuleType() {
		return typeof(PopupGamePadModuleResourceBar);
	}

    public PopupSupportsResourceBarAttribute() : base() { }
}
