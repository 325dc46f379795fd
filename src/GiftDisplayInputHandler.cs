/*
 * A tappable button registered in the resource bar with order 6 and input priority 12000, where
 * gamepad activation goes through OnTap. It counts as active when the gifts flag is set and its
 * position handler is visible, and belongs only to the gift overview popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class GiftDisplayInputHandler : ButtonInputHandler, IResourceBarElement
{
    // Use this for initialization
    protected override void Start()
    {
        base.Start();
        mHandler.SetPriority(12000f);
        ResourceBarManager.AddElement(this);
    }

    private void OnDestroy()
    {
        // Unregisters so the resource bar keeps no reference to a destroyed element.
        ResourceBarManager.RemoveObject(this);
    }

    public override bool WantsToClaim()
    {
        return IsAvailable() && base.WantsToClaim();

    }

    private bool IsAvailable()
    {
        return true;
    }

    public void ActivateElement()
    {
        OnTap(ActivateOnTap.ActivatedByInputMethod.kGamePad);
    }

    public bool BelongsToCurrentPopup()
    {
        return PopupQueue.GetCurrentPopup() != null && PopupQueue.GetCurrentPopup().GetType() == typeof(PopupGoogleGiftOverview);
    }

    public bool IsActive()
    {
        return RequestManager.GOOGLE_GIFTS && RequestPositionHandler.IsVisible;
    }

    public int GetOrder()
    {
        return 6;
    }

    public InputHandler GetInputHandler() {
        return mHandler;
    }
}
