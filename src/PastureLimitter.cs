using DarkTonic.MasterAudio;
using galrerel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PastureLimitter : MonoBehaviour, ISavegameSerializeable
{
    private const string PASTURE_LIMITS_ROOT_NAME = "PastureLimitterRoot";

    public int maxFlockSizeOnStart;   //the number of sheep allowed to be in the pasture/world when the world is generated
    public PastureLimit[] limitsLeft; //array which stores information about pasture increases, stored in inspector
    public PastureLimit[] limitsRight;//array which stores information about pasture increases, stored in inspector

    private GameObject mIncreaseSignLeft; //gameobject reference to spawned increase sign
    private GameObject mIncreaseSignRight;//gameobject reference to spawned increase sign

    private bool mIsUpdatingPasture;            //General flag to check if we are currently animating or updating the pasture
    private bool mIsInitialized;

    private IEnumerator mIncreasePastureAnimation;  //reference to coroutine to stop it if the animation should be skipeed

    public delegate void LimitsChanged();
    public LimitsChanged OnLimitsChanged;

    [SaveGameValue]
    private bool _signsVisible;

    #region Public_Getters_And_Setters

    [SaveGameValue]
    public Dictionary<Environments, ActiveLimit> CurrentLimitsPerEnvironment
    {
        get
        {
            return mCurrentLimitsPerEnvironment;
        }
        set
        {
            mCurrentLimitsPerEnvironment = value;
        }
    }

    public int currentLimitLeft
    {
        get
        {
            return mCurrentLimitLeft;
        }
    }

    public int currentLimitRight
    {
        get
        {
            return mCurrentLimitRight;
        }
    }

    /// <summary>
    /// The getter reports the signs that actually exist. The setter only stores the saved flag,
    /// which Init reads on startup.
    /// </summary>
    public bool signsVisible
    {
        get
        {
            return mIncreaseSignRight != null || mIncreaseSignLeft != null;
        }
        set
        {
            _signsVisible = value;
        }
    }
    #endregion

    private void Start()
    {
        // Init waits for loading, so the saved _signsVisible and limits are present before the
        // pasture is built.
        if (GlobalGameObjects.SaveGameManager != null)
        {
            GlobalGameObjects.SaveGameManager.OnFinishedLoading += Init;
        }
        else
        {
            Init();
        }
    }

    private void Init()
    {
        if (!mIsInitialized)
        {
            mIsInitialized = true;

            // Init starts from the base flock size. Each applied entry is added on top of it.
            GlobalGameObjects.FlockManager.maxSheep = maxFlockSizeOnStart;

            if (_signsVisible)
            {
                SpawnSigns();
            }

            // Any fence left from a previous build is cleared before the new one is built.
            RemovePastureLimits();

            LimitPasture(GlobalGameObjects.WorldConstraints);

            if (GlobalGameObjects.SaveGameManager != null)
            {
                GlobalGameObjects.SaveGameManager.OnFinishedLoading -= Init;
            }
        }
    }

    /// <summary>
    /// Get the world position of the right pasture increase sign
    /// </summary>
    /// <returns></returns>
    public Vector3? GetRightSignWorldPosition()
    {
        if (mIncreaseSignRight != null)
        {
            return mIncreaseSignRight.transform.position;
        }

        return null;
    }

    /// <summary>
    /// Spawns the increase pasture signs at the respective sides
    /// </summary>
    public void SpawnSigns()
    {
        TutorialSystem tutorialSystem = TutorialSystem.GetInstance();

        // Signs appear only once the pasture tutorial is active or finished, and only for sides
        // that still have an upgrade left.
        if (tutorialSystem.IsTutorialFinished<TutorialIncreasePasture>() || tutorialSystem.IsTutorialActive<TutorialIncreasePasture>())
        {
            if (mCurrentLimitLeft < limitsLeft.Length - 1)
            {
                // A cached sign is reused only if the pool still lists it as placed in the
                // pasture. Otherwise a fresh one is taken.
                if ((mIncreaseSignLeft == null) || !ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropIncreasePastureSign).Contains(mIncreaseSignLeft))
                {
                    mIncreaseSignLeft = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPropIncreasePastureSign);
                }

                mIncreaseSignLeft.GetComponent<SaveGameObjectPool>().save = false;
                // Negative x scale mirrors the left sign. It is handed to BounceOnTap so tapping
                // keeps the mirror.
                mIncreaseSignLeft.transform.localScale = new Vector3(-1, 1, 1);
                mIncreaseSignLeft.GetComponent<BounceOnTap>().SetDefaultScale(mIncreaseSignLeft.transform.localScale);
                mIncreaseSignLeft.GetComponent<PastureIncreaseHandler>().side = PastureSide.kSideLeft;

                Vector3 position = new Vector3(GlobalGameObjects.WorldConstraints.worldMin.x, 0, GlobalGameObjects.WorldConstraints.worldMin.y + 1);

                position.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(position);
                mIncreaseSignLeft.transform.position = position;

                // The sign grows in only during or right after gameplay. In other states it
                // appears at full scale.
                if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game ||
                    GlobalGameObjects.StateHandler.GetLastState() == StateHandler.State.Game)
                {
                    StartCoroutine(SpawnSign(mIncreaseSignLeft, new Vector3(-1, 1, 1)));
                }
                else
                {
                    mIncreaseSignLeft.transform.localScale = new Vector3(-1, 1, 1);
                }
            }

            if (mCurrentLimitRight < limitsRight.Length - 1)
            {
                if ((mIncreaseSignRight == null) || !ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropIncreasePastureSign).Contains(mIncreaseSignRight))
                {
                    mIncreaseSignRight = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPropIncreasePastureSign);
                }

                mIncreaseSignRight.GetComponent<SaveGameObjectPool>().save = false;
                mIncreaseSignRight.transform.localScale = new Vector3(1, 1, 1);
                mIncreaseSignRight.GetComponent<BounceOnTap>().SetDefaultScale(mIncreaseSignRight.transform.localScale);
                mIncreaseSignRight.GetComponent<PastureIncreaseHandler>().side = PastureSide.kSideRight;

                Vector3 position = new Vector3(GlobalGameObjects.WorldConstraints.worldMax.x, 0, GlobalGameObjects.WorldConstraints.worldMin.y + 1);

                position.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(position);

                mIncreaseSignRight.transform.position = position;

                if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game ||
                    GlobalGameObjects.StateHandler.GetLastState() == StateHandler.State.Game)
                {
                    StartCoroutine(SpawnSign(mIncreaseSignRight, new Vector3(1, 1, 1)));
                }
                else
                {
                    mIncreaseSignRight.transform.localScale = new Vector3(1, 1, 1);
                }
            }
        }
    }

    /// <summary>
    /// Scales the sign up from zero to its target scale
    /// </summary>
    /// <param name="targetScale"></param>
    /// <returns></returns>
    private IEnumerator SpawnSign(GameObject sign, Vector3 targetScale)
    {
        Vector3 startScale = Vector3.zero;

        float progress = 0;

        while (progress <= 1)
        {
            // The sign grows over 0.3 s. Lerp clamps progress above 1, and the final assignment
            // sets the exact scale.
            progress += Time.deltaTime / 0.3f;

            sign.transform.localScale = Vector3.Lerp(startScale, targetScale, progress);
            yield return null;
        }

        sign.transform.localScale = targetScale;
    }

    /// <summary>
    /// Increases the Pasture for the selected side
    /// </summary>
    /// <param name="PastureSide">left, right</param>
    /// <param name="animated">Should there be an aniamtion, deault is true</param>
    public void IncreasePasture(PastureSide side, bool animated = true)
    {
        Environments currentEnvironment = GlobalGameObjects.EnvironmentsManager.CurrentEnvironment;

        if (side == PastureSide.kSideLeft)
        {
            // The index runs from -1 to Length - 1. An increase is refused at the last entry, and
            // also while an animation is in progress, so two increases never overlap.
            if (mCurrentLimitLeft < limitsLeft.Length - 1 && !mIsUpdatingPasture)
            {
                mCurrentLimitLeft++;

                //how much to move
                float pasture_increase = -limitsLeft[mCurrentLimitLeft].pastureIncrease;

                GlobalGameObjects.FlockManager.maxSheep += limitsLeft[mCurrentLimitLeft].flockIncrease;
                // The per-environment record is written here, so UpdatePastureLimits later
                // restores the same index.
                mCurrentLimitsPerEnvironment[currentEnvironment].left = mCurrentLimitLeft;

                WorldConstraints wc = GlobalGameObjects.WorldConstraints;
                // The world constraints are changed before the animation. Only the posts and the
                // camera catch up afterwards.
                wc.worldMin.x += pasture_increase; //change pasture size

                if (OnLimitsChanged != null)
                {
                    OnLimitsChanged();
                }

                if (animated)
                {
                    mIsUpdatingPasture = true;

                    mIncreasePastureAnimation = IncreasePastureAnimated(PastureSide.kSideLeft, pasture_increase);

                    StartCoroutine(mIncreasePastureAnimation);
                }
                else
                {
                    //manually remove old limits, execution order is not updating correctly, but would be nicer not to set it manually
                    RemovePastureLimits();

                    LimitPasture(wc); //spawn limiter
                }
            }
        }
        else
        {
            if (mCurrentLimitRight < limitsRight.Length - 1 && !mIsUpdatingPasture)
            {
                mCurrentLimitRight++;

                //how much to move
                float pasture_increase = limitsRight[mCurrentLimitRight].pastureIncrease;

                GlobalGameObjects.FlockManager.maxSheep += limitsRight[mCurrentLimitRight].flockIncrease;
                mCurrentLimitsPerEnvironment[currentEnvironment].right = mCurrentLimitRight;

                WorldConstraints wc = GlobalGameObjects.WorldConstraints;
                wc.worldMax.x += pasture_increase; //change pasture size

                if (OnLimitsChanged != null)
                {
                    OnLimitsChanged();
                }

                if (animated)
                {
                    mIsUpdatingPasture = true;

                    mIncreasePastureAnimation = IncreasePastureAnimated(PastureSide.kSideRight, pasture_increase);

                    StartCoroutine(mIncreasePastureAnimation);
                }
                else
                {
                    //manually remove old limits, execution order is not updating correctly, but would be nicer not to set it manually
                    RemovePastureLimits();

                    LimitPasture(wc); //spawn limiter
                }
            }
        }

        // The unlock check runs on every call, even when no increase happened. The flock limit may
        // already have risen, and CheckUnlocks is evaluated against that.
        List<IIconSupplier> unlockedItems = new List<IIconSupplier>();
        unlockedItems.AddRange(GlobalGameObjects.ShopItemHolder.CheckUnlocks());

        if (unlockedItems.Count > 0)
        {
            List<GameObject> test = new List<GameObject>();

            for (int i = 0; i < unlockedItems.Count; i++)
            {
                test.Add(unlockedItems[i].SupplyIcon());
            }

            MessageSystem.ShowMessage<ItemUnlockMessage>(test);
        }
    }

    /// <summary>
    /// Returns the maximum allowed sheep
    /// </summary>
    /// <returns></returns>
    public int GetNumberOfMaxSheepForMaxPasture()
    {
        int result = maxFlockSizeOnStart;

        // This counts every entry, including index 0. In environments that start with right entry
        // 0 applied, that entry is still part of the total.
        for (int i = 0; i < limitsRight.Length; i++)
        {
            result += limitsRight[i].flockIncrease;
        }

        for (int i = 0; i < limitsLeft.Length; i++)
        {
            result += limitsLeft[i].flockIncrease;
        }

        return result;
    }

    /// <summary>
    /// Checks if the pasture is at its max on both sides
    /// </summary>
    /// <returns></returns>
    public bool CanIncreasePasture()
    {
        // True while either side still has an entry beyond its current index.
        return mCurrentLimitLeft < limitsLeft.Length - 1 || mCurrentLimitRight < limitsRight.Length - 1;
    }

    /// <summary>
    /// Gets the current limit of the left side
    /// </summary>
    /// <returns></returns>
    public int GetCurrentLimitLeft()
    {
        return mCurrentLimitLeft;
    }

    /// <summary>
    /// Gets the current limit of the right side
    /// </summary>
    /// <returns></returns>
    public int GetCurrentLimitRight()
    {
        return mCurrentLimitRight;
    }

    /// <summary>
    /// Gets the item value of the next availale pasture increase
    /// </summary>
    /// <param name="side"></param>
    /// <returns></returns>
    public int GetFlockIncreaseOfNextUpgrade(PastureSide side)
    {
        // Returns 0 when the side has no further entry.
        if (side == PastureSide.kSideLeft && limitsLeft.Length > mCurrentLimitLeft + 1)
        {
            return limitsLeft[mCurrentLimitLeft + 1].flockIncrease;
        }
        else if (side == PastureSide.kSideRight && limitsRight.Length > mCurrentLimitRight + 1)
        {
            return limitsRight[mCurrentLimitRight + 1].flockIncrease;
        }

        return 0;
    }

    /// <summary>
    /// Animates the pasture increase
    /// </summary>
    /// <param name="side"></param>
    /// <param name="offset"></param>
    /// <returns></returns>
    private IEnumerator IncreasePastureAnimated(PastureSide side, float offset)
    {
        mIsUpdatingPasture = true;

        //make sure not to update pasture while we have a popup open, happens quite often, but we dont want animations open behind popups
        while (GlobalGameObjects.PopupManager.IsPopupOpen())
        {
            yield return null;
        }

        //save objects that are going to be moved in a queue
        Queue<GameObject> objectsToBeMoved = new Queue<GameObject>();

        // Only posts on the current side move. Posts with negative x count as left and posts with
        // positive x as right, so a post at exactly x = 0 is never moved.
        GameObject limitterRoot = GameObject.Find(PASTURE_LIMITS_ROOT_NAME);
        for (int i = 0; i < limitterRoot.transform.childCount; i++)
        {
            Transform child = limitterRoot.transform.GetChild(i);

            if ((child.position.x < 0 && side == PastureSide.kSideLeft) ||
                (child.position.x > 0 && side == PastureSide.kSideRight))
            {
                objectsToBeMoved.Enqueue(child.gameObject);
            }
        }

        MasterAudio.PlaySound("IncreasePasture");

        //get camera reference
        CameraController cam = GlobalGameObjects.CameraController;

        //cache for all objects while moving them
        List<AnimatedLimitterObject> movingObjects = new List<AnimatedLimitterObject>();

        Vector3 scrollTarget, objectPosition, targetPosition;

        //based on side we need different parameters
        if (side == PastureSide.kSideLeft)
        {
            scrollTarget = new Vector3(GlobalGameObjects.WorldConstraints.worldMin.x + offset, 0, 0);
            objectPosition = Camera.main.WorldToScreenPoint(scrollTarget);
            targetPosition = objectPosition;
            // The camera scrolls so that the new edge ends up at 20% of the screen width on the
            // left, or 80% on the right.
            targetPosition.x = Screen.width * 0.2f;

            if (mIncreaseSignLeft != null)
            {
                //once we update this pasture limitter, it wont have the increase sign anymore
                bool lastIncrease = mCurrentLimitLeft == limitsLeft.Length - 1;

                movingObjects.Add(new AnimatedLimitterObject(mIncreaseSignLeft, offset, lastIncrease));
            }
        }
        else
        {
            scrollTarget = new Vector3(GlobalGameObjects.WorldConstraints.worldMax.x + offset, 0, 0);
            objectPosition = Camera.main.WorldToScreenPoint(scrollTarget);
            targetPosition = objectPosition;
            targetPosition.x = Screen.width * 0.8f;

            if (mIncreaseSignRight != null)
            {
                //once we update this pasture limitter, it wont have the increase sign anymore
                bool lastIncrease = mCurrentLimitRight == limitsRight.Length - 1;

                movingObjects.Add(new AnimatedLimitterObject(mIncreaseSignRight, offset, lastIncrease));
            }
        }

        cam.ScrollToPoint(scrollTarget, targetPosition, 1);

        yield return null;

        //timer to spawn the moving gameobjects one by one
        float timer = 0.2f;

        //while we are moving objects and stuff left to move
        while (movingObjects.Count > 0 || objectsToBeMoved.Count > 0)
        {
            //if theres stuff left to be moved add it in order and timely
            if (objectsToBeMoved.Count > 0)
            {
                timer -= Time.deltaTime;
                if (timer <= 0)
                {
                    timer = 0.2f;
                    movingObjects.Add(new AnimatedLimitterObject(objectsToBeMoved.Dequeue(), offset));
                }
            }

            //loop backwards so we dont mess up the array index when removing objects
            for (int i = movingObjects.Count - 1; i >= 0; --i)
            {
                //if we skip the animation so just make everything appear fast without glitches/bugs
                bool dontFadeIn = (i == 0 && movingObjects.Count > 1);

                //update animation based on time and return true when animation is done for this object
                if (!movingObjects[i].UpdateAnimation(dontFadeIn))
                {
                    movingObjects.RemoveAt(i);
                }
            }

            yield return null;
        }

        mIsUpdatingPasture = false;
        mIncreasePastureAnimation = null;
    }

    #region Animated_Limitter_Class

    /// <summary>
    /// Wrapper class to animate limitters
    /// Will add a bounce effect until we remove it
    /// </summary>
    private class AnimatedLimitterObject
    {
        private GameObject mGameObject;
        private Vector3 mDefaultScale = Vector3.one;
        private ShadowMeshGenerator mShadow;
        private Vector2 mDefaultShadowScale = Vector3.one;

        private float mOffset;
        private float mTimer;
        private bool mSetPosition;
        private bool mDestroy;

        public AnimatedLimitterObject(GameObject _gameObject, float _offset, bool _destroy = false)
        {
            mGameObject = _gameObject;
            mOffset = _offset;

            mDefaultScale = mGameObject.transform.localScale;
            mDestroy = _destroy;

            mShadow = mGameObject.GetComponent<ShadowMeshGenerator>();

            if (mShadow != null)
            {
                mDefaultShadowScale = mShadow.shadowSize;
            }
        }

        /// <summary>
        /// Animates the object and returns false if animation is done,
        /// the easing function is used on the position aswell, practically moving it without a linear look
        /// </summary>
        /// <param name="dontFadeIn">Usefull if the user skips the animation, then we just make object appear without problems</param>
        /// <returns></returns>
        public bool UpdateAnimation(bool dontFadeIn = false)
        {
            float val = 0;

            // The timer has three phases. In 0..1 and 2..3 it advances one unit per 0.33 s with a
            // small bounce (scale 1 to 1.2 and back). In 1..2 it advances one unit per 0.75 s with
            // sin negative, so the scale drops from 1 to 0 at 1.5 and returns to 1. A full run is
            // about 0.33 + 0.75 + 0.33 ≈ 1.41 s.
            if (mTimer < 1 || mTimer > 2)
            {
                mTimer += Time.deltaTime / 0.33f;

                val = 1 + Mathf.Sin(Mathf.PI * mTimer) * 0.2f;
            }
            else
            {
                mTimer += Time.deltaTime / 0.75f;

                val = 1 + Mathf.Sin(Mathf.PI * mTimer);
            }

            if (dontFadeIn)
            {
                // This caps the timer at 1.5, the point where the scale is 0. The object stays
                // invisible at its new position until the condition is false.
                mTimer = Mathf.Min(mTimer, 1.5f);
            }

            mGameObject.transform.localScale = mDefaultScale * val;

            if (mShadow != null)
            {
                mShadow.shadowSize = mDefaultShadowScale * val;
                mShadow.isStatic = mTimer >= 2;
                mShadow.SetDirty();
            }

            // The move happens at 1.5, when the scale is zero, so the jump is never visible.
            // mSetPosition makes sure the object is moved only once.
            if (mTimer >= 1.5f && !mSetPosition)
            {
                // A sign on its last increase is destroyed while invisible. Returning false drops
                // it from the moving list immediately.
                if (mDestroy)
                {
                    GameObject.Destroy(mGameObject);
                    return false;
                }
                else
                {
                    mSetPosition = true;
                    Vector3 move_offset = new Vector3(mOffset, 0, 0);
                    Vector3 new_position = mGameObject.transform.position + move_offset;

                    //recalculate position without artefacts as they might be hidden at new loaction
                    new_position.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(new_position);
                    mGameObject.transform.position = new_position;
                }
            }

            // After the timer passes 3 the scale is restored exactly, because the sine leaves it
            // slightly off 1.
            if (mTimer <= 3)
            {
                return true;
            }

            mGameObject.transform.localScale = mDefaultScale;

            return false;
        }
    }

    #endregion

    public enum PastureSide { kSideLeft, kSideRight }

    /// <summary>
    /// Wrapper class for values of the pasture limits
    /// </summary>
    [Serializable]
    public class PastureLimit
    {
        public float pastureIncrease; //how much the pasture is getting increased
        public int flockIncrease;     //how much the flock limit is increased
        public ShopItem.CurrencyPrices[] price;           //serialized array for price of the pasture increase
    }

    /// <summary>
    /// Class of active limits for each environment
    /// Represents the indexes of the activated limits in limitfied
    /// </summary>
    public class ActiveLimit
    {
        /// <summary>
        /// -1 means no entry of that side is applied.
        /// </summary>
        public int left = -1, right = -1;

        public ActiveLimit()
        {
            left = -1;
            right = -1;
        }

        public ActiveLimit(int _left, int _right)
        {
            left = _left;
            right = _right;
        }
    }

    /// <summary>
    /// Dictionary for the current active limits per environments
    /// </summary>
    private Dictionary<Environments, ActiveLimit> mCurrentLimitsPerEnvironment = new Dictionary<Environments, ActiveLimit>();

    private int mCurrentLimitLeft = -1;  //the current limit of the left lmit to know what we need to increase on the next unlock
    private int mCurrentLimitRight = -1; //the current limit of the right lmit to know what we need to increase on the next unlock

    /// <summary>
    /// Helper method to remove the old limits, making sure we despawn them properly
    /// </summary>
    public void RemovePastureLimits()
    {
        GameObject limitterRoot = GameObject.Find(PASTURE_LIMITS_ROOT_NAME);
        if (limitterRoot != null)
        {
            Transform root = limitterRoot.transform;

            //iterate backwards to despawn from the end as the objectpool cannot handle while iterating despawning throughts the array
            for (int i = root.childCount - 1; i >= 0; --i)
            {
                if (root.GetChild(i).gameObject.activeSelf)
                {
                    ObjectPool.GetInstance().PoolObject(root.GetChild(i).gameObject, ObjectPool.ObjectType.kPropPastureLimitter, 0, true);
                }
            }

            // DestroyImmediate is needed because Destroy only takes effect at the end of the
            // frame. LimitPasture creates a new root with the same name right after this, and
            // GameObject.Find would otherwise still return the old root.
            DestroyImmediate(limitterRoot);
        }
    }

    /// <summary>
    /// Generates the pasture limits on both sides
    /// </summary>
    /// <param name="worldConstraints"></param>
    public void LimitPasture(WorldConstraints worldConstraints)
    {
        // Despite its name, this is the extent along world z (worldMin.y..worldMax.y). Posts are
        // laid out along z, at the x of each side.
        float worldSizeX = worldConstraints.worldMax.y - worldConstraints.worldMin.y;
        WorldGenerator WG = GlobalGameObjects.WorldGenerator;

        float sizeOfPasturePart = 1.66f; //size of single pasture limiters
        GameObject pastureLimitRoot = new GameObject();
        pastureLimitRoot.name = PASTURE_LIMITS_ROOT_NAME;
        pastureLimitRoot.transform.position = Vector3.zero;

        // For an extent of 10: floor(10 / 1.66) = 6. With j <= 6 that gives 7 posts per side, at z
        // offsets 0, 1.66, ... 9.96.
        int numberOfParts = Mathf.FloorToInt(worldSizeX / sizeOfPasturePart);

        //loop to create both sides of the pasture
        for (int i = 0; i < 2; ++i)
        {
            float posX;

            if (i % 2 == 0)
            {
                posX = worldConstraints.worldMin.x;
            }
            else
            {
                posX = worldConstraints.worldMax.x;
            }

            for (int j = 0; j <= numberOfParts; ++j)
            {
                //calculate positions and groundheights for all limitters
                float posZ = UnityEngine.Random.Range(-0.25f, 0.25f) + posX;
                float posY = j * sizeOfPasturePart + worldConstraints.worldMin.y;
                float posG = WG.GetGroundHeight(posZ, posY);

                Vector3 targetPosition = new Vector3(posZ, posG, posY);

                //spawn pasture limit
                GameObject aPastureLimiterObj = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPropPastureLimitter, 0,
                    false, true, targetPosition);
                aPastureLimiterObj.GetComponent<SaveGameObjectPool>().save = false;
                aPastureLimiterObj.transform.name = "PastureLimitter";
                aPastureLimiterObj.layer = LayerMask.GetMask("Default");
                aPastureLimiterObj.transform.parent = pastureLimitRoot.transform;
                // A high input priority lets taps on the posts take precedence over lower-priority
                // handlers.
                aPastureLimiterObj.GetComponent<InputHandler>().SetPriority(100);

            }
        }

        //make sure to update the pasture increase signs abovew the new limitters
        if (mIncreaseSignLeft != null)
        {
            //if it is the last limitter remove the increase sign
            if (mCurrentLimitLeft < limitsLeft.Length - 1)
            {
                Vector3 signPos = new Vector3(worldConstraints.worldMin.x, 0, worldConstraints.worldMin.y + 1);
                signPos.y = WG.GetGroundHeight(signPos);

                mIncreaseSignLeft.transform.position = signPos;
            }
            else
            {
                ObjectPool.GetInstance().PoolObject(mIncreaseSignLeft, ObjectPool.ObjectType.kPropIncreasePastureSign, 0, true);
                mIncreaseSignLeft = null;
            }
        }

        if (mIncreaseSignRight != null)
        {
            //if it is the last limitter remove the increase sign
            if (mCurrentLimitRight < limitsRight.Length - 1)
            {
                Vector3 signPos = new Vector3(worldConstraints.worldMax.x, 0, worldConstraints.worldMin.y + 1);
                signPos.y = WG.GetGroundHeight(signPos);

                mIncreaseSignRight.transform.position = signPos;
            }
            else
            {
                ObjectPool.GetInstance().PoolObject(mIncreaseSignRight, ObjectPool.ObjectType.kPropIncreasePastureSign, 0, true);
                mIncreaseSignRight = null;
            }
        }
    }

    /// <summary>
    /// Checks if the pasture is currently being updated
    /// </summary>
    /// <returns></returns>
    public bool PastureGetsUpdated()
    {
        return mIsUpdatingPasture;
    }

    #region Popups

    /// <summary>
    /// Opens the pasture increase popup
    /// </summary>
    /// <param name="side"></param>
    public void OpenPastureIncreasePopup(PastureSide side, Transform follow = null)
    {
        if (follow != null)
        {
            // Nothing happens if a popup of the same type is already open, so repeated taps do not
            // stack popups. A non-null follow selects the anchored "too small" popup.
            if (PopupQueue.currentlyOpenPopupParameters != null && PopupQueue.currentlyOpenPopupParameters is PopupQueue.PopupPastureTooSmallParameters)
            {
                return;
            }

            PopupQueue.PopupPastureTooSmallParameters param = new PopupQueue.PopupPastureTooSmallParameters();
            param.Title = galrerel.Language.Get("T_POPUP_INCREASE_PASTURE");
            param.FlockSizeIncrease = GetFlockIncreaseOfNextUpgrade(side);
            param.Prices = GetPriceForUpgrade(side);
            param.ShouldPause = false;
            param.CallbackConfirm = new global::System.Action(() => { CheckResourcesToIncreasePasture(side); });
            param.ResourceDisplayVisibility = PopupQueue.Visibility.kOpen;
            param.FlockSizeVisibility = PopupQueue.Visibility.kShow;
            param.FollowedTransform = follow;
            param.AddBackgroundPlane = true;

            PopupQueue.CreatePopup<PopupPastureTooSmall>(param);
        }
        else
        {
            if (PopupQueue.currentlyOpenPopupParameters != null && PopupQueue.currentlyOpenPopupParameters is PopupQueue.PopupIncreasePastureParameters)
            {
                return;
            }

            PopupQueue.PopupIncreasePastureParameters param = new PopupQueue.PopupIncreasePastureParameters();
            param.Title = galrerel.Language.Get("T_POPUP_INCREASE_PASTURE");
            param.FlockSizeIncrease = GetFlockIncreaseOfNextUpgrade(side);
            param.Prices = GetPriceForUpgrade(side);
            param.CallbackConfirm = new global::System.Action(() => { CheckResourcesToIncreasePasture(side); });
            param.ResourceDisplayVisibility = PopupQueue.Visibility.kOpen;
            param.FlockSizeVisibility = PopupQueue.Visibility.kShow;
            param.AddBackgroundPlane = true;

            PopupQueue.CreatePopup<PopupIncreasePasture>(param);
        }
    }

    private void CheckResourcesToIncreasePasture(PastureSide side)
    {
        ResourceManager Resources = GlobalGameObjects.ResourceManager;

        // All required resources must be present. Otherwise a gem popup covers the missing amounts
        // and then runs the same increase.
        bool hasResources = true;
        List<ShopItem.CurrencyPrices> requiredResourceArray = GetPriceForUpgrade(side).ToList();

        foreach (ShopItem.CurrencyPrices sp in requiredResourceArray)
        {
            hasResources = hasResources && Resources.HasResource(sp.resource, sp.amount);
        }

        if (hasResources)
        {
            IncreasePastureSize(side);
        }
        else
        {
            int gemCost = ResourceManager.GetGemCostForMissingResources(requiredResourceArray);
            var missingResources = ResourceManager.GetMissingResources(requiredResourceArray);

            ResourceManager.CreatePayWithGemsPopup(() => { IncreasePastureSize(side); }, null, gemCost, missingResources, true);
        }
    }

    private void IncreasePastureSize(PastureSide side)
    {
        ResourceManager Resources = GlobalGameObjects.ResourceManager;

        int totalSpent = 0;
        foreach (ShopItem.CurrencyPrices sp in GetPriceForUpgrade(side))
        {
            // Paying only what is owned matters when the shortfall was covered with gems: a
            // resource is never taken below zero. totalSpent still counts the full price.
            int amount = Mathf.Min(sp.amount, Resources.ResourceAmounts[sp.resource]);
            // Pay
            Resources.UseResource(sp.resource, amount, true);

            if (amount > 0)
            {
                // log resources
                GoogleAnalyticsHandler.LogEvent("SPENT_RESOURCE_" + sp.resource.ToString().ToUpper(), "increase pasture", amount);
            }

            totalSpent += sp.amount;
        }

        GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeIncreasePasture>(1, true, ItemEnum.PlaceHolder, transform.position + Vector3.up);
        TutorialSystem.GetInstance().FinishTutorial<TutorialIncreasePasture>(0, false, transform.position + Vector3.up, null);

        IncreasePasture(side);

        // log pasture increase
        GoogleAnalyticsHandler.LogEvent("INCREASE_PASTURE", "INCREASE_PASTURE_" + (side == PastureSide.kSideLeft ? mCurrentLimitLeft : mCurrentLimitRight), totalSpent);
    }

    /// <summary>
    /// Gets the price for the next pasture increase
    /// </summary>
    /// <param name="side"></param>
    /// <returns></returns>
    public ShopItem.CurrencyPrices[] GetPriceForUpgrade(PastureSide side)
    {
        if (side == PastureSide.kSideLeft)
        {
            // Returns null once the last entry is reached, because there is no next upgrade.
            if (mCurrentLimitLeft == limitsLeft.Length - 1)
            {
                return null;
            }

            return limitsLeft[mCurrentLimitLeft + 1].price;
        }
        else
        {
            if (mCurrentLimitRight == limitsRight.Length - 1)
            {
                return null;
            }

            return limitsRight[mCurrentLimitRight + 1].price;
        }
    }
    #endregion

    #region Serialize and Deserialize

    /// <summary>
    /// Loads limits form save
    /// </summary>
    /// <param name="attributes"></param>
    public void OnLoad(List<Type> attributes)
    {
        Environments[] validEnvironments = (Environments[])Enum.GetValues(typeof(Environments));
        for (int i = 0; i < validEnvironments.Length; ++i)
        {
            if (validEnvironments[i] != Environments.kUndefined && !mCurrentLimitsPerEnvironment.ContainsKey(validEnvironments[i]))
            {
                // Only the default environment starts with nothing bought on both sides. Every
                // other environment starts with right entry 0 already applied. Environments
                // already present from the save are left untouched.
                if (validEnvironments[i] == Environments.kDefault)
                {
                    mCurrentLimitsPerEnvironment.Add(validEnvironments[i], new ActiveLimit());
                }
                else
                {
                    mCurrentLimitsPerEnvironment.Add(validEnvironments[i], new ActiveLimit(-1, 0));
                }
            }
        }

        // OnLoad runs as part of loading, so these subscriptions are made per load. The limits are
        // rebuilt after loading, after a cloud reload or main menu, and on an environment switch
        // that is not a save reload.
        GlobalGameObjects.StateHandler.OnStateChanged += OnGameStateChanged;
        GlobalGameObjects.EnvironmentsManager.OnEnvironmentChanged += OnEnvironmentChanged;

        if (GlobalGameObjects.SaveGameManager != null)
        {
            GlobalGameObjects.SaveGameManager.OnFinishedLoading += OnFinishedLoading;
        }
    }

    /// <summary>
    /// OnFinishedLoading callback from savegamemanager
    /// </summary>
    private void OnFinishedLoading()
    {
        UpdatePastureLimits();
    }

    /// <summary>
    /// On game state change update limits in case we come from save manager reload
    /// </summary>
    /// <param name="previous"></param>
    /// <param name="current"></param>
    private void OnGameStateChanged(StateHandler.State previous, StateHandler.State current)
    {
        if (previous == StateHandler.State.CloudSaveReload || previous == StateHandler.State.MainMenu)
        {
            UpdatePastureLimits();
        }
    }

    /// <summary>
    /// On Environment Changed
    /// </summary>
    /// <param name="savegameReload"></param>
    private void OnEnvironmentChanged(bool savegameReload)
    {
        if (!savegameReload)
        {
            UpdatePastureLimits();
        }
    }

    /// <summary>
    /// Remove old pasture limits again and set the limit according to environment
    /// </summary>
    private void UpdatePastureLimits()
    {
        // The flag blocks IncreasePasture while the limits are rebuilt. A stopped animation
        // coroutine never reaches its own reset, so the flag is cleared at the end of this method.
        mIsUpdatingPasture = true;

        if (mIncreasePastureAnimation != null)
        {
            StopCoroutine(mIncreasePastureAnimation);
            mIncreasePastureAnimation = null;
        }

        WorldConstraints wc = GlobalGameObjects.WorldConstraints;
        Environments currentEnvironment = GlobalGameObjects.EnvironmentsManager.CurrentEnvironment;
        // Index -1 means no upgrade is bought. Index k means entries 0..k of the array are
        // applied.
        int activeLimitIndexLeft = mCurrentLimitsPerEnvironment[currentEnvironment].left;
        int activeLimitIndexRight = mCurrentLimitsPerEnvironment[currentEnvironment].right;

        // This walks the live index one step at a time towards the index saved for the
        // environment, applying or reverting each entry's flock and width change. For example,
        // going from -1 to 1 adds entries 0 and 1, and going from 1 back to -1 subtracts them in
        // reverse. Increments happen before applying and decrements after reverting, so the same
        // entry is used both ways.
        while (mCurrentLimitLeft != activeLimitIndexLeft)
        {
            if (mCurrentLimitLeft < activeLimitIndexLeft)
            {
                mCurrentLimitLeft++;
                GlobalGameObjects.FlockManager.maxSheep += limitsLeft[mCurrentLimitLeft].flockIncrease;
                // The left side grows towards negative x, hence the subtraction.
                wc.worldMin.x -= limitsLeft[mCurrentLimitLeft].pastureIncrease;
            }
            else
            {
                GlobalGameObjects.FlockManager.maxSheep -= limitsLeft[mCurrentLimitLeft].flockIncrease;
                wc.worldMin.x += limitsLeft[mCurrentLimitLeft].pastureIncrease;
                mCurrentLimitLeft--;
            }
        }

        while (mCurrentLimitRight != activeLimitIndexRight)
        {
            if (mCurrentLimitRight < activeLimitIndexRight)
            {
                mCurrentLimitRight++;
                GlobalGameObjects.FlockManager.maxSheep += limitsRight[mCurrentLimitRight].flockIncrease;
                wc.worldMax.x += limitsRight[mCurrentLimitRight].pastureIncrease;
            }
            else
            {
                GlobalGameObjects.FlockManager.maxSheep -= limitsRight[mCurrentLimitRight].flockIncrease;
                wc.worldMax.x -= limitsRight[mCurrentLimitRight].pastureIncrease;
                mCurrentLimitRight--;
            }
        }

        // Signs are placed first so that LimitPasture can move them onto the new fence line or
        // pool them at the last limit.
        SpawnSigns();
        RemovePastureLimits();
        LimitPasture(GlobalGameObjects.WorldConstraints);

        if (OnLimitsChanged != null)
        {
            OnLimitsChanged();
        }

        mIsUpdatingPasture = false;
    }
    #endregion
}
