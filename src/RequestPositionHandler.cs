/*
 * Keeps the request indicator beneath the resource displays and controls whether it can be
 * clicked. Visibility works as a hide counter: each reason to hide (game state, an open popup, no
 * incoming requests) adds one, and each matching reason to show takes one away. The indicator is
 * visible only when the counter is zero. It also shows a count badge when there are two or more
 * incoming requests.
 */
using UnityEngine;

[RequireComponent(typeof(RequestDisplay))]
public class RequestPositionHandler : MonoBehaviour
{
    [SerializeField] private Vector3 mInScreenOffset;

    [SerializeField] private GameObject mCounter;

    /// <summary>
    /// Last reported number of incoming requests, used to detect changes between zero and non-zero.
    /// </summary>
    private int mRequestCount;

    /// <summary>
    /// Number of active reasons to hide; it never goes below zero.
    /// </summary>
    private int mHideCounter;
    private bool mVisible { get { return mHideCounter == 0; } }
    private Collider mCollider;

    /// <summary>
    /// Shared visibility for other code; it reflects the last SetVisible call.
    /// </summary>
    public static bool IsVisible { get; private set; }

    protected void Awake()
    {
        mCollider = GetComponent<Collider>();

        GetComponent<RequestDisplay>().RequestCountChanged += RequestPositionHandler_RequestCountChanged;
        GlobalGameObjects.StateHandler.OnStateChanged += StateHandler_OnStateChanged;
        PopupQueue.OnPopupOpened += PopupQueue_OnPopupOpened;
        PopupQueue.OnPopupClosed += PopupQueue_OnPopupClosed;
        // Starts with one hide reason, which entering the game state or the first incoming request
        // can remove.
        SetVisible(false);
    }

    /// <summary>
    /// Only changes into or out of the Game state, and the move from Loading to Menu, add or remove
    /// a hide reason.
    /// </summary>
    private void StateHandler_OnStateChanged(StateHandler.State previous, StateHandler.State current) {
        if (previous == StateHandler.State.Game && current != StateHandler.State.Game) {
            SetVisible(false);
        }
        else if (previous != StateHandler.State.Game && current == StateHandler.State.Game) {
            SetVisible(true);
        }
        else if (previous == StateHandler.State.Loading && current == StateHandler.State.Menu) {
            SetVisible(false);
        }
    }

    protected void Update()
    {
        // The in-screen offset is removed before asking for the position beneath the resource
        // displays and added back to the result.
        Vector3 targetPosition = GlobalGameObjects.ResourceDisplay.GetPositionBeneathResourceDisplays(transform.position - mInScreenOffset, mVisible) + mInScreenOffset;
        transform.position = targetPosition;
    }

    private void SetVisible(bool visible)
    {
        if (!RequestManager.GOOGLE_GIFTS)
            return;
        
        if (visible) {
            // Showing is clamped at zero, so an extra show cannot cancel a later hide.
            mHideCounter = Mathf.Max(mHideCounter - 1, 0);
            
            if (mHideCounter == 0) {
                mCollider.enabled = true;
            }
        }
        else {
            // The collider is turned off whenever at least one hide reason exists.
            mHideCounter++;

            if (mHideCounter > 0) {
                mCollider.enabled = false;
            }
        }
        
        IsVisible = mHideCounter == 0;
    }

    private void PopupQueue_OnPopupOpened(Popup popup)
    {
        // The resource shop and gift overview popups leave the indicator as it is; every other
        // popup hides it while open.
        if (popup.GetType() != typeof(PopupResourceShop) && popup.GetType() != typeof(PopupGoogleGiftOverview))
        {
            SetVisible(false);
        }
    }

    private void PopupQueue_OnPopupClosed(Popup popup)
    {
        if (popup.GetType() != typeof(PopupResourceShop) && popup.GetType() != typeof(PopupGoogleGiftOverview))
        {
            SetVisible(true);
        }
    }

    private void RequestPositionHandler_RequestCountChanged(int count, int outgoing, int ingoing) {

        // Only a change between zero and some incoming requests touches the hide counter. For
        // example, going from 0 to 3 shows once, 3 to 5 does nothing, and 5 to 0 hides once.
        if (mRequestCount == 0 && ingoing > 0) {
            SetVisible(true);
        }
        else if (mRequestCount > 0 && ingoing == 0) {
            SetVisible(false);
        }

        mRequestCount = ingoing;

        if (ingoing >= 2)
        {
            mCounter.SetActive(true);
            // The badge shows the exact count from 2 to 9, and "9+" from 10 on.
            mCounter.GetComponentInChildren<CCText>().Text = ingoing >= 10 ? "9+" : "" + ingoing;
        }
        else
        {
            mCounter.SetActive(false);
        }
    }
}
