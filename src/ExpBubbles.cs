using UnityEngine;

/// <summary>
/// Experience that flies to the experience display. Spawn takes bubbles from the object pool
/// (kDefaultExpBubble) at a place in the world and shares the experience among them. One after
/// another the bubbles fly in a bowed line to the level bubble of the ExperienceDisplay, shrinking
/// on the way; on arrival a bubble goes back to the pool and adds its share to PlayerStats.
/// PlayerStats puts level-ups off while bubbles are out, so the bar fills first and the last
/// bubble (pooled before it adds its share) lets the level-up through.
/// The flight runs on real time, so it also ends while the game is paused.
/// </summary>
public class ExpBubbles : MonoBehaviour
{
    private const int MAX_BUBBLES = 10;
    private const float SPAWN_INTERVAL = 0.1f;
    private const float SPAWN_SPREAD = 0.4f;
    private const float END_SCALE = 0.5f;

    private int mExperience = 0;
    private float mDelay;
    private float mTimer;
    private float mDuration;
    private float mMotionOffset;
    private Vector3 mStartPosition;
    private Vector3 mStartScale = Vector3.one;

    /// <summary>
    /// Sends amount experience from worldPos to the experience display, in up to MAX_BUBBLES
    /// bubbles. Without a pool to take bubbles from, the experience is added at once.
    /// </summary>
    public static void Spawn(int amount, Vector3 worldPos)
    {
        if (amount <= 0)
        {
            return;
        }

        int count = Mathf.Min(amount, MAX_BUBBLES);
        for (int i = 0; i < count; i++)
        {
            // The remainder goes to the first bubbles: 21 in 10 bubbles gives one 3 and nine 2s.
            int share = amount / count + (i < amount % count ? 1 : 0);

            GameObject bubbleObject = null;
            if (ObjectPool.isInitialized)
            {
                Vector3 position = worldPos + new Vector3(
                    Random.Range(-SPAWN_SPREAD, SPAWN_SPREAD),
                    Random.Range(-SPAWN_SPREAD, SPAWN_SPREAD),
                    0f);
                bubbleObject = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kDefaultExpBubble, 0, false, true, position);
            }

            if (bubbleObject == null)
            {
                AddExperience(share);
                continue;
            }

            // A bubble is only on its way; it is not written to the save game.
            SaveGameObjectPool saveGameObject = bubbleObject.GetComponent<SaveGameObjectPool>();
            if (saveGameObject != null)
            {
                saveGameObject.save = false;
            }

            ExpBubbles bubble = bubbleObject.GetComponent<ExpBubbles>();
            if (bubble == null)
            {
                bubble = bubbleObject.AddComponent<ExpBubbles>();
            }
            bubble.Launch(share, i * SPAWN_INTERVAL);
        }
    }

    private void Launch(int experience, float delay)
    {
        mExperience = experience;
        mDelay = delay;
        mTimer = 0f;
        // 0.85 to 1.15 s spreads the arrivals, like the resources that fly to their display.
        mDuration = Random.Range(0.85f, 1.15f);
        mMotionOffset = Random.Range(-0.3f, 0.3f);
        mStartPosition = transform.position;
        mStartScale = transform.localScale;
    }

    private void Update()
    {
        if (mExperience <= 0)
        {
            return;
        }

        float deltaTime = RealTimesystem.RealDeltaTime;
        if (mDelay > 0f)
        {
            mDelay -= deltaTime;
            return;
        }

        Vector3 target;
        if (!TryGetTargetPosition(out target))
        {
            // Nothing to fly to (no experience display): the experience is added at once.
            Arrive();
            return;
        }

        mTimer = Mathf.Min(mTimer + deltaTime / mDuration, 1f);

        // Perpendicular to the line of flight; the sine is zero at both ends and bows the path in
        // the middle.
        float angle = Mathf.Atan2(target.y - mStartPosition.y, target.x - mStartPosition.x) + Mathf.PI * 0.5f;
        float offsetStrength = mMotionOffset * Mathf.Sin(mTimer * Mathf.PI);
        Vector3 offset = new Vector3(Mathf.Cos(angle) * offsetStrength, Mathf.Sin(angle) * offsetStrength, 0f);
        transform.position = Vector3.Lerp(mStartPosition, target, mTimer) + offset;
        transform.localScale = Vector3.Lerp(mStartScale, mStartScale * END_SCALE, mTimer);

        if (mTimer >= 1f)
        {
            Arrive();
        }
    }

    /// <summary>
    /// The level bubble of the experience display sits in the UI camera's world; it is taken to
    /// the main camera's world at the bubble's depth.
    /// </summary>
    private bool TryGetTargetPosition(out Vector3 target)
    {
        target = mStartPosition;
        ExperienceDisplay display = GlobalGameObjects.ExperienceDisplay;
        if (display == null)
        {
            return false;
        }

        target = display.GetBubblePosition();
        Camera uiCamera = GlobalGameObjects.UICamera;
        Camera mainCamera = Camera.main;
        if (uiCamera != null && mainCamera != null && uiCamera != mainCamera)
        {
            Vector3 screenPosition = uiCamera.WorldToScreenPoint(target);
            screenPosition.z = mStartPosition.z - mainCamera.transform.position.z;
            target = mainCamera.ScreenToWorldPoint(screenPosition);
        }
        return true;
    }

    private void Arrive()
    {
        int experience = mExperience;
        mExperience = 0;
        transform.localScale = mStartScale;

        // Back to the pool first: while bubbles are out PlayerStats holds level-ups back.
        ObjectPool.GetInstance().TryToPoolObject(gameObject);
        AddExperience(experience);
    }

    /// <summary>
    /// A bubble taken away before it arrived (pooled or removed with its scene) still adds its
    /// experience.
    /// </summary>
    private void OnDisable()
    {
        if (mExperience > 0)
        {
            int experience = mExperience;
            mExperience = 0;
            transform.localScale = mStartScale;
            AddExperience(experience);
        }
    }

    private static void AddExperience(int experience)
    {
        PlayerStats playerStats = GlobalGameObjects.PlayerStats;
        if (playerStats != null && experience > 0)
        {
            playerStats.Experience += experience;
        }
    }
}
