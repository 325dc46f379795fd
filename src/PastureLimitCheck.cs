using System;
using UnityEngine;

/// <summary>
/// On an object of the world that may lie beyond the pasture's current limits (e.g. a toy
/// standing outside the fence). While it is outside, isOutsidePasture is set and the object pool
/// does not count it as an object of the pasture. Once the pasture grows over it, it is added to
/// the pasture's objects and OnUnlock is called.
/// </summary>
public class PastureLimitCheck : MonoBehaviour
{
    public bool isOutsidePasture = false;

    public Action OnUnlock;

    private PastureLimitter mPastureLimitter = null;
    private bool mAddedToPasture = false;

    void OnEnable()
    {
        mPastureLimitter = GlobalGameObjects.PastureLimitter;
        if (mPastureLimitter != null)
        {
            mPastureLimitter.OnLimitsChanged += CheckInsideLimits;
        }
    }

    void OnDisable()
    {
        if (mPastureLimitter != null)
        {
            mPastureLimitter.OnLimitsChanged -= CheckInsideLimits;
            mPastureLimitter = null;
        }
        // A pooled object leaves the pasture's objects.
        mAddedToPasture = false;
    }

    /// <summary>
    /// Compares the object's position with the pasture's x range (WorldConstraints worldMin.x to
    /// worldMax.x). An object coming inside is added to the pasture's objects and unlocked.
    /// </summary>
    public void CheckInsideLimits()
    {
        WorldConstraints worldConstraints = GlobalGameObjects.WorldConstraints;
        if (worldConstraints == null)
        {
            return;
        }

        float x = transform.position.x;
        bool outside = x < worldConstraints.worldMin.x || x > worldConstraints.worldMax.x;
        SaveGameObjectPool poolObject = GetComponent<SaveGameObjectPool>();

        if (outside)
        {
            isOutsidePasture = true;
            mAddedToPasture = false;
            // e.g. a toy of the save game, which the pool hands out into the pasture
            if (poolObject != null && ObjectPool.isInitialized)
            {
                ObjectPool.GetInstance().GetObjectsInPasture(poolObject.type).Remove(gameObject);
            }
            return;
        }

        bool wasOutside = isOutsidePasture;
        isOutsidePasture = false;

        if (poolObject != null && ObjectPool.isInitialized && !mAddedToPasture)
        {
            mAddedToPasture = true;
            ObjectPool.GetInstance().AddObjectToObjectsInPasture(gameObject, poolObject.type);
        }

        if (wasOutside && OnUnlock != null)
        {
            OnUnlock();
        }
    }
}
