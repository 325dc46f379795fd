/*
 * Keeps a puddle's rainAmount and its Consumable in step, with consumeValue = rainAmount /
 * maxRainAmount × maxConsumeValue, and drains the Consumable over time. OnCreated sets
 * maxRainAmount to 200 and caches the Consumable, which OnActivated and HitByRain then use.
 * OnActivated picks a random starting amount and starts the endless drain loop. Rain is added to
 * the Consumable gradually over the rain interval, and the savegame properties convert the
 * Consumable's value back into a rain amount.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Cloud;


public class PuddleWaterController : RainTarget, IPoolable, ISavegameSerializeable {

    private Consumable mConsumable = null;

    public float scaleInterval;
    private bool mCanRemovePuddle = false;

    private float _consumeValueLossPerMinute = 1f;
    /// <summary>
    /// Drain steps per minute; 600 gives one step every 0.1 seconds.
    /// </summary>
    private float mUpdatesPerMinute = 600f;
    private static float SECONDS_PER_MINUTE = 60f;
    private float mStartRainAmount = -1;


    public float minStartWater;
    public float maxStartWater;

    [SaveGameValue]
    public float consumeValueLossPerMinute {
        get {
            return _consumeValueLossPerMinute;
        }
        set {
            _consumeValueLossPerMinute = value;
        }
    }

    [SaveGameValue] 
    public float saveRainAmount {
        get {
            if (mConsumable != null) {
                // Reverses the rain-to-consume mapping; for example, consumeValue 25 of 100 with
                // maxRainAmount 200 saves 50.
                return mConsumable.consumeValue / mConsumable.maxConsumeValue * maxRainAmount;
            }
            return rainAmount;
        } 
        set {
            rainAmount = value;
        }
    }

    [DefaultSaveGameValue]
    public float startRainAmount {
        get {
            // Each read returns a fresh random value within [minStartWater, maxStartWater].
            return UnityEngine.Random.Range(minStartWater, maxStartWater);
        } set {
            rainAmount = value;
        }
    }

    IEnumerator SetWaterValue() {
        // Waiting until the end of the frame lets this pick up the rainAmount that OnActivated
        // assigns after starting the coroutine.
        yield return new WaitForEndOfFrame();
        mConsumable.consumeValue     = rainAmount/maxRainAmount * mConsumable.maxConsumeValue;
    }

    IEnumerator HandleWaterLoss() {
        while (true) {
            yield return new WaitForSeconds(SECONDS_PER_MINUTE / mUpdatesPerMinute);
            // While removal is disabled, draining pauses once waterValue is at or below two
            // seconds' worth of loss; at the default rate that is 1 / 60 × 2 ≈ 0.033.
            if (!mCanRemovePuddle && mConsumable.waterValue <= consumeValueLossPerMinute/SECONDS_PER_MINUTE*2f) continue;
            // Each step removes 1/600 of the per-minute loss, so 600 steps a minute add up to the
            // full rate.
            mConsumable.consumeValue    -= consumeValueLossPerMinute / mUpdatesPerMinute;
        }
    }

    /// <summary>
    /// Interpolates each axis separately; Mathf.Lerp clamps t to [0, 1].
    /// </summary>
    Vector3 Vec3Lerp(Vector3 start, Vector3 target, float t) {
        Vector3 p;
        p.x = Mathf.Lerp(start.x, target.x, t);                
        p.y = Mathf.Lerp(start.y, target.y, t);
        p.z = Mathf.Lerp(start.z, target.z, t);
        return p;
    }

    public void EnablePuddleRemoval() {
    	mCanRemovePuddle = true;
    }

    public void DisablePuddleRemoval() {
    	mCanRemovePuddle = false;        
    }

    /// <summary>
    /// Ends the endless drain loop; OnActivated starts it again.
    /// </summary>
    void OnDisable() {
        StopAllCoroutines();
    }

    public override void OnMaxRainAmountReached() {
    }

    IEnumerator InterpolateConsumeValue(float difference, float duration) {
        float timer = 0;
        // Spreads the difference over the duration in per-frame slices of difference × deltaTime /
        // duration; for example, 10 over 0.5 s at 0.1 s frames adds 2 per frame. The last frame
        // can push the total slightly past the difference.
        while (timer < duration) {
            timer += Time.deltaTime;
            mConsumable.consumeValue += difference*(Time.deltaTime/duration);
            yield return new WaitForEndOfFrame();
        }
        // A zero or negative duration skips the loop, so the whole difference is applied at once.
        if (duration <= 0) {
            mConsumable.consumeValue += difference;
        }
        yield return null;
    }

    public override float HitByRain(float amount) {
        float rest = base.HitByRain(amount);
        // Converts the incoming rain into consume units; for example, amount 20 with maxRainAmount
        // 200 and maxConsumeValue 100 adds 10 over the rain interval.
        StartCoroutine(InterpolateConsumeValue((amount/maxRainAmount) * mConsumable.maxConsumeValue, RainController.TIME_BETWEEN_RAIN_ON_TARGETS));

        return rest;
    }

    public void OnLoad(List<Type> attributes) {
        // A positive mStartRainAmount overrides the loaded rainAmount; at its initial value of -1
        // the loaded amount stands.
        if (mStartRainAmount > 0) {
            rainAmount = mStartRainAmount;
        }
        mConsumable = GetComponent<Consumable>();
        mConsumable.consumeValue     = rainAmount/maxRainAmount * mConsumable.maxConsumeValue;
    }

    public void OnCreated() {
    	// Sets a fixed cap of 200 and no per-second rain loss, so the puddle shrinks only through
    	// HandleWaterLoss.
    	maxRainAmount = 200;
    	rainLostPerSecond = 0;
        mConsumable = GetComponent<Consumable>();
    }

    public void OnActivated() {
        // Allowing removal lets the drain loop run without the low-water pause.
        mCanRemovePuddle = true;
        StartCoroutine (HandleWaterLoss());
        StartCoroutine(SetWaterValue());

        rainAmount = UnityEngine.Random.Range(minStartWater, maxStartWater);
        mConsumable.consumeValue = rainAmount / maxRainAmount * mConsumable.maxConsumeValue;
    }

    public void OnDeactivated() {
    }

    public int GetPoolPriority() {
        return 1;
    }

    public override void OnDrench() {

    }
}
