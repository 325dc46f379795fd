/*
 * Tracks a placed object's durability from 1 toward 0 and swaps it between its complete and broken
 * models. Every write to decayValue, whether from use, from elapsed time in Update or from
 * ObjectLostDurability, goes through HandleDecayChanged. Crossing the 0.001 threshold downward
 * starts a removal countdown coroutine; crossing it upward restores the complete model. While
 * decayed, a tap opens a rebuild popup priced from the shop item, and accepting it pays and plays
 * a rebuild animation that sets decayValue back to 1. The floating decay bar is scaled in and out
 * by coroutines whose handles are kept in fields so pool deactivation can stop them.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;
using System.Collections.Generic;
using System;
using System.Linq;
using galrerel;

/// <summary>
/// Subclasses supply OnDecayed, which runs at the moment of decay, and OnWillBeRemoved, which runs
/// just before the object is scaled away.
/// </summary>
public abstract class DecayHandler : MonoBehaviour, ISavegameSerializeable, IActivatableOnTap, IPoolable
{
    /// <summary>
    /// Number of particles the rebuild effect emits per unit of the rebuild mesh's x-by-y bounds
    /// area; a 2 by 1.5 mesh gives floor(3 * 20) = 60.
    /// </summary>
    public static float REBUILD_PARTICLE_FACTOR = 20f;
    /// <summary>
    /// Raised after OnDecayed, once for each downward crossing of the decay threshold.
    /// </summary>
    public event Action ObjectDecayed;
    public event Action ObjectRebuild;
    /// <summary>
    /// The setter has no clamp and no equality check, so every assignment reaches
    /// HandleDecayChanged and values can go below zero.
    /// </summary>
    [SaveGameValue]
    public float decayValue
    {
        get { return _decayValue; }
        set
        {
            float oldValue = _decayValue;
            _decayValue = value;
            HandleDecayChanged(oldValue, value);
        }
    }
    float _decayValue = 1f;

    /// <summary>
    /// This uses the same 0.001 threshold as HandleDecayChanged, so small floating remainders above
    /// zero still count as decayed.
    /// </summary>
    public bool isDecayed { get { return decayValue <= 0.001f; } }

    /// <summary>
    /// Set when a fade-in starts and cleared when a fade-out starts, so ShowDecayBar does not
    /// restart a fade-in that is running or finished.
    /// </summary>
    protected bool mIsCurrentlyShowingDecayBar = false;
    
    public GameObject completeObject;
    public GameObject brokenObject;
    public GameObject decayParticle;
    public Mesh particleMesh;
    public Mesh particleMeshRebuild;
    public MonoBehaviour[] completeScripts;
    public float minutesToDecay;       // after that many minutes the object will be considered decayed
    public float minutesToBeRemoved;   // after that many minutes a decayed object will go away completely
    /// <summary>
    /// Amount subtracted from decayValue by each OnObjectUse.
    /// </summary>
    public float durabilityUsePerActivation;

    protected ProgressBar mDecayProgressBar;
    protected GameObject mProgressBarCarrier;
    /// <summary>
    /// Holds the UpdateDecayed coroutine; while it is non-null, a further decay crossing does not
    /// start a second countdown.
    /// </summary>
    IEnumerator mDecayedAction = null;
    protected static float FADE_DURATION = 0.25f;
    protected static float SHOW_DURATION = 2.5f;
    ActivateOnTap mActivateOnTap;
    protected bool mDecayOverTime = false;
    /// <summary>
    /// Count of open ShowDecayBar(true) requests; HideDecayBar fades the bar only when this is
    /// zero.
    /// </summary>
    int mForcedDecayBar = 0;
    /// <summary>
    /// Seconds left on a timed bar display; while it is positive, each decay change refreshes the
    /// bar value.
    /// </summary>
    float mDecayBarTimer = 0f;

    IEnumerator mBarUpdateAction;
    IEnumerator mBarFadeAction;
    IEnumerator mTimerUpdateAction;

    /// <summary>
    /// True only while the removal countdown has run for more than its first second; it gates the
    /// rebuild popup.
    /// </summary>
    bool mPopupAllowed = false;

    /// <summary>
    /// True from rebuild acceptance until the rebuild effect is destroyed; it ends the removal
    /// countdown and blocks another popup.
    /// </summary>
    bool mIsRebuilding = false;

    GameObject mDecayParticleInstance;
    GameObject mRebuildFX;

    protected abstract void OnDecayed();
    protected abstract void OnWillBeRemoved();

    /// <summary>
    /// Runs from OnCreated; mActivateOnTap must be cached here before any decay, rebuild or
    /// deactivation uses it.
    /// </summary>
    protected virtual void Init()
    {
        mActivateOnTap = GetComponent<ActivateOnTap>();
        CreateDecayBar();
    }

    public virtual void OnBuild()
    {
        StartCoroutine(PlayRebuildAnimation());
    }
 
    /// <summary>
    /// Plays the decay particle, waits 0.3 s, switches to the broken model and registers for taps
    /// so a rebuild can be requested. The countdown of minutesToBeRemoved * 60 seconds ticks only
    /// on idle frames; for example, 2 minutes gives 120 s without input. When it runs out, the
    /// object is reported removed, OnWillBeRemoved runs and a Die component animates it away.
    /// </summary>
    IEnumerator UpdateDecayed( )
    {
        mPopupAllowed = false;

        if(decayParticle != null)
        {
            // The particle is spawned 0.05 units along negative z from the object.
            mDecayParticleInstance = Instantiate(
                decayParticle,
                transform.position + Vector3.back * 0.05f, Quaternion.identity) as GameObject;
            MeshFilter particleMeshfilter = mDecayParticleInstance.GetComponent<MeshFilter>();
            if(particleMeshfilter != null)
                particleMeshfilter.mesh = particleMesh;
        }
        yield return new WaitForSeconds(0.3f);

        UpdateVisual();

        if(mDecayParticleInstance != null)
        {
            // Only emission is switched off here; the instance reference is then cleared.
            mDecayParticleInstance.GetComponent<ParticleEmitter>().emit = false;
            mDecayParticleInstance = null;
        }

        mActivateOnTap.RegisterActivatable(this);

        InputHandler handler = GetComponent<InputHandler>();
        float timer = minutesToBeRemoved * 60;

        while(timer > 0)
        {
            // The popup becomes allowed once more than one second of the countdown has elapsed.
            mPopupAllowed = (timer < minutesToBeRemoved * 60 - 1);

            // An accepted rebuild ends the countdown without removing the object.
            if(mIsRebuilding)
                yield break;

            // The InputHandler is looked up again on each frame while it is absent.
            if(handler == null)
                handler = GetComponent<InputHandler>();

            // Time counts down only when there is no handler, or when the handler has no user
            // input and is not a PlaceablePropInputHandler.
            if(handler == null || (!handler.HasUserInput() && !(handler is PlaceablePropInputHandler)))
                timer -= Time.deltaTime;

            yield return null;
        }
        
        TutorialSystem.GetInstance().OnObjectRemoved(gameObject);

        OnWillBeRemoved();
        gameObject.AddComponent<Die>();

    }

    /// <summary>
    /// Does nothing unless both models are assigned; completeScripts must be non-null whenever they
    /// are.
    /// </summary>
    void UpdateVisual()
    {
        if(completeObject == null || brokenObject == null)
            return;

        if(isDecayed)
        {
            brokenObject.SetActive(true);
            completeObject.SetActive(false);

            for(int n=0; n<completeScripts.Length; ++n)
            {
                completeScripts[n].enabled = false;
            }
        }
        else
        {
            brokenObject.SetActive(false);
            completeObject.SetActive(true);

            for(int n=0; n<completeScripts.Length; ++n)
            {
                completeScripts[n].enabled = true;
            }
        }
    }

    /// <summary>
    /// Only crossings of 0.001 change state. For example, 0.3 to 0.2 only refreshes a timed bar,
    /// 0.002 to 0 starts decay and the countdown, and 0 to 1 restores the model and stops the
    /// countdown.
    /// </summary>
    void HandleDecayChanged(float oldDecay, float newDecay)
    {
        if(mDecayBarTimer > 0) UpdateProgressBar();

        if(oldDecay > 0.001f && newDecay <= 0.001f)
        {
            TutorialSystem.GetInstance().OnObjectRemoved(gameObject);
            OnObjectDecayed();
            if(mDecayedAction == null)
            {
                mDecayedAction = UpdateDecayed();
                StartCoroutine(mDecayedAction);
            }
        }
        else if(oldDecay <= 0.001f && newDecay > 0.001f)
        {
            TutorialSystem.GetInstance().OnObjectRemoved(gameObject);
            UpdateVisual();
            if(mDecayedAction != null)
            {
                StopCoroutine(mDecayedAction);
                mDecayedAction = null;
            }
        }
    }

    void OnObjectDecayed()
    {
        OnDecayed();
        if(ObjectDecayed != null)
        {
            ObjectDecayed();
        }
    }

    /// <summary>
    /// The display time keeps the longer of the remaining and requested durations. With 3 s left, a
    /// 5 s request gives 5 s, while a 1 s request leaves 3 s.
    /// </summary>
    public void ShowDecayBar(float duration)
    {
        UpdateProgressBar();

        mDecayBarTimer = Mathf.Max(mDecayBarTimer,duration);
        if(mTimerUpdateAction == null)
        {
            mTimerUpdateAction = UpdateDecayTimer();
            StartCoroutine(mTimerUpdateAction);
        }

        if(mIsCurrentlyShowingDecayBar == false)
        {
            if(mBarFadeAction != null) StopCoroutine(mBarFadeAction);
            mBarFadeAction = ActivateDecayBar();
            StartCoroutine(mBarFadeAction);

            if(mBarUpdateAction == null)
            {
                mBarUpdateAction = UpdateDecayBarPosition();
                StartCoroutine(mBarUpdateAction);
            }
        }
    }

    /// <summary>
    /// A stayOpen call raises the forced count, and each one must be matched by HideDecayBar(true)
    /// before the bar can fade.
    /// </summary>
    public void ShowDecayBar(bool stayOpen = false)
    {
        UpdateProgressBar();

        if(stayOpen) mForcedDecayBar ++;

        if(mIsCurrentlyShowingDecayBar == false)
        {
            if(mBarFadeAction != null) StopCoroutine(mBarFadeAction);
            mBarFadeAction = ActivateDecayBar();
            StartCoroutine(mBarFadeAction);
            
            if(mBarUpdateAction == null)
            {
                mBarUpdateAction = UpdateDecayBarPosition();
                StartCoroutine(mBarUpdateAction);
            }
        }
    }

    /// <summary>
    /// Loops until the timer drops below zero, then hides the bar without stayOpen, so a forced bar
    /// stays visible.
    /// </summary>
    IEnumerator UpdateDecayTimer()
    {
        while(mDecayBarTimer >= 0)
        {
            mDecayBarTimer -= Time.deltaTime;
            yield return null;
        }

        HideDecayBar();
        mTimerUpdateAction = null;
    }

    /// <summary>
    /// Starts from the carrier's current scale, so a fade-in that interrupts a fade-out continues
    /// smoothly. From a scale of 0.4, it reaches full size in about 0.15 s.
    /// </summary>
    protected IEnumerator ActivateDecayBar()
    {
        mIsCurrentlyShowingDecayBar = true;

        mProgressBarCarrier.SetActive(true);

        float percentage = mProgressBarCarrier.transform.localScale.x;

        while (percentage < 1f)
        {
            percentage += (Time.deltaTime)/FADE_DURATION;
            mProgressBarCarrier.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, percentage);
            yield return new WaitForEndOfFrame();
        }

        mProgressBarCarrier.transform.localScale = Vector3.one;

        yield return null;
        mBarFadeAction = null;
    }

    /// <summary>
    /// The forced count never drops below zero.
    /// </summary>
    public void HideDecayBar(bool stayOpen = false)
    {
        if(stayOpen) mForcedDecayBar = Mathf.Max(mForcedDecayBar - 1, 0);

        if(mForcedDecayBar == 0 && mIsCurrentlyShowingDecayBar)
        {
            if(mBarFadeAction != null) StopCoroutine(mBarFadeAction);
            mBarFadeAction = RemoveDecayBar();
            StartCoroutine(mBarFadeAction);
        }
    }

    /// <summary>
    /// The percentage starts at 1 minus the current scale, so a bar that is only half grown shrinks
    /// in half the time. When done, it also stops the position-following coroutine.
    /// </summary>
    protected IEnumerator RemoveDecayBar()
    {
        mIsCurrentlyShowingDecayBar = false;

        float percentage = 1f - mProgressBarCarrier.transform.localScale.x;
		
        while (percentage < 1f)
        {
            percentage += (Time.deltaTime)/FADE_DURATION;
            mProgressBarCarrier.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, percentage);
            yield return new WaitForEndOfFrame();
        }

        mProgressBarCarrier.transform.localScale = Vector3.zero;

        if(mProgressBarCarrier.activeSelf)
            mProgressBarCarrier.SetActive(false);

        yield return null;
        mBarFadeAction = null;

        if(mBarUpdateAction != null)
        {
            StopCoroutine(mBarUpdateAction);
            mBarUpdateAction = null;
        }
    }

    protected virtual string GetPopupDescription()
    {
        return Language.Get("T_POPUP_REBUILD_OBJECT");
    }

    /// <summary>
    /// Returns only prices with a positive amount, or null when there is no PlaceableObjectData or
    /// shop item; null leads to a free rebuild.
    /// </summary>
    protected virtual List<ShopItem.CurrencyPrices> GetObjectPrice()
    {
        PlaceableObjectData pod = GetComponent<PlaceableObjectData>();
        if (pod && pod.GetShopItem())
            return pod.GetShopItem().itemPrice.Where(x => x.amount > 0).ToList();
        return null;
    }

    /// <summary>
    /// Ignored until the countdown allows popups and while a rebuild is running; a null price shows
    /// a plain yes/no popup instead of a priced one.
    /// </summary>
    protected virtual void RequestRebuild(Vector3 screenPosition)
    {
        if(mPopupAllowed && !mIsRebuilding)
        {
            string message = GetPopupDescription();
            List<ShopItem.CurrencyPrices> price = GetObjectPrice();
            if (price == null)
                PopupQueue.CreatePopup<PopupYesNo>(new PopupQueue.PopupYesNoParameters
                {
                    Title = message,
                    CallbackConfirm = OnRebuildAccepted,
                    ResourceDisplayVisibility = PopupQueue.Visibility.kOpen,
                    AddBackgroundPlane = true,
                });
            else
                PopupQueue.CreatePopup<PopupYesNoPrice>(new PopupQueue.PopupYesNoPriceParameters
                {
                    Title = message,
                    Prices = price.ToArray(),
                    CallbackConfirm = OnRebuildAccepted,
                    ResourceDisplayVisibility = PopupQueue.Visibility.kOpen,
                    AddBackgroundPlane = true,
                });
            
            GoogleAnalyticsHandler.LogView("REBUILD_OBJECT_POPUP");
        }
    }

    /// <summary>
    /// If every listed resource is held, it pays directly. Otherwise it opens a gem payment popup
    /// with PayAndRebuild as the confirm action, and with no price it rebuilds for free.
    /// </summary>
    void OnRebuildAccepted()
    {
        List<ShopItem.CurrencyPrices> price = GetObjectPrice();
        if (price != null)
        {
            bool payable = true;
            for (int i = 0; i < price.Count && payable; i++)
                if (!GlobalGameObjects.ResourceManager.HasResource(price[i].resource, price[i].amount))
                    payable = false;
            if (payable)
                PayAndRebuild();
            else
            {
                int gemsNeeded = ResourceManager.GetGemCostForMissingResources(price);
                ShopItem.CurrencyPrices[] missingResource = ResourceManager.GetMissingResources(price);
                ResourceManager.CreatePayWithGemsPopup(PayAndRebuild, null, gemsNeeded, missingResource);
            }
        }
        else
        {
            OnRebuild();
            mIsRebuilding = true;
        }
    }

    /// <summary>
    /// The gem cost is computed before spending. Each resource is then spent only up to the amount
    /// held, and a positive gem cost is logged as gem spending in place of per-resource events.
    /// </summary>
    void PayAndRebuild()
    {
        ResourceManager resourceManager = GlobalGameObjects.ResourceManager;
        List<ShopItem.CurrencyPrices> price = GetObjectPrice();

        // if the item is covered with a gem payout instead
        int gemCost = ResourceManager.GetGemCostForMissingResources(price);

        // use resource
        for (int i = 0; i < price.Count; ++i)
        {
            resourceManager.UseResource(price[i].resource, Mathf.Min(price[i].amount, resourceManager.ResourceAmounts[price[i].resource]));
            if (gemCost == 0 && price[i].amount > 0)
                GoogleAnalyticsHandler.LogEvent("SPENT_RESOURCE_" + price[i].resource.ToString().ToUpper(), "rebuild " + name, price[i].amount);
        }
        if(gemCost > 0)
            GoogleAnalyticsHandler.LogEvent("SPENT_RESOURCE_" + Resource.Gem.ToString().ToUpper(), "rebuild " + name, gemCost);

        OnRebuild();
        mIsRebuilding = true;
    }

    /// <summary>
    /// Credits challenge progress for the shop item, starts the rebuild animation, plays the
    /// rebuild sound and raises ObjectRebuild.
    /// </summary>
    protected virtual void OnRebuild()
    {
        PlaceableObjectData pod = GetComponent<PlaceableObjectData>();
        if (pod && pod.GetShopItem())
            pod.GetShopItem().UpdateChallenges(1, gameObject);

        StartCoroutine(PlayRebuildAnimation());
        MasterAudio.PlaySound3DAtTransform("ObjectRebuild", transform, 1f, null, 0.05f);

        if(ObjectRebuild != null)
        {
            ObjectRebuild();
        }
    }
    
    /// <summary>
    /// A 3 s effect in which the hammer appears after 0.15 s and hammer and saw swap at about 1.49
    /// s and 2.99 s, each time moving to a random spot. At 1.5 s the complete model replaces the
    /// broken one. Afterwards it resets decay to full, waits 5 s and then destroys the effect.
    /// </summary>
    protected virtual IEnumerator PlayRebuildAnimation()
    {
        GameObject prefab = GlobalGameObjects.PrefabPreloader.GetPrefab("Prefabs/Props/prefBuildFX");
        mRebuildFX = Instantiate(prefab, transform.position, Quaternion.identity) as GameObject;
        mRebuildFX.transform.parent = transform;

        Animator toolAnimator = mRebuildFX.GetComponent<Animator>();
        Transform toolParent = mRebuildFX.transform.GetChild(0);
        Transform toolSaw = toolParent.FindChild("saw_transform");
        Transform toolHammer = toolParent.FindChild("hammer_transform");

        MeshFilter particleMeshfilter = mRebuildFX.GetComponent<MeshFilter>();
        if(particleMeshfilter != null)
            particleMeshfilter.mesh = particleMeshRebuild;

        Bounds meshBounds = particleMeshRebuild.bounds;
        int particleAmount = Mathf.FloorToInt(meshBounds.size.x * meshBounds.size.y * REBUILD_PARTICLE_FACTOR);        
        ParticleEmitter pe = mRebuildFX.GetComponent<ParticleEmitter>();
        pe.minEmission = particleAmount;
        pe.maxEmission = particleAmount;
        bool showingCompleteObject = false;
        float timer = 0;
        float duration = 3.0f;
        // The effect sits 0.3 units up and half the mesh depth along negative z.
        mRebuildFX.transform.localPosition = new Vector3(0, 0.3f, -meshBounds.size.z / 2.0f);
        // Just under 1.5 s, so the first tool swap falls before the halfway model swap.
        float toolTimer = 1.5f - 0.01f;
        bool isHammer = true;
        toolSaw.gameObject.SetActive(false);
        toolHammer.gameObject.SetActive(false);
        toolAnimator.SetBool("useHammer", true);
		
        while(timer < duration)
        {
            timer += Time.deltaTime;
            toolTimer -= Time.deltaTime;
            
            if(toolTimer <= 0f)
            {
                if(isHammer)
                {
                    toolAnimator.SetBool("useHammer", false);
                    toolHammer.gameObject.SetActive(false);
                    toolSaw.gameObject.SetActive(true);
                    isHammer = false;
                } else
                {
                    toolAnimator.SetBool("useHammer", true);
                    toolHammer.gameObject.SetActive(true);
                    toolSaw.gameObject.SetActive(false);
                    isHammer = true;
                }                
                toolParent.localPosition = RandomPositionInBounds(meshBounds, toolParent.localPosition);

                toolTimer = 1.5f;
            }

            // Because of the else, the model swap waits one frame when the hammer is being
            // revealed in the same frame.
            if(timer > 0.15f && toolHammer.gameObject.activeSelf == false && isHammer)
            {
                toolHammer.gameObject.SetActive(true);
            }

            //show reconstructed object
            else if(!showingCompleteObject && timer > duration/2)
            {
                if(brokenObject != null)
                    if(brokenObject.activeSelf)
                        brokenObject.SetActive(false);

                if(completeObject != null)
                    if(!completeObject.activeSelf)
                        completeObject.SetActive(true);

                StartCoroutine(ItemPlaceable.Bounce(gameObject, false));
                
                showingCompleteObject = true;
            }
		
            yield return new WaitForEndOfFrame();
        }

        //bounce after object is done
        StartCoroutine(ItemPlaceable.Bounce(gameObject, false));
        ItemPlaceable.SpawnHappyStars(completeObject, particleMesh);
        
        mRebuildFX.GetComponent<ParticleEmitter>().emit = false;
        // This assignment crosses the threshold, so HandleDecayChanged restores the model and
        // stops the removal countdown.
        decayValue = 1;
        mActivateOnTap.UnregisterActivatable(this);
        mPopupAllowed = false;
        OnBuildDone();
        // mIsRebuilding stays true for these extra 5 s, so the popup remains blocked until the
        // effect is gone.
        yield return new WaitForSeconds(5);
        Destroy(mRebuildFX);
        mRebuildFX = null;
        mIsRebuilding = false;
        yield return null;
    }

    /// <summary>
    /// Moves the tool to the opposite side of the bounds centre: if it is right of centre, x is
    /// picked from the left half with a 0.5 margin, and otherwise from the right half. For example,
    /// with x from -1 to 1 and the tool at 0.3, the new x falls in [-0.5, 0). Y keeps 0.5 margins
    /// and z is fixed at -0.5.
    /// </summary>
    Vector3 RandomPositionInBounds(Bounds bounds, Vector3 position)
    {
        float xPos = 0;
        if(position.x > bounds.center.x)
        {
            xPos = UnityEngine.Random.Range(bounds.min.x + 0.5f, bounds.center.x);
        } else
        {
            xPos = UnityEngine.Random.Range(bounds.center.x, bounds.max.x - 0.5f);
        }
        Vector3 newPosition = new Vector3(xPos, UnityEngine.Random.Range(bounds.min.y + 0.5f, bounds.max.y - 0.5f), -0.5f);

        return newPosition;
    }

    protected virtual void OnBuildDone()
    {
        
    }

    /// <summary>
    /// Time-based decay runs only when mDecayOverTime is set, and it is false by default.
    /// </summary>
    void Update()
    { 
        if(mDecayOverTime && !isDecayed)
        {
            OnObjectActive(Time.deltaTime);
        }
    }

    /// <summary>
    /// The carrier sits under the shared progress bar root at zero scale and stays inactive until
    /// shown; the bar starts at the current decayValue.
    /// </summary>
    protected void CreateDecayBar()
    {
        mProgressBarCarrier = new GameObject("decayBarCarrier");
        mProgressBarCarrier.transform.parent = ProgressBar.progressbarRoot.transform;
		
        mDecayProgressBar = GlobalGameObjects.DecayManager.CreateDecayBar(decayValue);
        mDecayProgressBar.gameObject.transform.parent = mProgressBarCarrier.transform;
		
        mDecayProgressBar.transform.localPosition = Vector3.zero;
        mProgressBarCarrier.transform.localScale = Vector3.zero;                
        mDecayProgressBar.SetLayer(LayerMask.NameToLayer("UI"));
        mProgressBarCarrier.SetActive(false);
    }

    /// <summary>
    /// Each frame it moves the carrier to the InputHandler's bar position, until RemoveDecayBar or
    /// OnDeactivated stops it.
    /// </summary>
    IEnumerator UpdateDecayBarPosition()
    {
        var inputHandler = GetComponent<InputHandler>();

        while (true)
        {
            if(inputHandler == null)
                inputHandler = GetComponent<InputHandler>();

            mProgressBarCarrier.transform.position = inputHandler.GetPositionForDecayBar();
            yield return null;
        }
    }

    void UpdateProgressBar()
    {
        if(mDecayProgressBar != null)
            mDecayProgressBar.SetValue(decayValue);
    }

    /// <summary>
    /// With durabilityUsePerActivation of 0.25 and decay starting at 1, the fourth use reaches 0
    /// and triggers decay; each use shows the bar for 5 s.
    /// </summary>
    public virtual void OnObjectUse()
    {
        decayValue -= durabilityUsePerActivation;
        ShowDecayBar(5f);
    }

    /// <summary>
    /// Removes the fraction of minutesToDecay that the elapsed time represents. With minutesToDecay
    /// at 10, 60 s of activity removes 0.1.
    /// </summary>
    protected virtual void OnObjectActive(float timeActive)
    {
        float SECONDS_IN_MIN = 60;
        float minutesActive = timeActive/SECONDS_IN_MIN;

        if(!isDecayed)
        {
            this.decayValue -= minutesActive/minutesToDecay;
        }
    }

    public virtual void ObjectLostDurability(float durability)
    {
        decayValue -= durability;
    }

    public virtual void OnDestroy()
    {
        if(mActivateOnTap != null)
        {
            mActivateOnTap.UnregisterActivatable(this);
            mPopupAllowed = false;
        }
    }

    /// <summary>
    /// Pool reuse resets decay to full, and when the old value was decayed this restores the
    /// complete model.
    /// </summary>
    public virtual void OnActivated()
    {
        mPopupAllowed = false;
        decayValue = 1.0f;
    }

    /// <summary>
    /// Stops every running coroutine and hides the bar. If a rebuild was in progress, it applies
    /// the rebuild's end state at once: complete model, full decay and tap unregistered.
    /// </summary>
    public virtual void OnDeactivated()
    {
        this.mProgressBarCarrier.SetActive(false);
        this.mIsCurrentlyShowingDecayBar = false;
        
        if(this.mDecayedAction != null)
        {
            StopCoroutine(mDecayedAction);
            mDecayedAction = null;
        }

        if(this.mBarFadeAction != null)
        {
            StopCoroutine(mBarFadeAction);
            mBarFadeAction = null;
        }

        if(this.mBarUpdateAction != null)
        {
            StopCoroutine(mBarUpdateAction);
            mBarUpdateAction = null;
        }

        if(this.mTimerUpdateAction != null)
        {
            StopCoroutine(mTimerUpdateAction);
            mTimerUpdateAction = null;
        }

        if(mRebuildFX != null)
        {
            Destroy(mRebuildFX);
            mRebuildFX = null;
        }

        if(mDecayParticleInstance != null)
        {
            mDecayParticleInstance.GetComponent<ParticleEmitter>().emit = false;
            mDecayParticleInstance = null;

        }

        if(mIsRebuilding)
        {
            mIsRebuilding = false;
            if(brokenObject != null) 
                brokenObject.SetActive(false);
            if(completeObject != null)
                completeObject.SetActive(true);
            StartCoroutine(ItemPlaceable.Bounce(gameObject, false));
            decayValue = 1;
            mActivateOnTap.UnregisterActivatable(this);
            mPopupAllowed = false;
            OnBuildDone();
        }

        mIsCurrentlyShowingDecayBar = false;
        if(mProgressBarCarrier != null)
            mProgressBarCarrier.SetActive(false);
    }

    /// <summary>
    /// Pool creation hook; this is where Init runs.
    /// </summary>
    public virtual void OnCreated()
    {
        Init();
    }

    public int GetPoolPriority()
    {
        return 1;
    }

    public virtual void OnLoad(List<Type> attributes)
    {
    }
    public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
    {
        return false;
    }

    /// <summary>
    /// A justCleanUp tap never opens the popup; the method always returns false.
    /// </summary>
    public virtual bool OnTapSuccess(Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod)
    {
        if(!justCleanUp)
        {
            RequestRebuild(screenPosition);
        }
        return false;
    }

    public int GetPriority()
    {
        return 0;
    }

    public bool ReceiveHitEvents()
    {
        return true;
    }
}
