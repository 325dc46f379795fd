/*
 * Hides pooled eggs at random free spawn positions and reveals all of them on one tap. While any
 * egg is hidden, the spawner is registered with each hidden egg's ActivateOnTap and with its
 * parent's, so taps reach it. Finding an egg frees its slot and restores input and thunder
 * handling. It also turns saving back on, makes the egg jump out and reports progress to the
 * manager, quests and achievements.
 */
using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

public class EasterEggSpawner : MonoBehaviour, IActivatableOnTap, IPoolable {
  [Serializable]
  public class SpawnData {
    public GameObject spawnPosition;
    public SpawnData(GameObject _spawnPosition) {
      this.spawnPosition = _spawnPosition;
      isOccupied = false;
    }

    public bool isOccupied { get; private set; }

    /// <summary>
    /// A slot is usable only when unoccupied and its position object exists and is active in the
    /// hierarchy.
    /// </summary>
    public bool IsAvailable() {
      return !isOccupied && spawnPosition != null && spawnPosition.activeInHierarchy;
    }

    public void SetOccupied(bool occupied) {
      isOccupied = occupied;
    }
  }

  /// <summary>
  /// Links a hidden egg to its slot index so the slot can be freed when the egg is found.
  /// </summary>
  private class HiddenEgg {
    public GameObject gameObject;
    public int index;
    public HiddenEgg(GameObject _gameObject, int _index) {
      this.gameObject = _gameObject;
      this.index = _index;
    }
  }

  [HideInInspector]
  public SpawnData[] spawnData;
  List<HiddenEgg> mHiddenEggs = new List<HiddenEgg>();

  /// <summary>
  /// Picks uniformly among available slots. Returns false without spawning when none is free.
  /// </summary>
  public bool ShowEasterEgg() {
    List<int> freeSpawnSpots = new List<int>(spawnData.Length);
    for (int i = 0; i < spawnData.Length; i++) {
      if (spawnData[i].IsAvailable()) {
        freeSpawnSpots.Add(i);
      }
    }
    if (freeSpawnSpots.Count > 0) {
      int index = freeSpawnSpots.GetRandomElement();
      CreateEgg(index);
      return true;
    }
    return false;
  }

  void CreateEgg(int index) {
    spawnData[index].SetOccupied(true);

    GameObject pos = spawnData[index].spawnPosition;
    ObjectPool pool = ObjectPool.GetInstance();
    var eggObj = pool.GetObject(ObjectPool.ObjectType.kPropEasterEgg,
                               0,
                               false,
                               true,
                               pos.transform.position);
    // While hidden, the egg cannot be tossed, its physics sleeps, it is left out of the savegame
    // and thunder targeting is off. ActivateEgg and FindEgg undo these steps.
    TossableItem tossable = eggObj.gameObject.GetComponent<TossableItem>();
    if (tossable != null) {
      tossable.RemoveFromInputHandler();
      tossable.enabled = false;
    }
    PhysicObject physicObj = eggObj.gameObject.GetComponent<PhysicObject>();
    if (physicObj != null) {
      physicObj.Sleep();
    }

    ActivateOnTap activateOnTap = eggObj.GetComponent<ActivateOnTap>();
    if (activateOnTap != null) {
      activateOnTap.RegisterActivatable(this);
    }

    SaveGameObjectPool savegameObj = eggObj.GetComponent<SaveGameObjectPool>();
    if (savegameObj != null) {
      savegameObj.save = false;
    }

    BounceOnTap bounce = eggObj.GetComponent<BounceOnTap>();
    if (bounce != null) {
      bounce.TriggerBounce(false, 0.25f, 1.1f);
    }

    ThunderTarget thunderTarget = eggObj.GetComponent<ThunderTarget>();
    if (thunderTarget != null) {
      thunderTarget.enabled = false;
    }

    mHiddenEggs.Add(new HiddenEgg(eggObj, index));

    // Register as activatable if we have an egg, since our parent would not activate us till then
    if (mHiddenEggs.Count == 1) {
      ActivateOnTap parentActivateOnTap = GetComponentInParent<ActivateOnTap>();
      if (parentActivateOnTap != null) {
        parentActivateOnTap.RegisterActivatable(this);
      }
    }
  }

  /// <summary>
  /// Undoes CreateEgg's input and thunder changes. It does not re-enable saving, which FindEgg does
  /// separately.
  /// </summary>
  void ActivateEgg(GameObject eggObj) {
    ActivateOnTap activateOnTap = eggObj.GetComponent<ActivateOnTap>();
    if (activateOnTap != null) {
      activateOnTap.UnregisterActivatable(this);
    }
    TossableItem tossable = eggObj.GetComponent<TossableItem>();
    if (tossable != null) {
      tossable.enabled = true;
      tossable.AddToInputHandler();
    }
    ThunderTarget thunderTarget = eggObj.GetComponent<ThunderTarget>();
    if (thunderTarget != null) {
      thunderTarget.enabled = true;
    }
  }

  void FindEgg(HiddenEgg egg) {
    mHiddenEggs.Remove(egg);
    spawnData[egg.index].SetOccupied(false);
    if (mHiddenEggs.Count == 0) {
      ActivateOnTap activateOnTap = GetComponentInParent<ActivateOnTap>();
      if (activateOnTap != null) {
        activateOnTap.UnregisterActivatable(this);
      }
    }
    GlobalGameObjects.EasterEggManager.OnEggFound();
    ActivateEgg(egg.gameObject);
    SaveGameObjectPool savegameObj = egg.gameObject.GetComponent<SaveGameObjectPool>();
    if (savegameObj != null) {
      savegameObj.save = true;
    }
    JumpOutOfEmitter jumpOut = egg.gameObject.GetComponent<JumpOutOfEmitter>();
    if (jumpOut == null) {
      jumpOut = egg.gameObject.AddComponent<JumpOutOfEmitter>();
      // Only added when absent, so an egg that already has one keeps its own deltas.
      jumpOut.SetDeltas(new Vector3(-1.5f, 1.0f, 1.0f), new Vector3(1.5f, 1.5f, 1.0f));
      jumpOut.OnActivated();
    }
    MasterAudio.PlaySound3DAtVector3AndForget("ResourceSpawned", egg.gameObject.transform.position);
    SocialQuestManager.CallEvent(new SocialQuestManager.FindEasterEggsEvent());
    GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.greategghunt", 1);
  }

  /// <summary>
  /// Returns 0 when the spawner is disabled, when no WorldConstraints exists, or when the spawner
  /// lies outside the world bounds.
  /// </summary>
  public int GetEmptySlots() {
    int openSlots = 0;
    if (enabled) {
      WorldConstraints constraints = GlobalGameObjects.WorldConstraints;
      if (constraints != null && constraints.IsInWorldBounds(transform.position)) {
        for (int i = 0; i < spawnData.Length; i++) {
          if (spawnData[i].IsAvailable()) {
            openSlots++;
          }
        }
      }
    }
    return openSlots;
  }

  #region IActivatableOnTap implementation
  public void OnActivated() {
    GlobalGameObjects.EasterEggManager.AddEggSpawner(this);
  }

  /// <summary>
  /// Hidden eggs are released as ordinary eggs with no find rewards and are dropped from the list.
  /// </summary>
  public void OnDeactivated() {
    GlobalGameObjects.EasterEggManager.RemoveEggSpawner(this);
    if (mHiddenEggs.Count > 0) {
      ActivateOnTap activateOnTap = GetComponentInParent<ActivateOnTap>();
      if (activateOnTap != null) {
        activateOnTap.UnregisterActivatable(this);
      }
      for (int i = 0; i < mHiddenEggs.Count; i++) {
        HiddenEgg egg = mHiddenEggs[i];
        if (egg != null) {
          ActivateEgg(egg.gameObject);
        }
      }
      mHiddenEggs.Clear();
    }
  }

  public void OnCreated() {

  }

  public int GetPoolPriority() {
    return 0;
  }

  public int GetPriority() {
    return 1;
  }

  void OnTapped(Vector3 screenPosition) {
    // Index 0 is read each time because FindEgg removes that entry, so the loop finds every hidden
    // egg. A second call on the same tap finds nothing.
    while (mHiddenEggs.Count > 0) {
      FindEgg(mHiddenEggs[0]);
    }
  }

  public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod) {
    OnTapped(screenPosition);
    return false;
  }

  public bool OnTapSuccess(Vector3 screenPosition, bool justCleanUpActivatedByInputMethod, ActivateOnTap.ActivatedByInputMethod inputMethod) {
    if (!justCleanUpActivatedByInputMethod) {
      OnTapped(screenPosition);
    }
    return true;
  }

  public bool ReceiveHitEvents() {
    return true;
  }
  #endregion
}
