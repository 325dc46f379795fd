/*
 * A resource bar button that registers with ResourceBarManager at start with priority 12000. When
 * tapped or activated through the resource bar, it closes any open popup, opens the resource shop
 * for gems, and requests a storage increase for any resource that isn't unlimited.
 */
using UnityEngine;

public class ResourceDisplayInputHandler : ButtonInputHandler, IResourceBarElement
{
	public Resource resource;
	
	private PopupQueue.PopupParameters currentPopup;

	protected override void Start()
	{
		base.Start();
		mHandler.SetPriority(12000f);
		ResourceBarManager.AddElement(this);
		OnInputEnd += OnTapped;
	}

	protected void OnDestroy()
	{
		OnInputEnd -= OnTapped;
		// Removal from ResourceBarManager is skipped once the application has quit.
		if (!Config.applicationHasQuit)
		{
			ResourceBarManager.RemoveObject(this);
		}
	}
	
	
	public override bool WantsToClaim()
	{
		return IsAvailable() && base.WantsToClaim();
	}
	
	private bool IsAvailable()
	{
		// Always returns true; the side effect caches the open popup's parameters, which OnTapped
		// then reads to decide whether to close it.
		currentPopup = PopupQueue.currentlyOpenPopupParameters;
		return true;
	}
	
	private void OnTapped()
	{
		if(IsAvailable())
		{
			if(currentPopup != null)
			{
				PopupQueue.CloseCurrentPopup();
			}
			
			ResourceManager manager = GlobalGameObjects.ResourceManager;
			
			if(resource == Resource.Gem)
			{
				PopupQueue.CreatePopup<PopupResourceShop>(new PopupQueue.PopupResourceShopParameters() {
					Resource = resource,
					AddBackgroundPlane = true,
					ShopVisibility = PopupQueue.Visibility.kHide,
					ResourceDisplayVisibility = PopupQueue.Visibility.kOpen
				});
			}

			if (!manager.IsResourceUnlimited(resource))
				manager.RequestStorageIncrease(resource, false);
		}
	}
	
	public void ActivateElement()
	{
		OnTapped();
	}
	
	public bool BelongsToCurrentPopup()
	{
		if(PopupQueue.GetCurrentPopup() != null)
		{
			PopupResourceShop shop = PopupQueue.GetCurrentPopup() as PopupResourceShop;
			// Belongs only when the current popup is a resource shop for this same resource.
			if(shop != null && shop.GetResourceType() == resource)
			{
				return true;
			}
		}
		
		return false;
	}
	
	public bool IsActive()
	{
		// Active exactly while ResourceDisplay shows this resource.
		return GlobalGameObjects.ResourceDisplay.IsVisible(resource);
	}
	
	public int GetOrder()
	{
		return GlobalGameObjects.ResourceDisplay.GetResourceDisplayOrder()[resource];
	}
	
	public InputHandler GetInputHandler ()
	{
		return mHandler;
	}
}
