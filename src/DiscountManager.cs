/*
 * Runs timed shop discounts. Once the schedule time passes and the campfire tutorial is finished,
 * Update picks a weighted-random eligible item, cuts its prices, caps its cooldown and counts down
 * a 120 s discount that stoppers can pause. When the countdown ends, the saved prices and cooldown
 * are put back, listeners get OnDiscountChanged(false) and the next attempt is scheduled. The
 * schedule time and the last five discounted item ids are saved. Init, run after loading, keeps
 * the first discount at least 60–179 s away.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DiscountManager : MonoBehaviour, ISavegameSerializeable
{
	private const int DISCOUNT_START_DELAY_MIN = 60;
	private const int DISCOUNT_START_DELAY_MAX = 180;

	private const int MIN_REAL_TIME_BETWEEN_DISCOUNTS = 300; // 300 = 5 Minutes
	private const int DISCOUNT_TIMER = 120; // = 2 Minutes
	private const float DISCOUNT_ICON_ANIMATION_DURATION_AFTER_FOCUS = 3.0f; // in seconds

	private const float DISCOUNT_COOLDOWN_MAX = 3f; //seconds

	public bool logDiscount = true;
	
	private bool mInitialized;

	/// <summary>
	/// DateTime.MinValue means the discounted item's category has not been focused since the
	/// discount began.
	/// </summary>
	private DateTime mDiscountItemFocusedTimeStamp = DateTime.MinValue;
	
	public DiscountManager.OnDiscountChangedDelegate OnDiscountChanged;

	public ShopItem currentDiscountItem { get; private set; }
	/// <summary>
	/// Copies taken before the cut and restored when the discount ends.
	/// </summary>
	private List<ShopItem.CurrencyPrices> originalItemPrice;
	private float originalItemCooldownDuration;

	private float mDiscountTimer;

	private DateTime _nextDiscountTime = DateTime.Now;

	private const int LAST_DISCOUNT_ITEMS_MAX_LENGTH = 5;

	/// <summary>
	/// Ids of recent discounts, oldest first; ChooseDiscountItem skips them and keeps at most five.
	/// </summary>
	private Queue<ItemEnum> _lastDiscountItems = new Queue<ItemEnum>();
	[SaveGameValue]
	public Queue<ItemEnum> lastDiscountItems
	{
		get { 
			return _lastDiscountItems; 
		}
		set
		{
			// Copies the loaded sequence into a new queue rather than keeping the given
			// collection.
			_lastDiscountItems = new Queue<ItemEnum> (value);
		}
	}

	[SaveGameValue]
	public DateTime nextDiscountTime
	{
		get{ 
			return _nextDiscountTime;
		}
		set{
			_nextDiscountTime = value;
		}
	}

	private void LogDiscount(string message)
	{
		if(logDiscount)
			Debug.Log("DiscountManager: " + message);
	}

	/// <summary>
	/// Eligible items are discountable, buyable, not cooling down, not recently discounted, and
	/// have a summed price above 3; weight = summed price × uses. After an ascending sort, a random
	/// 25–75 % of the list is kept and one entry is picked uniformly, so low-weight items are
	/// favoured. Example: 10 eligible items and factor 0.4 keep the ceil(4) = 4 lowest. With no
	/// eligible items the short list is 0 long and the method returns false.
	/// </summary>
	private bool ChooseDiscountItem()
	{
		List<KeyValuePair<ShopItem, int>> itemsToShow = new List<KeyValuePair<ShopItem, int>>();

		foreach(var item in ShopItemHolder.GetInstance().GetAllShopItems())
		{
			if(item.allowDiscount && item.CanBeBought() && !item.IsInCooldown() && !lastDiscountItems.Contains(item.itemIdentifier))
			{
				int itemPrice = 0;
				for(int i = 0; i < item.itemPrice.Count; ++i)
				{
					itemPrice += item.itemPrice[i].amount;
				}

				if(itemPrice > 3)
				{
					int weight = itemPrice * (int)item.uses;
					itemsToShow.Add(new KeyValuePair<ShopItem, int>(item, weight));
				}
			}
		}

		itemsToShow.Sort(delegate(KeyValuePair<ShopItem, int> x, KeyValuePair<ShopItem, int> y) {
			return x.Value.CompareTo(y.Value);
		});

		float factor = UnityEngine.Random.Range(1.0f/4.0f, 3.0f/4.0f);
		int shortListLength = Mathf.CeilToInt(itemsToShow.Count * factor);

		currentDiscountItem = null;

		LogDiscount("shortListLength " + shortListLength + " from " + itemsToShow.Count);

		if(shortListLength > 0)
		{
			// Random.Range with ints excludes the max, so the index stays below shortListLength.
			currentDiscountItem = itemsToShow[UnityEngine.Random.Range(0, shortListLength)].Key;

			LogDiscount("new discount started for " + currentDiscountItem.itemIdentifier);

			CalculateDiscountedItemPrice();

			lastDiscountItems.Enqueue(currentDiscountItem.itemIdentifier);
			if (lastDiscountItems.Count > LAST_DISCOUNT_ITEMS_MAX_LENGTH)
				lastDiscountItems.Dequeue();
		}

		return currentDiscountItem != null;
	}

	/// <summary>
	/// Cuts each price entry of the item in place by a factor chosen from its summed price: below
	/// 15 halves it, below 30 keeps 2/3, otherwise keeps 3/4, each result rounded up. Example:
	/// entries of 12 and 8 sum to 20, so they become 8 and ceil(5.33) = 6. Copies are made first
	/// because the entries themselves are changed.
	/// </summary>
	private void CalculateDiscountedItemPrice()
	{
		if(currentDiscountItem != null)
		{
			var itemPriceList = currentDiscountItem.itemPrice;
			originalItemPrice =new List<ShopItem.CurrencyPrices>(itemPriceList.Count);
			originalItemCooldownDuration = currentDiscountItem.cooldownDuration;
			// A discounted item's cooldown is at most 3 s.
			currentDiscountItem.cooldownDuration = Math.Min(currentDiscountItem.cooldownDuration, DISCOUNT_COOLDOWN_MAX);

			int itemPrice = 0;
			for(int i = 0; i < itemPriceList.Count; ++i)
			{
				originalItemPrice.Add(new ShopItem.CurrencyPrices(itemPriceList[i].resource, itemPriceList[i].amount));
				itemPrice += itemPriceList[i].amount;
			}

			//discount calc
			float factor = 3.0f / 4.0f; 

			if(itemPrice < 15)
				factor = 1.0f / 2.0f; 
			else if(itemPrice < 30)
				factor = 2.0f / 3.0f;

			for(int i = 0; i < itemPriceList.Count; ++i)
			{
				itemPriceList[i].amount = Mathf.CeilToInt(itemPriceList[i].amount * factor);

				if(itemPriceList[i].amount > 0)
					LogDiscount("resource " + itemPriceList[i].resource + " price cut from " + originalItemPrice[i].amount + " to " + itemPriceList[i].amount);
			}
		}
	}

	/// <summary>
	/// Guarded so that only the first of Start, OnFinishedLoading or OnLoad schedules anything. A
	/// saved time closer than the random delay is pushed out: one 30 s away with a delay of 90
	/// becomes now + 90, while one 500 s away is kept.
	/// </summary>
	private void Init()
	{
		if(!mInitialized)
		{
			mInitialized = true;

			int delay = UnityEngine.Random.Range(DISCOUNT_START_DELAY_MIN, DISCOUNT_START_DELAY_MAX);
			DateTime now = DateTime.Now;

			if ((nextDiscountTime - now).TotalSeconds < delay) {
				nextDiscountTime = now.AddSeconds(delay);
			}
		}
	}

	/// <summary>
	/// Returns true once per discount, on the first query for the discounted item's category, and
	/// stamps the time that ShouldPlayDiscountIconAnimation measures from.
	/// </summary>
	public bool ShouldFocusDiscountItem(ShopItem.ShopItemCategory category)
	{
		if(currentDiscountItem != null && currentDiscountItem.category == category)
		{
			if(mDiscountItemFocusedTimeStamp == DateTime.MinValue)
			{
				mDiscountItemFocusedTimeStamp = DateTime.Now;
				return true;
			}
		}

		return false;
	}

	public bool ShouldPlayDiscountIconAnimation()
	{
		if(mDiscountItemFocusedTimeStamp == DateTime.MinValue) return true; //tabChange hasn't happened
		return mDiscountItemFocusedTimeStamp.AddSeconds(DISCOUNT_ICON_ANIMATION_DURATION_AFTER_FOCUS) > DateTime.Now; //only play for a duration
	}

	private void Update()
	{
		if(mInitialized)
		{
			if(mDiscountTimer > 0 && !IsDiscountTimerStopped())
			{
				mDiscountTimer -= Time.deltaTime;

				if(mDiscountTimer <= 0)
				{
					LogDiscount("discount for " + currentDiscountItem.itemIdentifier + " has ended!");

					mDiscountTimer = 0;

					if(currentDiscountItem != null)
					{
						currentDiscountItem.cooldownDuration = originalItemCooldownDuration;
						// Swaps the saved price list back in as the item's price list.
						currentDiscountItem.itemPrice = originalItemPrice;
					}

					if(OnDiscountChanged != null)
						OnDiscountChanged(false);

					currentDiscountItem = null;
					originalItemPrice = null;
					originalItemCooldownDuration = 0f;

					nextDiscountTime =  DateTime.Now.AddSeconds(MIN_REAL_TIME_BETWEEN_DISCOUNTS);
				}
			}
			else
			{
				// Reached when no discount is counting down, and also while the countdown is
				// paused.
				DateTime now = DateTime.Now;

				if ((nextDiscountTime - now).TotalSeconds <= 0)
				{
					// Resetting to now makes the additions below count from this frame, not from a
					// schedule time that may lie far in the past after loading.
					nextDiscountTime = now;

					if(TutorialSystem.GetInstance().IsTutorialFinished<TutorialCampfire>())
					{
						if(		ChooseDiscountItem() )
						{
							mDiscountItemFocusedTimeStamp = DateTime.MinValue;

							if(OnDiscountChanged != null)
								OnDiscountChanged(true);

							mDiscountTimer = DISCOUNT_TIMER;

							nextDiscountTime = nextDiscountTime.AddSeconds(MIN_REAL_TIME_BETWEEN_DISCOUNTS);
						}
					}
					// Runs whether or not an item was chosen: a failed attempt retries in 120 s,
					// and a started one is due in 300 + 120 = 420 s.
					nextDiscountTime = nextDiscountTime.AddSeconds(DISCOUNT_TIMER);
				}
			}
		}
	}

	/// <summary>
	/// 1 when a discount starts and 0 when none runs; 60 s left gives 0.5.
	/// </summary>
	public float GetRemainingDiscountNormalizedTime()
	{
		return (mDiscountTimer / DISCOUNT_TIMER);
	}

	private int mStopDiscountTimerCount;

	/// <summary>
	/// Updates the discount timer. Only call once per frame
	/// </summary>
	/// <param name="shouldUpdate">If set to <c>true</c> will reduce the count of discountTimerStoppers, otherwise it will increment the count.</param>
	public void UpdateDiscountTimer(bool shouldUpdate)
	{
		// Each false call needs a matching true call before the timer runs again; extra true calls
		// are floored at 0.
		if(shouldUpdate)
			mStopDiscountTimerCount = Mathf.Max(mStopDiscountTimerCount - 1, 0);
		else
			mStopDiscountTimerCount++;
	}

	public bool IsDiscountTimerStopped()
	{
		return mStopDiscountTimerCount > 0;
	}

	private void Start()
	{
		// Init waits for loading so it sees the saved nextDiscountTime; without a save manager it
		// runs at once.
		if (GlobalGameObjects.SaveGameManager != null) {
			GlobalGameObjects.SaveGameManager.OnFinishedLoading += Init;
		}
		else{
			Init ();
		}
	}

	private void OnDestroy()
	{
		if (GlobalGameObjects.SaveGameManager != null) {
			GlobalGameObjects.SaveGameManager.OnFinishedLoading -= Init;
		}
	}

	#region ISavegameSerializeable implementation

	public void OnLoad (List<Type> attributes)
	{
		Init ();
	}

	#endregion

	/// <summary>
	/// active is true when a discount starts and false when it ends.
	/// </summary>
	public delegate void OnDiscountChangedDelegate(bool active);
}
