/*
 * Chooses and tracks which pooled tombstone prefab variations are on the map, creates a tombstone
 * when a sheep dies, and animates it into view. Start sizes two in-use flag arrays, one for normal
 * and one for special variations, from the pool's variation counts; CreateTombstoneForSheep reads
 * them to pick a free variation, marks it, records death statistics and hands the sheep's traits
 * to Tombstone.Init. Tombstone instances mark and free their own slot through SetVariationUsed
 * when loaded or returned to the pool. The revive gem constants here feed Tombstone's price
 * calculation.
 */
using System.Collections;
using System.Linq;

using UnityEngine;

public class TombstoneManager : MonoBehaviour {
    public const int GEM_COST_FOR_REVIVE_MIN = 5;

    public const int GEM_COST_FOR_REVIVE_INCREASE = 10;

    public const int GEM_COST_FOR_REVIVE = 25;

    private bool[] mSpecialTombstoneVariationInUse;

    private bool[] mTombstoneVariationInUse;

    private void Start() {
        this.mSpecialTombstoneVariationInUse = new bool[ObjectPool.GetInstance().GetVariationCount(ObjectPool.ObjectType.kPropTombstoneSpecial)];
        this.mTombstoneVariationInUse = new bool[ObjectPool.GetInstance().GetVariationCount(ObjectPool.ObjectType.kPropTombstone)];
    }

    /// <summary>
    /// Indexes the array directly, so variation must be below the pool's count for the chosen kind;
    /// Tombstone only calls this with a non-negative index.
    /// </summary>
    public void SetVariationUsed(int variation, bool used, bool special) {
        if (special) {
            this.mSpecialTombstoneVariationInUse[variation] = used;
        }
        else {
            this.mTombstoneVariationInUse[variation] = used;
        }
    }

    /// <summary>
    /// Both lookups run first, then a coin flip picks the kind, overridden when only one kind has a
    /// free slot. Example: special free at 2 and normal at -1 forces special; special at -1 forces
    /// normal whatever the flip. When neither kind is free the normal pool is asked for variation 0
    /// with its third argument set, and -1 reaches Init, so that tombstone never marks or frees a
    /// slot.
    /// </summary>
    public void CreateTombstoneForSheep(FlockSheep sheep) {
        Tombstone tombstone;
        GameObject gameObject = null;
        int availableSpecialVariant = this.GetAvailableSpecialVariant();
        int availableVariant = this.GetAvailableVariant();
        bool special = Random.Range(0, 2) == 0;
        if (availableSpecialVariant != -1 && availableVariant == -1) {
            special = true;
        }
        else if (availableSpecialVariant == -1) {
            special = false;
        }

        if (special) {
            // Spawned at (100, 100, 100); Tombstone.PlaceObject moves it once Init receives the
            // position below.
            gameObject = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPropTombstoneSpecial, availableSpecialVariant, false, true, new Vector3(100f, 100f, 100f), null);
            this.mSpecialTombstoneVariationInUse[availableSpecialVariant] = true;
        }
        else if (availableVariant != -1) {
            gameObject = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPropTombstone, availableVariant, false, true, new Vector3(100f, 100f, 100f), null);
            this.mTombstoneVariationInUse[availableVariant] = true;
        }
        else {
            gameObject = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPropTombstone, 0, true, true, new Vector3(100f, 100f, 100f), null);
        }

        SheepColor woolColorType = sheep.GetComponent<BaseAnimationController>().GetWoolColorType();
        AnimatedSprite.HatType hatType = AnimatedSprite.HatType.kNone;
        HatSpriteProvider.Hat hat = HatSpriteProvider.Hat.kHatNone;
        // Babies keep no hat; a hat type is read only when a hat sprite was found.
        if (!sheep.IsBaby()) {
            hat = sheep.GetComponent<SheepAnimationController>().GetHatSprite();
        }

        if (hat != HatSpriteProvider.Hat.kHatNone) {
            hatType = sheep.GetComponent<SheepAnimationController>().GetHatType();
        }

        Tombstone.CauseOfDeath causeOfDeath = sheep.GetCauseOfDeath();
        // Each known cause logs an analytics event and raises both its own counter and the overall
        // death counter; any other value is only logged and counts nowhere.
        switch (causeOfDeath) {
            case Tombstone.CauseOfDeath.kDehydration:
                GoogleAnalyticsHandler.LogEvent("SHEEP_DEATH_CAUSE", "dehydration", 0);
                GlobalGameObjects.StatisticsManager.UpdateStatisticsToken(StatisticsManager.StatisticsTokenIdentifier.DeathThirst, 1f, true);
                GlobalGameObjects.StatisticsManager.UpdateStatisticsToken(StatisticsManager.StatisticsTokenIdentifier.SheepDeaths, 1f, true);
                break;

            case Tombstone.CauseOfDeath.kHypothermia:
                GoogleAnalyticsHandler.LogEvent("SHEEP_DEATH_CAUSE", "hypothermia", 0);
                GlobalGameObjects.StatisticsManager.UpdateStatisticsToken(StatisticsManager.StatisticsTokenIdentifier.DeathFrozen, 1f, true);
                GlobalGameObjects.StatisticsManager.UpdateStatisticsToken(StatisticsManager.StatisticsTokenIdentifier.SheepDeaths, 1f, true);
                break;

            case Tombstone.CauseOfDeath.kLightning:
                GoogleAnalyticsHandler.LogEvent("SHEEP_DEATH_CAUSE", "lightning", 0);
                GlobalGameObjects.StatisticsManager.UpdateStatisticsToken(StatisticsManager.StatisticsTokenIdentifier.DeathLightning, 1f, true);
                GlobalGameObjects.StatisticsManager.UpdateStatisticsToken(StatisticsManager.StatisticsTokenIdentifier.SheepDeaths, 1f, true);
                break;

            case Tombstone.CauseOfDeath.kPoisoning:
                GoogleAnalyticsHandler.LogEvent("SHEEP_DEATH_CAUSE", "poisoning", 0);
                GlobalGameObjects.StatisticsManager.UpdateStatisticsToken(StatisticsManager.StatisticsTokenIdentifier.DeathPoison, 1f, true);
                GlobalGameObjects.StatisticsManager.UpdateStatisticsToken(StatisticsManager.StatisticsTokenIdentifier.SheepDeaths, 1f, true);
                break;

            case Tombstone.CauseOfDeath.kStarvation:
                GoogleAnalyticsHandler.LogEvent("SHEEP_DEATH_CAUSE", "starvation", 0);
                GlobalGameObjects.StatisticsManager.UpdateStatisticsToken(StatisticsManager.StatisticsTokenIdentifier.DeathHunger, 1f, true);
                GlobalGameObjects.StatisticsManager.UpdateStatisticsToken(StatisticsManager.StatisticsTokenIdentifier.SheepDeaths, 1f, true);
                break;

            default:
                UnityEngine.Debug.Log("invalid cause of death");
                break;
        }

        tombstone = gameObject.GetComponent<Tombstone>();
        Vector3 position = sheep.transform.position;
        position.z += 0.01f;
        // y is replaced by the ground height under the shifted x and z, and PlaceObject then
        // searches for a free spot around this point.
        position.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(position.x, position.z);
        tombstone.Init((int) causeOfDeath, sheep.Name, special ? availableSpecialVariant : availableVariant, special, (int) sheep.GetWoolSize(), sheep.reviveCount, hat, hatType, color: woolColorType, gender: sheep.gender, statisticsLifetime: sheep.statisticsLifeTime, position: position);
        // Keeps Tombstone.Start from resetting the zero scale set next, so ShowTombstone controls
        // the grow-in.
        tombstone.isFirstStart = true;
        gameObject.transform.localScale = Vector3.zero;

        // These are the manager's own child renderers; ShowTombstone, started after this, turns
        // them back on.
        SpriteRenderer[] renderers = this.GetComponentsInChildren<SpriteRenderer>(true).ToArray<SpriteRenderer>();
        for (int i = 0; i < renderers.Length; i++) {
            renderers[i].enabled = false;
        }
        StartCoroutine(ShowTombstone(gameObject));
    }

    /// <summary>
    /// Holds the tombstone at zero scale and zero shadow for 1.25 seconds, then grows both linearly
    /// over 0.25 seconds: at timer 1.375 progress is 0.5, giving half scale and half shadow.
    /// Highlighting stays off until the end, and the final assignments snap scale and shadow to
    /// their targets, since the last frame can leave progress above 1 for the shadow.
    /// </summary>
    private IEnumerator ShowTombstone(GameObject tombstone) {
        float target = 1.0f;
        float timer = 0.0f;
        float delay = 1.25f;
        float duration = 0.25f;

        SpriteRenderer[] renderers = this.GetComponentsInChildren<SpriteRenderer>(true).ToArray<SpriteRenderer>();
        tombstone.transform.localScale = Vector3.zero;
        PlaceableObject placeableObject = tombstone.GetComponent<PlaceableObject>();
        placeableObject.SetObjectHighlighting(false);

        ShadowMeshGenerator tombstoneShadow = tombstone.GetComponent<ShadowMeshGenerator>();
        Vector2 shadowSize = tombstoneShadow.GetDefaultSize();
        tombstoneShadow.shadowSize = Vector2.zero;
        tombstoneShadow.SetDirty();

        for (int i = 0; i < renderers.Length; i++) {
            renderers[i].enabled = true;
        }

        while (timer - delay < duration) {
            yield return new WaitForEndOfFrame();
            timer += Time.deltaTime;
            if (timer < delay) {
                tombstone.transform.localScale = Vector3.zero;
            }
            else {
                float currentProgress = (timer - delay) / duration;
                tombstone.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one * target, currentProgress);
                tombstoneShadow.shadowSize = shadowSize * currentProgress;
                tombstoneShadow.SetDirty();
            }
        }

        tombstone.transform.localScale = Vector3.one * target;
        tombstoneShadow.shadowSize = shadowSize;
        tombstoneShadow.SetDirty();
        placeableObject.SetObjectHighlighting(true);
    }

    /// <summary>
    /// Returns a uniformly random free index, or -1 when every normal variation is in use or none
    /// exist.
    /// </summary>
    private int GetAvailableVariant() {
        var list = new System.Collections.Generic.List<int>();
        for (int i = 0; i < this.mTombstoneVariationInUse.Length; i++) {
            if (!this.mTombstoneVariationInUse[i]) {
                list.Add(i);
            }
        }

        if (list.Count > 0) {
            return list[Random.Range(0, list.Count)];
        }

        return -1;
    }

    /// <summary>
    /// Same selection as GetAvailableVariant over the special flags; -1 means none is free.
    /// </summary>
    private int GetAvailableSpecialVariant() {
        var list = new System.Collections.Generic.List<int>();
        for (int i = 0; i < this.mSpecialTombstoneVariationInUse.Length; i++) {
            if (!this.mSpecialTombstoneVariationInUse[i]) {
                list.Add(i);
            }
        }

        if (list.Count > 0) {
            return list[Random.Range(0, list.Count)];
        }

        return -1;
    }
}
