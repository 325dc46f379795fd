/*
 * Goblet shop item whose effect covers the whole flock, not just the target sheep. On use, it
 * plays a sound and starts a coroutine that raises a pooled goblet object. After the rise, it
 * lifts every sheep's stats to at least their defaults, adds mood and attaches a particle to each
 * sheep. The goblet is removed after a fixed duration. OnRefresh prices it in gems by flock size,
 * and it shows greyed whenever it cannot be bought.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class ItemGoblet : ShopItemSheep
{
    /// <summary>
    /// The goblet rises from 3.6 to 4 in 0.5 seconds. The whole effect lasts 13 times that
    /// duration.
    /// </summary>
    const float mStartHeight = 3.6f;
    const float mEndHeight = 4f;
    const float mDuration = 0.5f;

    public override void OnRefresh()
    {
        base.OnRefresh();

        for( int i = 0; i < itemPrice.Count; ++i )
        {
            if( itemPrice[i].resource == Resource.Gem )
            {
                // Gem price is 2 plus one per sheep; with 5 sheep the goblet costs 7 gems. Only
                // the first gem entry is changed.
                itemPrice[i].amount = 2 + GlobalGameObjects.FlockManager.GetSheepCount();
                break;
            }
        }

        if( OnPriceChanged != null )
        {
            OnPriceChanged();
        }
    }

    public override bool CanBeBought()
    {
        return base.CanBeBought();
    }

    public override bool ShowGreyscaledInShop()
    {
        // Greyed exactly when CanBeBought fails, so its look follows the base purchase rules.
        return !CanBeBought();
    }

    public override void ActivateItem(InputHandler target, bool isForFree = false)
    {
        SheepInputHandler sheep = target.GetComponent<SheepInputHandler>();
        if (sheep != null)
        {
            if (isForFree)
            {
                HandleSleepingSheep(target, new StateWakeUp.WokeUp(UseItem));
            }
            else
            {
                BuyItem(() =>
                    {
                        HandleSleepingSheep(target, new StateWakeUp.WokeUp(UseItem));

                        return 1;
                    }, null, isForFree, target.gameObject);
            }
        }
    }

    void UseItem(InputHandler target)
    {
        // The target is not used. The sound plays at this item's own GameObject, and the coroutine
        // acts on all sheep.
        MasterAudio.PlaySound3DAtVector3("ShopItemGobletOfHealth", gameObject.transform.position );
        StartCoroutine(Use());
    }

    IEnumerator Use()
    {
        // Placed at the camera's x, at the start height, with z set to 1.
        GameObject goblet = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kParticleGoblet, 0, false, true, new Vector3(Camera.main.transform.position.x, mStartHeight, 1));

        TweenValueMoveAxis tween = new TweenValueMoveAxis(goblet.transform, new Vector3(goblet.transform.position.x, mStartHeight, goblet.transform.position.z), new Vector3(goblet.transform.position.x, mEndHeight, goblet.transform.position.z), mDuration, Tween.TweenType.kTweenSineOut);
        StartCoroutine(tween.Run());

        bool boosted = false;
        float effectDuration = 0;
        // Runs for 6.5 seconds of game time (0.5 * 13).
        while (effectDuration < mDuration * 13)
        {
            // The boost fires once, on the first frame after 0.5 seconds, when the rise tween has
            // finished.
            if (effectDuration > mDuration * 1 && !boosted)
            {
                boosted = true;
                List<FlockSheep> sheeps = GlobalGameObjects.FlockManager.mSheeps;
                foreach (FlockSheep sheep in sheeps)
                {
                    // Each stat below its default is raised to the default; higher values stay.
                    // For example, food 0.3 with default 1 becomes 1, while 1.5 stays 1.5.
                    sheep.food.value = Mathf.Max(sheep.food.defaultValue, sheep.food.value);
                    sheep.water.value = Mathf.Max(sheep.water.defaultValue, sheep.water.value);
                    sheep.heat.value = Mathf.Max(sheep.heat.defaultValue, sheep.heat.value);
                    sheep.poison.value = Mathf.Max(sheep.poison.defaultValue, sheep.poison.value);
                    sheep.health.value = Mathf.Max(sheep.health.defaultValue, sheep.health.value);
                    sheep.energy.value = Mathf.Max(sheep.energy.defaultValue, sheep.energy.value);
                    sheep.playValue.value = Mathf.Max(sheep.playValue.defaultValue, sheep.playValue.value);
                    // Adds 10 mood, with a floor of 10: mood 5 becomes 15, mood -30 becomes 10.
                    sheep.mood = Mathf.Max(10f, sheep.mood + 10f);

                    GameObject particle = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kSheepGobletParticle, 0, false, true, sheep.transform.position + Vector3.up);
                    // Parented with world position kept so the particle stays above the sheep and
                    // follows it. Its save flag is cleared below.
                    particle.transform.SetParent(sheep.transform, true);
                    particle.GetComponent<SaveGameObjectPool>().save = false;
                    particle.GetComponent<ParticleSystem>().Play();
                }
            }
            // The frame is yielded before time is added, so the first check sees 0 elapsed.
            yield return null;
            effectDuration += Time.deltaTime;
        }

        Destroy(goblet);
    }
}
