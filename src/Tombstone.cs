/*
 * Represents a dead sheep's grave in the world and runs the paid revive flow for it.
 * TombstoneManager creates it through Init, which copies the sheep's traits into save-backed
 * fields, picks sprites once per pool activation and, when given a position, moves the grave to a
 * free spot. A completed tap calls AskForRevive, which shows a gem price popup; confirming runs
 * PayForRevive, which either spends the resources and calls StartResurrection or routes through
 * gem-purchase popups first. StartResurrection spawns an adult sheep in a revive state, and the
 * ReviveSheep coroutine stages the beam, effects, sheep setup and challenge progress, adding a Die
 * component to the grave. Pool callbacks reset the one-time setup and free the manager's variation
 * slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using galrerel;

using UnityEngine;

public class Tombstone : MonoBehaviour, IActivatableOnTap, IPoolable, ISavegameSerializeable {
    public enum CauseOfDeath {
        kStarvation = 0,
        kDehydration = 1,
        kLightning = 2,
        kPoisoning = 3,
        kHypothermia = 4
    }

    /// <summary>
    /// Index of the pooled prefab variation this grave uses; -1, the default, means it holds no
    /// slot in TombstoneManager, so OnLoad and OnDeactivated skip marking or freeing it.
    /// </summary>
    [SaveGameValue]
    public int poolVariation {
        get {

                return _poolVariation;

        }
        set {

                _poolVariation = value;

        }
    }
    private int _poolVariation = -1;

    [SaveGameValue]
    public bool isSpecial {
        get {

                return _isSpecial;

        }
        set {

                _isSpecial = value;

        }
    }

    [SaveGameValue]
    public string sheepName {
        get {

                return _sheepName;

        }
        set {

                _sheepName = value;

        }
    }

    /// <summary>
    /// Index into sheepIcons; Init keeps a value of 0 or more and draws a new random one only when
    /// it is negative, which OnActivated forces by writing -1.
    /// </summary>
    [SaveGameValue]
    public int sheepIconOnTomb {
        get {

                return _sheepIconOnTomb;

        }
        set {

                _sheepIconOnTomb = value;

        }
    }

    /// <summary>
    /// The _save* properties expose enum-typed fields as ints for the save system; on load the int
    /// is cast straight back with no range check.
    /// </summary>
    [SaveGameValue]
    public int _saveSheepGender {
        get {

                return (int) _sheepGender;

        }
        set {

                _sheepGender = (FlockSheep.SheepGender) value;

        }
    }

    [SaveGameValue]
    public float _saveStatisticsLifetime {
        get {

                return _statisticsLifetime;

        }
        set {

                _statisticsLifetime = value;

        }
    }

    [SaveGameValue]
    public int _saveSheepHat {
        get {

                return (int) _sheepHat;

        }
        set {

                _sheepHat = (HatSpriteProvider.Hat) value;

        }
    }

    [SaveGameValue]
    public int _saveSheepColor {
        get {

                return (int) _sheepColor;

        }
        set {

                _sheepColor = (SheepColor) value;

        }
    }

    [SaveGameValue]
    public int hatType {
        get {

                return (int) _hatType;

        }
        set {

                _hatType = (AnimatedSprite.HatType) value;

        }
    }

    [SaveGameValue]
    public int woolSize {
        get {

                return _woolSize;

        }
        set {

                _woolSize = value;

        }
    }

    [SaveGameValue]
    public int reviveCount {
        get {

                return _reviveCount;

        }
        set {

                _reviveCount = value;

        }
    }

    [SaveGameValue]
    public int _saveCauseOfDeath {
        get {

                return causeOfDeath;

        }
        set {

                causeOfDeath = value;

        }
    }

    private bool _isSpecial;

    private string _sheepName;

    private int _sheepIconOnTomb;

    private FlockSheep.SheepGender _sheepGender;

    private float _statisticsLifetime;

    private HatSpriteProvider.Hat _sheepHat;

    private SheepColor _sheepColor;

    public AnimatedSprite.HatType _hatType;

    private int _woolSize;

    private int _reviveCount;

    public int causeOfDeath;

    /// <summary>
    /// Inspector table from cause to sprite; a cause without an entry gets a null sprite and a
    /// logged warning from GetIconForCauseOfDeath.
    /// </summary>
    public SpriteForCauseOfDeath[] deathIcons;

    public Sprite[] sheepIcons;

    [Serializable]
    public class SpriteForCauseOfDeath {
        public Tombstone.CauseOfDeath causeOfDeath;

        public Sprite sprite;
    }

    private bool mInitialized;

    private SpriteRenderer mDeathRenderer;

    private SpriteRenderer mSheepRenderer;

    /// <summary>
    /// Built by AskForRevive and read by PayForRevive, so a confirm checks the price from the most
    /// recent popup.
    /// </summary>
    private List<ShopItem.CurrencyPrices> mReviveCosts;

    /// <summary>
    /// Set by TombstoneManager right after Init so Start leaves the scale at zero for the manager's
    /// grow-in animation; when false, Start resets the scale to one.
    /// </summary>
    public bool isFirstStart;

    private Die dieAction;

    private GameObject resurrectionBeam;

    private ModularInputHandler mInputHandler;

    private ShadowMeshGenerator mShadowGenerator;

    /// <summary>
    /// Set 0.2 seconds into ReviveSheep to drive the shadow shrinking in Update; Init clears it.
    /// </summary>
    private bool mResurrecting;

    /// <summary>
    /// Field copying runs on every call, but tap registration, icon choice and renderer lookup run
    /// only once until OnActivated clears mInitialized. The renderers are found by child GameObject
    /// name, so the prefab must have children named death.png and sheep.png or indexing the empty
    /// array throws. A null position skips PlaceObject, which OnLoad relies on to keep the saved
    /// position.
    /// </summary>
    public void Init(int cod, string name, int variation, bool special, int woolSize, int reviveCount, HatSpriteProvider.Hat hat, AnimatedSprite.HatType hatType, SheepColor color, FlockSheep.SheepGender gender, float statisticsLifetime, Vector3? position) {
        poolVariation = variation;
        isSpecial = special;
        sheepName = name;
        causeOfDeath = cod;
        _sheepHat = hat;
        _hatType = hatType;
        _sheepColor = color;
        _sheepGender = gender;
        _woolSize = woolSize;
        _reviveCount = reviveCount;
        _statisticsLifetime = statisticsLifetime;
        if (mInitialized) {
            return;
        }

        mInitialized = true;
        GetComponent<ActivateOnTap>().RegisterActivatable(this);
        // Example: with 4 sheepIcons and sheepIconOnTomb at -1, a value from 0 to 3 is drawn; a
        // saved 2 is kept.
        sheepIconOnTomb = ((sheepIconOnTomb >= 0) ? sheepIconOnTomb : UnityEngine.Random.Range(0, sheepIcons.Length));
        mDeathRenderer = GetComponentsInChildren<SpriteRenderer>(true).Where((SpriteRenderer x) => x.gameObject.name == "death.png").ToArray<SpriteRenderer>()[0];
        mDeathRenderer.sprite = GetIconForCauseOfDeath((CauseOfDeath) causeOfDeath);
        mSheepRenderer = GetComponentsInChildren<SpriteRenderer>(true).Where((SpriteRenderer x) => x.gameObject.name == "sheep.png").ToArray<SpriteRenderer>()[0];
        mSheepRenderer.sprite = sheepIcons[sheepIconOnTomb];
        mShadowGenerator = GetComponent<ShadowMeshGenerator>();
        mShadowGenerator.SetDirty();
        mResurrecting = false;
        if (position != null) {
            StartCoroutine(PlaceObject(position.Value));
        }
    }

    private void Start() {
        if (!isFirstStart) {
            transform.localScale = Vector3.one;
        }
    }

    private Sprite GetIconForCauseOfDeath(CauseOfDeath causeOfDeath) {
        for (int i = 0; i < deathIcons.Length; i++) {
            if (deathIcons[i].causeOfDeath == causeOfDeath) {
                return deathIcons[i].sprite;
            }
        }

        UnityEngine.Debug.LogWarning("No sprite found for cause of death: " + causeOfDeath);
        return null;
    }

    /// <summary>
    /// Each earlier revive adds GEM_COST_FOR_REVIVE_INCREASE, capped at GEM_COST_FOR_REVIVE: with
    /// 5, 10 and 25, revive counts 0, 1, 2 and 3 cost 5, 15, 25 and 25 (35 capped).
    /// </summary>
    private int GetReviveCosts() {
        int actualCosts = TombstoneManager.GEM_COST_FOR_REVIVE_MIN + reviveCount * TombstoneManager.GEM_COST_FOR_REVIVE_INCREASE;
        if (actualCosts > TombstoneManager.GEM_COST_FOR_REVIVE) {
            actualCosts = TombstoneManager.GEM_COST_FOR_REVIVE;
        }
        return actualCosts;
    }

    /// <summary>
    /// The popup opens only when the flock has room, else the flock manager's too-many-sheep popup
    /// shows. Cancel does nothing; confirm calls PayForRevive.
    /// </summary>
    private void AskForRevive() {
        if (GlobalGameObjects.FlockManager.IsNewSheepAllowed()) {
            List<ShopItem.CurrencyPrices> reviveCosts = new List<ShopItem.CurrencyPrices>();
            int gemCosts = GetReviveCosts();
            reviveCosts.Add(new ShopItem.CurrencyPrices(Resource.Gem, gemCosts));
            mReviveCosts = reviveCosts;
            PopupQueue.PopupYesNoPriceTextParameters parameters = new PopupQueue.PopupYesNoPriceTextParameters();
            parameters.CallbackCancel = null;
            parameters.CallbackConfirm = new Action(PayForRevive);
            parameters.Prices = reviveCosts.ToArray();
            parameters.FlockSizeVisibility = PopupQueue.Visibility.kShow;
            parameters.Title = Language.GetStringWithParams("T_TOMBSTONE_HEADLINE", "name", Language.Get(sheepName).ToUpper());
            // Text depends on gender and reviveCount: 0 gives the first-death text, 1 the second,
            // anything higher the multiple text; every gender other than Male uses the female
            // texts.
            if (_sheepGender == FlockSheep.SheepGender.Male) {
                if (reviveCount == 0) {
                    parameters.Text = Language.Get("T_TOMBSTONE_MALE");
                }
                else if (reviveCount == 1) {
                    parameters.Text = Language.Get("T_TOMBSTONE_MALE_SECOND");
                }
                else {
                    parameters.Text = Language.Get("T_TOMBSTONE_MALE_MULTIPLE");
                }
            }
            else if (reviveCount == 0) {
                parameters.Text = Language.Get("T_TOMBSTONE_FEMALE");
            }
            else if (reviveCount == 1) {
                parameters.Text = Language.Get("T_TOMBSTONE_FEMALE_SECOND");
            }
            else {
                parameters.Text = Language.Get("T_TOMBSTONE_FEMALE_MULTIPLE");
            }

            GoogleAnalyticsHandler.LogView("REVIVE_POPUP");
            PopupQueue.CreatePopup<PopupYesNoPriceText>(parameters);
        }
        else {
            GlobalGameObjects.FlockManager.ShowTooManySheepPopup();
        }
    }

    /// <summary>
    /// Every price is checked before any is spent, so resources are never partly used. When short,
    /// if gems are the only missing resource the gem popup opens and both its outcomes reopen
    /// AskForRevive so the price is rebuilt; otherwise the pay-with-gems popup is offered with
    /// StartResurrection as its success callback.
    /// </summary>
    private void PayForRevive() {
        bool hasResources = true;
        for (int i = 0; i < mReviveCosts.Count; i++) {
            hasResources &= GlobalGameObjects.ResourceManager.HasResource(mReviveCosts[i].resource, mReviveCosts[i].amount);
        }

        if (hasResources) {
            for (int j = 0; j < mReviveCosts.Count; j++) {
                GlobalGameObjects.ResourceManager.UseResource(mReviveCosts[j].resource, mReviveCosts[j].amount, true);
            }

            StartResurrection();
        }
        else {
            ShopItem.CurrencyPrices[] missingResources = ResourceManager.GetMissingResources(mReviveCosts);
            bool canRevive = true;
            for (int k = 0; k < missingResources.Length; k++) {
                canRevive &= (missingResources[k].resource == Resource.Gem);
            }

            if (canRevive) {
                PopupQueue.CreatePopup<PopupGems>(new PopupQueue.PopupGemsParameters {
                    CallbackCancel = delegate () {
                        AskForRevive();
                    },
                    CallbackSuccess = delegate () {
                        AskForRevive();
                    },
                    AddBackgroundPlane = true,
                    ShopVisibility = PopupQueue.Visibility.kHide,
                    ResourceDisplayVisibility = PopupQueue.Visibility.kOpen
                });
            }
            else {
                ResourceManager.CreatePayWithGemsPopup(new Action(StartResurrection), null, ResourceManager.GetGemCostForMissingResources(missingResources.ToList<ShopItem.CurrencyPrices>()) + TombstoneManager.GEM_COST_FOR_REVIVE, missingResources, true);
            }
        }
    }

    /// <summary>
    /// Input on the tombstone is released and blocked so it can't be tapped again mid-revive, and
    /// the pool component's save flag is cleared. A pooled adult sheep gets a StateRevive at the
    /// tombstone's position, forced as its current state, before ReviveSheep takes over.
    /// </summary>
    private void StartResurrection() {
        mInputHandler.ReleaseAllInputs(false);
        mInputHandler.BlockInput(true);
        PlaceableObject placeableObject = GetComponent<PlaceableObject>();
        placeableObject.SetObjectHighlighting(false);
        SaveGameObjectPool pool = GetComponent<SaveGameObjectPool>();
        pool.save = false;
        GameObject sheep = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kSheepAdult, 0, false, true, null, null);
        SheepStateMachine sheepStateMachine = sheep.GetComponent<SheepStateMachine>();
        StateRevive stateRevive = sheep.AddComponent<StateRevive>();
        stateRevive.groundPosition = base.transform.position;
        sheepStateMachine.ForceState(stateRevive);
        StartCoroutine(ReviveSheep(sheep));
    }

    /// <summary>
    /// Timeline from the call: at 0.2 s the beam appears at ground height; at 0.95 s the sheep gets
    /// the stored traits and a Die with a 5.75 s delay is added here; at 1.075 s the tombstone
    /// effect is spawned and handed to the beam; at 1.575 s the gem spend and revive challenge are
    /// logged and the sheep handed to the beam; at 2.075 s the new-sheep and black-sheep challenges
    /// advance and the revive state stops if still current.
    /// </summary>
    private IEnumerator ReviveSheep(GameObject sheep) {
        yield return new WaitForSeconds(0.2f);

        this.mResurrecting = true;

        var position = new Vector3(transform.position.x, GlobalGameObjects.WorldGenerator.GetGroundHeight(transform.position), transform.position.z);
        resurrectionBeam = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPropResurrection, 0, false, true, position, null);
        resurrectionBeam.GetComponent<Animator>().Play("ResurrectionAppear", 0, 0f);

        yield return new WaitForSeconds(0.75f);

        SetupSheep(sheep);
        this.dieAction = base.gameObject.AddComponent<Die>();
        this.dieAction.delay = 5.75f;
        this.dieAction.duration = 0.3f;
        yield return new WaitForSeconds(0.125f);

        GameObject obj = UnityEngine.Object.Instantiate(GlobalGameObjects.PrefabPreloader.GetPrefab("Prefabs/tombstone/pref_TombstoneFX"));
        obj.transform.position = transform.position;

        ResurrectionBeam resurrection = resurrectionBeam.GetComponent<ResurrectionBeam>();
        resurrection.tombstoneFx = obj;

        yield return new WaitForSeconds(0.5f);

        GoogleAnalyticsHandler.LogEvent("SPENT_RESOURCE_" + Resource.Gem.ToString().ToUpper(), "revive", GetReviveCosts());
        GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeReviveSheep>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
        resurrection.sheep = sheep;

        yield return new WaitForSeconds(0.5f);
        GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeNewSheep>(1, true, ItemEnum.PlaceHolder);
        if (this._sheepColor == SheepColor.kBlack) {
            GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeBlackSheep>(1, true, ItemEnum.PlaceHolder);
        }

        SheepStateMachine stateMachine = sheep.GetComponent<SheepStateMachine>();
        StateRevive stateForceThrow = (stateMachine.GetCurrentState() as StateRevive);

        if (stateForceThrow != null) {
            stateForceThrow.StopState();
        }
    }

    /// <summary>
    /// Copies the stored traits onto the revived sheep and raises its reviveCount by one, so its
    /// next tombstone asks a higher price. The hat is applied only if a SheepAnimationController
    /// exists.
    /// </summary>
    private void SetupSheep(GameObject sheep) {
        FlockSheep flockSheep = sheep.GetComponent<FlockSheep>();
        flockSheep.gender = this._sheepGender;
        flockSheep.Name = this.sheepName;
        flockSheep.statisticsLifeTime = this._statisticsLifetime;
        flockSheep.reviveCount = this.reviveCount + 1;
        sheep.GetComponent<WoolSizeController>().SetWoolSize((WoolSizeController.WoolSize) this.woolSize, false);
        SheepAnimationController animationController = sheep.GetComponent<SheepAnimationController>();
        if (animationController != null) {
            animationController.SetHatSprite(_sheepHat, _hatType);
        }

        sheep.GetComponent<BaseAnimationController>().SetSheepColor(this._sheepColor, true);
    }

    /// <summary>
    /// Waits one frame, then tries up to 25 spots in a widening random ring: the radius is
    /// tries/25*5, so try 0 tests location itself, try 10 a point 2 units away, try 24 one 4.8
    /// away. Each spot is clamped 1 unit inside the world bounds and set to ground height. A spot
    /// passes when every collider within twice the larger footprint side is tagged Sheep; if none
    /// pass, the last spot is used anyway.
    /// </summary>
    private IEnumerator PlaceObject(Vector3 location) {
        yield return null;

        Vector2 size = GetComponent<PlaceableObjectData>().size;
        float maxSize = Mathf.Max(size.x, size.y) * 2f;
        int tries = 0;
        int maxTries = 25;
        bool hasValidTarget = false;
        Vector3 targetPosition = location;

        do {
            float range = (float) tries / (float) maxTries * 5f;
            float angle = UnityEngine.Random.value * Mathf.PI * 2f;
            targetPosition = location + new Vector3(Mathf.Cos(angle) * range, 0f, Mathf.Sin(angle) * range);
            targetPosition.x = Mathf.Clamp(targetPosition.x, GlobalGameObjects.WorldConstraints.worldMin.x + 1f, GlobalGameObjects.WorldConstraints.worldMax.x - 1f);
            targetPosition.z = Mathf.Clamp(targetPosition.z, GlobalGameObjects.WorldConstraints.worldMin.y + 1f, GlobalGameObjects.WorldConstraints.worldMax.y - 1f);
            targetPosition.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(targetPosition);
            Collider[] hitCollider = Physics.OverlapSphere(targetPosition, maxSize, LayerMask.GetMask(new string[] { "CollisionObject3D", "CollideWithSheep" }));
            hasValidTarget = true;
            foreach (Collider col in hitCollider) {
                if (!col.CompareTag("Sheep")) {
                    hasValidTarget = false;
                    break;
                }
            }
            tries++;
        }
        while (tries < maxTries && !hasValidTarget);

        transform.position = targetPosition;
    }

    /// <summary>
    /// The shadow size is multiplied each frame by the x scale clamped to 0..1, so it holds at
    /// scale 1, compounds downward as the scale drops, and reaches zero at scale 0.
    /// </summary>
    private void Update() {
        if (mResurrecting) {
            this.mShadowGenerator.shadowSize *= Mathf.Clamp01(transform.localScale.x);
            this.mShadowGenerator.SetDirty();
        }
    }

    /// <summary>
    /// The manager's in-use arrays start all false, so each loaded tombstone re-marks its variation
    /// before Init restores it without a position, leaving the saved transform in place.
    /// </summary>
    public void OnLoad(List<Type> attributes) {
        if (poolVariation >= 0) {
            GlobalGameObjects.TombstoneManager.SetVariationUsed(poolVariation, true, isSpecial);
        }

        Init(causeOfDeath, sheepName, poolVariation, isSpecial, woolSize, reviveCount, _sheepHat, _hatType, _sheepColor, _sheepGender, _statisticsLifetime, null);
    }

    /// <summary>
    /// Runs on reuse from the pool: clears the setup flag so Init redoes it, unblocks input that
    /// StartResurrection blocked, and forces a new random icon.
    /// </summary>
    public void OnActivated() {
        this.mInitialized = false;
        this.mInputHandler.BlockInput(false);
        this.sheepIconOnTomb = -1;
    }

    /// <summary>
    /// Undoes Init's tap registration and frees the variation so TombstoneManager can hand it to
    /// another grave.
    /// </summary>
    public void OnDeactivated() {
        base.GetComponent<ActivateOnTap>().UnregisterActivatable(this);
        if (poolVariation >= 0) {
            GlobalGameObjects.TombstoneManager.SetVariationUsed(poolVariation, false, isSpecial);
        }
    }

    /// <summary>
    /// Caches the input handler that StartResurrection and OnActivated use, so it must run before
    /// either.
    /// </summary>
    public void OnCreated() {
        mInputHandler = base.GetComponent<ModularInputHandler>();
    }

    public int GetPoolPriority() {
        return 1;
    }

    public int GetPriority() {
        return 0;
    }

    public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod) {
        return false;
    }

    public bool OnTapSuccess(Vector3 screenPosition, bool justCleanUpActivatedByInputMethod, ActivateOnTap.ActivatedByInputMethod inputMethod) {
        this.AskForRevive();
        return true;
    }

    public bool ReceiveHitEvents() {
        return true;
    }
}
