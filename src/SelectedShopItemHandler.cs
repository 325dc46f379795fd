using UnityEngine;

public class SelectedShopItemHandler : IInputModule {

    private InputHandler mInputHandler;

    protected override void Start()
    {
        base.Start();

        priority = 600;

        mInputHandler = GetComponent<InputHandler>();
    }

	public override bool TouchBegin(int fingerId)
    {
        Touch hitTouch;

        if (Helper.GetTouchByFingerId(fingerId, out hitTouch))
        {
            return HandleSelectedShopItem(hitTouch.position);
        }

        return false;
    }

    public override bool MouseBegin(int mouseBtn)
    {
		return HandleSelectedShopItem(Input.mousePosition);
    }

	/// <summary>
	/// Any press while an item is selected deselects it; it always returns false so other input
	/// modules still receive the press.
	/// </summary>
	private bool HandleSelectedShopItem(Vector3 screenPosition)
	{
		/**
         * if there is a shop item selected and a mouse button is pressed, we want to unselect the current shopItem
         * 
         * The state of ANY item before this might be changed as we have context behaviour now
         * no states of the CurrentSelectedItem are relevant here to determine, so we will still unselect the current item
        **/
		if (GlobalGameObjects.ShopHud.GetSelectedShopItem() != null)
		{					
			if(GlobalGameObjects.ShopHud.shopVisible)
			{
				ItemSelectionInputHandler itemSelectionInputHandler = GlobalGameObjects.ShopHud.GetCurrentItemSelectionInputHandler();
				// Input is handed back to the item selection handler with long-press disabled
				// before the selection is cleared.
				mInputHandler.GiveInputsToHandler(itemSelectionInputHandler);	
				itemSelectionInputHandler.GetComponent<LongPressable>().EnableLongpress(false);
			}

			GlobalGameObjects.ShopHud.SetSelectedShopItem(null);
		}
		
		return false;
	}
}
