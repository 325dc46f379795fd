using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Gamepad navigation for the shop: moves a highlight between category tabs (left column) and the
/// item list (right column), remembers the last item index per category, and routes inputs to a
/// prop that is being placed.
/// </summary>
public class ShopGamePadInputHandler : InputHandler, IBackButtonReceiver, INullableUnityObject {

    protected ShopHud mShopHud;
    protected CategorySelectionInputHandler mCategorySelectionInputHandler;

    protected bool shopOpened = false;
    protected bool itemSelection = false;

    /// <summary>
    /// Stored per category so re-entering a category's item list resumes at the same row; values
    /// use the same signed index scheme as _mCurrentlySelectedShopItemIndex.
    /// </summary>
    private Dictionary<ShopItem.ShopItemCategory, int> mItemIndexForCategory = new Dictionary<ShopItem.ShopItemCategory, int>();
    /// <summary>
    /// Signed index: negative values address subcategory buttons (index + subcategory count gives
    /// 0..count-1), 0..items-1 address shop items. Example with 3 subcategories: -3 is subcategory
    /// 0, -1 is subcategory 2, 0 is the first item.
    /// </summary>
    private int _mCurrentlySelectedShopItemIndex = 0;

    private float mLastInputTime = 0f;
    private bool mFirstInput = false;

    private ShopItem.ShopItemCategory mPreviousCategory = ShopItem.ShopItemCategory.kNone;

    private HighlightableShopObject[] mHighlightableObjects = null;

    private bool mLeftTriggerWasPressed = false;
    private bool mRightTriggerWasPressed = false;

    /// <summary>
    /// Holds Time.frameCount of a frame whose remaining gamepad and back-button input must be
    /// dropped; -1 never matches a real frame.
    /// </summary>
    private int mIgnoredFrame = -1;

    protected override void Start()
    {
        base.Start();

        mShopHud = GlobalGameObjects.ShopHud;
        mPriority = PRIORITY_HUD_SHOP;
        
        mCategorySelectionInputHandler = mShopHud.GetCategoryInputHandler();

        // Only gamepad 0 is ever subscribed or checked; every loop over gamepads in this class
        // uses the same bound.
        for (int i = 0; i < 1; ++i)
        {
            GamePad currentGamePad = GamePadController.GetGamePad(i);
            currentGamePad.becomeActiveCallback += OnGamePadBecameActive;
            currentGamePad.becomeInactiveCallback += OnGamePadBecameInactive;
        }

        mShopHud.shopOpenStateChangedCallback += OnShopOpenStateChanged;
        mShopHud.shopMoved += ResetCursorPositions;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        for (int i = 0; i < 1; ++i)
        {
            GamePad currentGamePad = GamePadController.GetGamePad(i);
            if (currentGamePad != null)
            {
                currentGamePad.becomeActiveCallback -= OnGamePadBecameActive;
                currentGamePad.becomeInactiveCallback -= OnGamePadBecameInactive;
            }
        }
    }

    private void OnShopOpenStateChanged()
    {
        // On close, highlights and claims are dropped and the cursor is put back where it was
        // before the shop opened.
        if (!mShopHud.shopVisible)
        {
            ReleaseAllInputs(false);
            ResetCursorPositions();
            RemoveAllHighlights();
        }
        else
        {
            bool gamePadActive = false;
            for (int i = 0; i < 1; ++i)
            {
                gamePadActive |= GamePadController.GetGamePad(i).IsActive();
            }

            // Without an active gamepad no highlight is shown, since highlights only serve gamepad
            // navigation.
            if (!gamePadActive)
                return;

            if (itemSelection)
            {
                HighlightableShopObject highlightObject = GetHighlightableShopObjectByIndex(_mCurrentlySelectedShopItemIndex);
                highlightObject.AddHighlight();
            }
            else
            {
                // Direction 0 yields the current category, so its tab gets the highlight.
                mCategorySelectionInputHandler.GetCategoryTabForCategory(mCategorySelectionInputHandler.GetCategoryInDirection(0))
                                              .AddHighlight();
            }
        }
    }

    private void ResetCursorPositions()
    {
        for (int i = 0; i < 1; ++i)
        {
            GamePad currentGamePad = GamePadController.GetGamePad(i);
            if (mShopHud.cursorScreenPositionBeforeOpeningShop.ContainsKey(currentGamePad.GetIndex()))
            {
                Vector3 lastCursorPosition = mShopHud.cursorScreenPositionBeforeOpeningShop[currentGamePad.GetIndex()];
                // A stored position outside the screen (for example after a resolution change) is
                // replaced by the screen centre, e.g. 1920x1080 gives (960, 540).
                if (lastCursorPosition.x < 0 || lastCursorPosition.x > Screen.width || lastCursorPosition.y < 0 || lastCursorPosition.y > Screen.height)
                {
                    lastCursorPosition.x = Screen.width / 2;
                    lastCursorPosition.y = Screen.height / 2;
                }
                currentGamePad.SetCursorScreenPosition(lastCursorPosition, true);
            }
        }
    }



    private HighlightableShopObject GetHighlightableShopObjectByIndex(int index)
    {
        ItemSelectionInputHandler itemSelectionHandler = mShopHud.GetCurrentItemSelectionInputHandler();
        // Negative index maps onto subcategory buttons by adding the subcategory count;
        // out-of-range positive indices give null.
        if (index < 0)
        {
            return itemSelectionHandler.GetSubCategory(index + itemSelectionHandler.GetSubCategoryAmount());
        }
        else if (index < itemSelectionHandler.CategoryShopItems.Length)
            return itemSelectionHandler.GetShopHudItemForShopItem(itemSelectionHandler.CategoryShopItems[index]);
        else
            return null;
    }

    public void SetSelectedItem(int index)
    {
        itemSelection = true;
        _mCurrentlySelectedShopItemIndex = index;
    }

    public void RemoveAllHighlights()
    {
        if (mHighlightableObjects == null)
            mHighlightableObjects = mShopHud.GetComponentsInChildren<HighlightableShopObject>(true);

        for (int i = 0; i < mHighlightableObjects.Length; ++i)
        {
            if (mHighlightableObjects[i] != null)
            {
                mHighlightableObjects[i].RemoveHighlight();
            }
        }
    }

    public void ResetHighlights()
    {
        mHighlightableObjects = null;
    }

    public void IgnoreInputForTheRestOfTheFrame()
    {
        mIgnoredFrame = Time.frameCount;
    }

    protected override void GamePadUpdate(GamePad gamePad, Vector3 movement)
    {
        base.GamePadUpdate(gamePad, movement);

        // While a prop is being placed, gamepad input goes to the prop unless input was suppressed
        // for this frame.
        if (mShopHud.GetCurrentItemSelectionInputHandler().GetIsPlacingProp() && HasGamePadInput() && mIgnoredFrame != Time.frameCount)
        {
            InputHandler placeablePropHandler = mShopHud.GetCurrentItemSelectionInputHandler().GetPlacedProp().GetComponent<InputHandler>();
            if (placeablePropHandler != null)
            {
                if (gamePad.GetButtonDown(GamePadButton.kButtonX) || gamePad.GetButtonDown(GamePadButton.kButtonB))
                {
                    IBackButtonReceiver backButtonReceiver = placeablePropHandler as IBackButtonReceiver;
                    // The cast result is used without a null check, so the prop's handler must
                    // implement IBackButtonReceiver.
                    backButtonReceiver.OnBackButtonPressed();
                    mShopHud.MoveShopIntoScreen(true); //If the user aborted the placing mode the shop should immediately move into place
                    return; //just abort all following actions if the player wants to abort placment
                }
                else if (gamePad.GetButtonDown(GamePadButton.kButtonY))
                {
                    //the user wants to open the resources shop
                    if (AllowResourceShopToBeOpened())
                        OpenResourceShop();
                    return; //abort all other actions
                }
                else
                {
                    // Handing inputs over and moving the shop away lets the player see the pasture
                    // while placing.
                    GiveInputsToHandler(placeablePropHandler); //give the inputs to the prop for placment

                    if (mShopHud.IsShopOnScreen())
                        mShopHud.MoveShopIntoScreen(false); //move shop out of screen if it is on screen
                }
            }
        }

        //deselect the selected item
        if (gamePad.GetButtonDown(GamePadButton.kButtonX) && mShopHud.GetSelectedShopItem() != null)
        {
            // Returning here keeps the same X press from also closing the shop further down.
            mShopHud.SetSelectedShopItem(null);
            return;
        }

        //No other actions if the shop is not currently on screen or if any of the buttons would get held longer
        if (mIgnoredFrame == Time.frameCount || !mShopHud.IsShopOnScreen())
            return;

        // X closes the shop only when it is fully on screen; either way it is moved back into
        // place.
        if (gamePad.GetButtonDown(GamePadButton.kButtonX))
        {
            if (!mShopHud.IsShopMovedOutOfScreen())
                mShopHud.CloseShop();
            mShopHud.MoveShopIntoScreen(true);
        }

        NavigateInShop(gamePad);

        //change category to one left
        if (gamePad.GetButtonDown(GamePadButton.kButtonLeftShoulderUpper) || (!mLeftTriggerWasPressed && Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderLeft)) > Config.AxisPressedRatio))
        {
            itemSelection = false;
            HandleCategorySelection(-1);
        }
        //change category to one right
        if (gamePad.GetButtonDown(GamePadButton.kButtonRightShoulderUpper) || (!mRightTriggerWasPressed && Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderRight)) > Config.AxisPressedRatio))
        {
            itemSelection = false;
            HandleCategorySelection(1);
        }
        // Updated after both checks so the next frame compares against this frame's trigger state.
        mLeftTriggerWasPressed = Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderLeft)) > Config.AxisPressedRatio;  //to ignore if a trigger is held pressed
        mRightTriggerWasPressed = Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderRight)) > Config.AxisPressedRatio; //to ignore if a trigger is held pressed
    }

    private bool HasGamePadInput()
    {
        bool result = false;
        for (int i = 0; i < 1; ++i)
        {
            GamePad gamePad = GamePadController.GetGamePad(i);
            if (gamePad.IsActive())
            {
                result |= gamePad.GetAnyAxisMoved() || gamePad.GetAnyButtonPressed();
            }
        }
        return result;
    }

    public Vector2 GetHighlightedScreenPosition()
    {
        if (itemSelection)
        {
            HighlightableShopObject highlightObject = GetHighlightableShopObjectByIndex(_mCurrentlySelectedShopItemIndex);
            if(highlightObject != null)
                return GlobalGameObjects.UICamera.WorldToScreenPoint(highlightObject.transform.position);
        }
        else
        {
            HighlightableShopObject highlightedObject = mShopHud.GetCategoryInputHandler().GetCurrentCategoryTab();
            if (highlightedObject != null)
                return GlobalGameObjects.UICamera.WorldToScreenPoint(highlightedObject.transform.position);
        }
        return Vector2.zero;
    }

    /// <summary>
    /// This function will update the current item selection window
    /// Only needed in gamepad input controlling, because the mouse would need a manual transition for this anyway
    /// </summary>
    public void OnCategoryChanged()
    {
        //remove all highlights no matter which position the index is at
        RemoveAllHighlights();

        ItemSelectionInputHandler itemSelectionHandler = mShopHud.GetCurrentItemSelectionInputHandler();
        if (itemSelection)
        {
            if (itemSelectionHandler == null)
                return;

            if (itemSelectionHandler.GetSubCategoryAmount() > 0)
            {
                //only if the user is playing with the gamepad the texture changes
                if (itemSelectionHandler.CategoryShopItems.Length > 0 && GetClaimedGamepadIndex() >= 0)
                {
                    // The item index is shifted by the subcategory count to give a non-negative
                    // slot for the placeholder preview.
                    itemSelectionHandler.ShowItem(ItemEnum.PlaceHolder, GetClaimedGamepadIndex() > 0, _mCurrentlySelectedShopItemIndex + itemSelectionHandler.GetSubCategoryAmount());
                }
                if(!mShopHud.NonGamePadInputsPresent())
                    itemSelectionHandler.GetSubCategory(_mCurrentlySelectedShopItemIndex + itemSelectionHandler.GetSubCategoryAmount()).AddHighlight();

            }
            else 
            {
                if (GetClaimedGamepadIndex() >= 0)
                {
                    if (!mShopHud.NonGamePadInputsPresent())
                        itemSelectionHandler.GetShopHudItemForShopItem(itemSelectionHandler.CategoryShopItems[_mCurrentlySelectedShopItemIndex]).AddHighlight();
                    else
                        itemSelectionHandler.ShowItem(itemSelectionHandler.CategoryShopItems[_mCurrentlySelectedShopItemIndex].itemIdentifier, GetClaimedGamepadIndex() > 0, 10000);
                }
            }
        }
        else
        {
            // Direction 0 re-selects the current category without changing it, which restores its
            // highlight.
            HandleCategorySelection(0); //Simulate no movement in the category selection, to get to the text field of the selected category back
        }

        if(GetClaimedGamepadIndex() >= 0)
            GamePadController.GetGamePad(GetClaimedGamepadIndex()).UpdateGamePadHints();
    }

    protected virtual void OnGamePadBecameActive()
    {
        // Claims only when the shop is visible, a prop is being placed, or an item is selected;
        // otherwise the gamepad is left to other handlers.
        if (mShopHud.IsShopOnScreen() || (mShopHud.GetCurrentItemSelectionInputHandler() != null && mShopHud.GetCurrentItemSelectionInputHandler().GetPlacedProp() != null) || mShopHud.GetSelectedShopItem() != null)
        {
            //Search all gamepads for one that needs claiming
            for (int i = 0; i < 1; ++i)
            {
                GamePad gamePad = GamePadController.GetGamePad(i);
                //claim that input and don't care for the other gamepads
                if (gamePad.IsActive() && !gamePad.IsClaimedBy(this))
                {
                    //give all inputs of a gamepad that already has a claimant
                    if (gamePad.GetClaimee() != null)
                    {
                        // A gamepad already claimed by another handler is taken over by having
                        // that handler pass its inputs here.
                        gamePad.GetClaimee().GiveInputsToHandler(this);
                    }
                    else //or claim a free one
                        ClaimControllerInput(gamePad.GetIndex());
                }
            }
        }
    }

    protected virtual void OnGamePadBecameInactive()
    {
        mShopHud.GetGamePadInputHandler().RemoveAllHighlights();
    }


    #region GAMEPAD_INPUT_HANDLING

    /// <summary>
    /// All input using gamepads in the shop
    /// </summary>
    private void NavigateInShop(GamePad gamePad)
    {
        //Inputs
        Vector2 input = new Vector2(gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogX) + gamePad.GetAxis(GamePadAxis.kAxisDPadX), gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogY) + gamePad.GetAxis(GamePadAxis.kAxisDPadY));
        //check if there are any inputs at all
        if (input.sqrMagnitude < 0.25f && !gamePad.GetButtonDown(GamePadButton.kButtonA))
        {
            //clear first input marker
            mFirstInput = true;
            mLastInputTime = 0f;
            return;
        }


        //Compute range to allow transition between item selection and category selection
        Vector2 verTransition = Vector2.zero;
        if (itemSelection) //category selection is right of item selection
            verTransition = new Vector2(1f, 0f);
        else //item selection is left of category selection
            verTransition = new Vector2(-1f, 0f);

        // Only the sign of the vertical input is kept, so every accepted step moves exactly one
        // row.
        int verticalDirection = Mathf.RoundToInt(System.Math.Sign(input.y));
        verticalDirection *= -1; //the y axis ofthe stick is inverted

        //Gives a similarity value of the normalized input vector and the transition vector
        float dotproduct = Vector2.Dot(input.normalized, verTransition);
        // A dot product above 0.75 means the stick points within about 41 degrees of the other
        // column's side, which switches between categories and items.
        if (dotproduct > 0.75f) // only if the similarity value is higher than 0.75, we do allow to switch from one to another list
        {
            itemSelection = !itemSelection;

            // The index must be stored before highlights are cleared and before the restore, or
            // the other column would pick up a stale row.
            if (!itemSelection) //when leaving the item selection, remember the current item index for the category
                StoreItemIndexForCategory(mCategorySelectionInputHandler.GetCategoryInDirection(0));

            RemoveAllHighlights();
            // Cleared so the switch frame does not also move one row.
            verticalDirection = 0; //prevent immediate jump to the next item to top or bottom
            mLastInputTime = 0f;

            if (itemSelection) //when entering the item selection, restore the remembered item index of the category
                LoadStoredItemIndexForCategory(mCategorySelectionInputHandler.GetCategoryInDirection(0));

            if (GetClaimedGamepadIndex() >= 0)
                GamePadController.GetGamePad(GetClaimedGamepadIndex()).UpdateGamePadHints();
        }

        float inputDelay = 0.4f;
        //timer to wait a bit more to change selections
        if (Time.realtimeSinceStartup - mLastInputTime > inputDelay)
        {

            if (itemSelection)
            {
                HandleItemSelection(verticalDirection); //calculate the currently selected item in the list
            }
            else
            {
                HandleCategorySelection(verticalDirection); //calculate the current selected category
            }
            //Mark the time so we don't switch to the next item next frame
            mLastInputTime = Time.realtimeSinceStartup - (mFirstInput ? 0f : 0.3f);
            mFirstInput = false;

            if (GetClaimedGamepadIndex() >= 0)
                GamePadController.GetGamePad(GetClaimedGamepadIndex()).UpdateGamePadHints();
        }
    }

    /// <summary>
    /// Handle the list management for the item selections
    /// </summary>
    /// <param name="verticalDirection"> 1 = up, -1 = down</param>
    private void HandleCategorySelection(int verticalDirection)
    {
        RemoveAllHighlights();

        ShopItem.ShopItemCategory categoryChange = mCategorySelectionInputHandler.GetCategoryInDirection(verticalDirection);

        //only change the category if it is not on the background item
        if (categoryChange != ShopItem.ShopItemCategory.kBackground)
        {
            // kBackground opens the environment popup rather than becoming a category, so it is
            // never stored as previous category.
            mPreviousCategory = categoryChange;
            //only change if the selection changes
            if(verticalDirection != 0)
                mShopHud.ChangeCategory(categoryChange);

            if (mClaimedControllerInput.Count > 0 && !mShopHud.NonGamePadInputsPresent())
            {
                mCategorySelectionInputHandler.AddHighlightToCategory(categoryChange);
            }

        }
        else //change to environment handling
        {
            // The popup is given a callback that restores the category highlight when it closes.
            GlobalGameObjects.EnvironmentsManager.ShowEnvironmentSelectionPopup(mCategorySelectionInputHandler.AddHighlightToCurrentCategory);
        }


    }

    /// <summary>
    /// Remember the item index for the category (used when the category changes and the items of new category need to be the ones remembered from the old category)
    /// </summary>
    /// <param name="category"></param>
    public void StoreItemIndexForCategory(ShopItem.ShopItemCategory category)
    {
        StoreItemIndexForCategory(category, _mCurrentlySelectedShopItemIndex);
    }

    /// <summary>
    /// Same as StoreItemIndexForCategory(category), but allows to set a specific index
    /// </summary>
    public void StoreItemIndexForCategory(ShopItem.ShopItemCategory category, int index)
    {
        if (!mItemIndexForCategory.ContainsKey(category))
        {
            mItemIndexForCategory.Add(category, index);
        }
        else
        {
            mItemIndexForCategory[category] = index;
        }
    }

    /// <summary>
    /// Remembers a old item index for the selected category
    /// </summary>
    public void LoadStoredItemIndexForCategory(ShopItem.ShopItemCategory category)
    {
        if (mItemIndexForCategory.ContainsKey(category))
        {
            _mCurrentlySelectedShopItemIndex = mItemIndexForCategory[category];
        }
        else
        {
            // A category with no stored index starts at the first subcategory, or at item 0 when
            // there are none.
            _mCurrentlySelectedShopItemIndex = -mShopHud.GetCurrentItemSelectionInputHandler().GetSubCategoryAmount();
        }
    }

    /// <summary>
    /// Returns the shopHud
    /// </summary>
    public ShopHud GetShopHud()
    {
        return mShopHud;
    }

    public bool IsInItemSelection()
    {
        return itemSelection;
    }

    public void SetIsItemSelection(bool scrollUp)
    {
        if (!itemSelection)
        {
            itemSelection = true;
            if (scrollUp)
            {
                RemoveAllHighlights();

                HighlightableShopObject highlightObject = null;
                ItemSelectionInputHandler itemSelectionHandler = mShopHud.GetCurrentItemSelectionInputHandler();
                if (itemSelectionHandler.GetSubCategoryAmount() > 0)
                {
                    highlightObject = itemSelectionHandler.GetSubCategory(0);
                    // The most negative index is the first subcategory button, matching
                    // GetSubCategory(0).
                    _mCurrentlySelectedShopItemIndex = -itemSelectionHandler.GetSubCategoryAmount();

                }
                else if (itemSelectionHandler.CategoryShopItems.Length > 0)
                {
                    highlightObject = itemSelectionHandler.GetShopHudItemForShopItem(itemSelectionHandler.CategoryShopItems[0]);
                    _mCurrentlySelectedShopItemIndex = 0;
                }

                if (highlightObject != null)
                {
                    itemSelectionHandler.MoveToTop();
                    highlightObject.AddHighlight();
                }

            }
        }
    }

    /// <summary>
    /// Claims the gamepad input
    /// </summary>
    /// <param name="number"></param>
    public override void ClaimControllerInput(int number)
    {
        base.ClaimControllerInput(number);
        // Registering as back-button receiver and as active handler follows every claim; release
        // below only unregisters once no controller is left.
        GlobalGameObjects.InputMaster.AddBackButtonReceiver(this);
        GlobalGameObjects.InputMaster.ClaimInputHandler(this);
    }

    /// <summary>
    /// Releases the gamepad input
    /// </summary>
    /// <param name="number"></param>
    public override void ReleaseControllerInput(int number)
    {
        base.ReleaseControllerInput(number);
        if (mClaimedControllerInput.Count <= 0)
            GlobalGameObjects.InputMaster.RemoveBackButtonReceiver(this);
    }

    /// <summary>
    /// Handle the navigation through the item categories using the gamepad
    /// </summary>
    private void HandleItemSelection(int verticalDirection)
    {
        int previousCharacterIndex = _mCurrentlySelectedShopItemIndex;

        ItemSelectionInputHandler itemSelectionHandler = mShopHud.GetCurrentItemSelectionInputHandler();


        //navigate
        _mCurrentlySelectedShopItemIndex += verticalDirection;

        //Only allow to scroll in the remaining range
        if (_mCurrentlySelectedShopItemIndex < -itemSelectionHandler.GetSubCategoryAmount())
            _mCurrentlySelectedShopItemIndex = -itemSelectionHandler.GetSubCategoryAmount();
        if (_mCurrentlySelectedShopItemIndex >= itemSelectionHandler.CategoryShopItems.Length)
            _mCurrentlySelectedShopItemIndex = itemSelectionHandler.CategoryShopItems.Length - 1;

        // The previous highlight is removed by its old index before the new one is added, so only
        // one entry stays highlighted.
        if (previousCharacterIndex < 0)
        {
            HighlightableShopObject previousHighlightObject = itemSelectionHandler.GetSubCategory(previousCharacterIndex + itemSelectionHandler.GetSubCategoryAmount());
            if (previousHighlightObject != null)
                previousHighlightObject.RemoveHighlight();
        }
        else if (previousCharacterIndex < itemSelectionHandler.CategoryShopItems.Length)
            itemSelectionHandler.GetShopHudItemForShopItem(itemSelectionHandler.CategoryShopItems[previousCharacterIndex]).RemoveHighlight();

        // With an empty item list the cursor stays on subcategories even at index 0 or above.
        if (_mCurrentlySelectedShopItemIndex < 0 || itemSelectionHandler.CategoryShopItems.Length == 0)
        {
            itemSelectionHandler.GetSubCategory(_mCurrentlySelectedShopItemIndex + itemSelectionHandler.GetSubCategoryAmount())
                       .AddHighlight();
            if (itemSelectionHandler.CategoryShopItems.Length > 0)
            {
                itemSelectionHandler.ShowItem(ItemEnum.PlaceHolder, false, itemSelectionHandler.GetSubCategoryAmount() + _mCurrentlySelectedShopItemIndex);
            }
        }
        else
        {
            itemSelectionHandler.GetShopHudItemForShopItem(itemSelectionHandler.CategoryShopItems[_mCurrentlySelectedShopItemIndex]).AddHighlight();
            itemSelectionHandler.ShowItem(itemSelectionHandler.CategoryShopItems[_mCurrentlySelectedShopItemIndex].itemIdentifier, GetClaimedGamepadIndex() > 0, 10000);
        }
    }


    #endregion

    /// <summary>
    /// only return gamepads if they are not claimed by placeable props and are not claimed by an input hanlder with higher priority.
    /// </summary>
    private bool ShouldUseGamePad(GamePad gamePad)
    {
        // Result is true for any claimed pad; the placeable-prop check only runs for unclaimed
        // pads.
        bool result = gamePad.IsClaimed();
        if (!result)
        {
            InputHandler owner = gamePad.GetClaimee();
            result = (owner != null && owner is PlaceablePropInputHandler);
        }
        return result;
    }

    public override Camera GetReferenceCamera()
    {
        return GlobalGameObjects.UICamera;
    }

    public override bool WantsToClaim()
    {
        return true;
    }

    protected override bool AllowResourceShopToBeOpened()
    {
        //shoud not be opened if it currently is popping onto the screen
        return !mShopHud.IsShopMovedOutOfScreen(); 
    }

    public void ActivateWithGamepad(GamePad gamePad)
    {
        ActivateOnTap chestActivate = mShopHud.GetChest().GetComponent<ActivateOnTap>();
        if (chestActivate != null)
            chestActivate.InvokeActivation(Vector3.zero, ActivateOnTap.ActivatedByInputMethod.kGamePad);
    }

    public override void GiveInputsToHandler(InputHandler handler)
    {
        base.GiveInputsToHandler(handler);

        //IMPORTANT: Do not change the order of the system the input handling sytem does not notify subscribed classes of their subscription state changes
        PopupInputhandler popupHandler = handler as PopupInputhandler;
        if (popupHandler != null)
        {
            // Popups get the pre-shop cursor positions so the cursor appears where it was before
            // the shop opened.
            foreach (int currentGamePadIndex in mShopHud.cursorScreenPositionBeforeOpeningShop.Keys)
            {
                popupHandler.cursorScreenPositions[currentGamePadIndex] = mShopHud.cursorScreenPositionBeforeOpeningShop[currentGamePadIndex];
            }
        }
    }

    public void OnBackButtonPressed()
    {
        // Back presses in a frame marked by IgnoreInputForTheRestOfTheFrame are dropped, so one
        // press is not handled twice.
        if(mIgnoredFrame == Time.frameCount)
            return;
        
        ItemSelectionInputHandler itemSelectionHandler = mShopHud.GetCurrentItemSelectionInputHandler();
        ShopItem.ShopItemCategory parentCategory = ShopItemCategoryRelations.GetParentCategoryFor(itemSelectionHandler.category);
        // Inside a subcategory, back goes up to the parent category and keeps the cursor on the
        // item list.
        if (parentCategory != ShopItem.ShopItemCategory.kNone)
        {
            mShopHud.ChangeCategory(ShopItemCategoryRelations.GetParentCategoryFor(itemSelectionHandler.category));
            RemoveAllHighlights();

            //Highlight the selected item
            itemSelectionHandler = mShopHud.GetCurrentItemSelectionInputHandler();
            itemSelection = true;
            if (itemSelectionHandler.GetSubCategoryAmount() > 0)
            {
                // Relies on _mCurrentlySelectedShopItemIndex still being valid for the parent
                // category's list.
                itemSelectionHandler.GetSubCategory(_mCurrentlySelectedShopItemIndex + itemSelectionHandler.GetSubCategoryAmount()).AddHighlight();
            }
            else
            {
                itemSelectionHandler.GetShopHudItemForShopItem(itemSelectionHandler.CategoryShopItems[_mCurrentlySelectedShopItemIndex]).AddHighlight();
            }
            
        }
        else
        {
            // At top level, back first deselects a selected item; only a second press closes the
            // shop and releases input.
            if (mShopHud.GetSelectedShopItem() != null)
            {
                mShopHud.SetSelectedShopItem(null);
            }
            else
            {
                mShopHud.CloseShop();
                mShopHud.ResetCursorPositions();
                //close shop
                ReleaseAllInputs(false);
                GlobalGameObjects.InputMaster.ReleaseClaimedInput(this);
            }

            RemoveAllHighlights();
        }
    }

    public int GetBackButtonPriority()
    {
        // Priority ranking among back-button receivers registered with InputMaster.
        return 4;
    }

    private bool isCursorInSubcategory()
    {
        return _mCurrentlySelectedShopItemIndex < 0 && itemSelection;
    }

    private bool isCursorOnCategoryTab()
    {
        return !itemSelection && !isCursorOnBackButton();
    }

    private bool isCursorOnSheepItem()
    {
        bool result = itemSelection;
        if (result)
            result &= _mCurrentlySelectedShopItemIndex >= 0;
        if (result)
            result &= mShopHud.GetCurrentItemSelectionInputHandler().CategoryShopItems.Length > _mCurrentlySelectedShopItemIndex && mShopHud.GetCurrentItemSelectionInputHandler().CategoryShopItems[_mCurrentlySelectedShopItemIndex].itemType == ShopItem.ShopItemType.kTypeConsumableItem;
        return result;
    }

    private bool isCursorOnProp()
    {
        bool result = itemSelection;
        if (result)
            result &= _mCurrentlySelectedShopItemIndex >= 0;
        if (result)
            result &= mShopHud.GetCurrentItemSelectionInputHandler().CategoryShopItems.Length > _mCurrentlySelectedShopItemIndex && mShopHud.GetCurrentItemSelectionInputHandler().CategoryShopItems[_mCurrentlySelectedShopItemIndex].itemType == ShopItem.ShopItemType.kTypePlaceableItem;
        return result;
    }

    private bool isCursorOnBackButton()
    {
        bool result = !itemSelection;
        if (result)
            result &= mPreviousCategory == ShopItem.ShopItemCategory.kNone;
        return result;
    }
}
