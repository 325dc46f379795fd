/*
 * Gives a tappable, breakable egg prop random primary and pattern colors, a random pattern and a
 * random spin when it is activated. Taps, hard downward impacts and a thunder event add crack
 * steps. The crackProgress setter shows the matching crack sprite. Past the last crack it bursts
 * the egg into colored particles and one resource, then returns the egg to the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class EasterEgg : MonoBehaviour, IActivatableOnTap, IPoolable, ISavegameSerializeable {
  [Serializable]
  private class EggColor {
    public Color color = Color.white;
    public int[] cannotCombineWith = new int[0];
  }
  [SerializeField] private GameObject lighting;
  [SerializeField] private GameObject[] cracks;
  [SerializeField] private Sprite[] patterns;
  [SerializeField] private EggColor[] eggColors;
  [SerializeField] private SpriteRenderer[] primaryColorRenderer;
  [SerializeField] private SpriteRenderer patternRenderer;
  [SerializeField] private Transform mainRotation;
  /// <summary>
  /// Downward impact speeds. Each value exceeded in one impact adds one crack step.
  /// </summary>
  [SerializeField] private float[] crackImpactVelocity;

  // Savegame values
  private int _crackProgress;
  private int _primaryColorIndex;
  private int _patternColorIndex;
  private int _patternIndex;

  /// <summary>
  /// The setter redraws only when the value differs, and it calls UpdateCrack before storing, so
  /// crackProgress still reads the old value inside UpdateCrack.
  /// </summary>
  [SaveGameValue]
  public int crackProgress {
    get {
      return _crackProgress;
    }
    set {
      if (value != _crackProgress) {
        UpdateCrack(value);
      }
      _crackProgress = value;
    }
  }

  [SaveGameValue]
  public int primaryColorIndex {
    get {
      return _primaryColorIndex;
    }
    set {
      _primaryColorIndex = value;
      Debug.Log("EasterEgg set new primary color " + value);
      // An index at or beyond eggColors.Length is stored but changes no renderer. The
      // ColorizableObject default is updated too, so later recoloring restores this egg color.
      if (eggColors.Length > value) {
        Color newColor = eggColors[value].color;
        var colorizable = GetComponentInParent<ColorizableObject>();
        for (int i = 0; i < primaryColorRenderer.Length; i++) {
          primaryColorRenderer[i].color = newColor;
          if (colorizable != null) {
            colorizable.UpdateDefaultColorForRenderer(primaryColorRenderer[i], newColor);
          }
        }
      }
    }
  }

  [SaveGameValue]
  public int patternColorIndex {
    get {
      return _patternColorIndex;
    }
    set {
      _patternColorIndex = value;
      Debug.Log("EasterEgg set new pattern color " + value);
      if (eggColors.Length > value) {
        var colorizable = GetComponentInParent<ColorizableObject>();
        Color newColor = eggColors[value].color;
        if (patternRenderer != null) {
          patternRenderer.color = newColor;
          if (colorizable != null) {
            colorizable.UpdateDefaultColorForRenderer(patternRenderer, newColor);
          }
        }
      }
    }
  }

  [SaveGameValue]
  public int patternIndex {
    get {
      return _patternIndex;
    }
    set {
      _patternIndex = value;
      Debug.Log("EasterEgg set new pattern " + value);
      // The sprite is swapped only for an index inside patterns and when a pattern renderer
      // exists.
      if (patterns.Length > value && patternRenderer != null) {
        patternRenderer.sprite = patterns[value];
      }
    }
  }

  /// <summary>
  /// Progress p shows only cracks[p-1], so progress 0 hides all of them. With 3 cracks, progress 2
  /// shows cracks[1], while progress 4 gives crackToEnable 3 and breaks the egg.
  /// </summary>
  private void UpdateCrack(int progress) {
    int crackToEnable = progress - 1;
    if (crackToEnable < cracks.Length) {
      for (int i = 0; i < cracks.Length; i++) {
        cracks[i].SetActive(i == crackToEnable);
      }
    } else {
      var pool = ObjectPool.GetInstance();
      var particles = pool.GetObject(ObjectPool.ObjectType.kEggBreakParticle, 0, false, true, transform.position - new Vector3(0.0f, 0.0f, 0.25f));
      var colorParticleSystems = particles.GetComponentsInChildren < ColorizableParticleSystem > ();
      if (colorParticleSystems != null && colorParticleSystems.Length > 0) {
        for (int i = 0; i < colorParticleSystems.Length; i++) {
          // Even-indexed particle systems take the primary color and odd ones the pattern color.
          int colorIndex = (i % 2 == 0) ? primaryColorIndex : patternColorIndex;
          colorParticleSystems[i].SetDefaultcolor(eggColors[colorIndex].color);
          colorParticleSystems[i].UpdateColor(true);
        }
      }
      // One of four resources is picked, then replaced by Gem with a 5% chance.
      Resource resource = Helper.Choose(Resource.HappyStars, Resource.Petal, Resource.Wood, Resource.Wool);
      if (UnityEngine.Random.value < 0.05f) {
        resource = Resource.Gem;
      }
      GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeBreakEasterEggs>(1, true, ItemEnum.PlaceHolder, transform.position);
      ResourceManager.SpawnResources(resource, 1, transform.position, 0.1f);
      ObjectPool.GetInstance().PoolObject(gameObject, ObjectPool.ObjectType.kPropEasterEgg);
    }
  }

  private void Crush() {
    // Adds one step more than any single OnImpact can apply.
    Crack(crackImpactVelocity.Length + 1);
  }

  /// <summary>
  /// Counts the thresholds the downward speed beats. With thresholds {2, 5} and y = -3, only 2 is
  /// beaten, so one step is applied. If that pushes progress past the last crack, the break counts
  /// as a fall break.
  /// </summary>
  private void OnImpact(Vector3 impactVelocity) {
    int cracksToApply = 0;
    for (int i = 0; i < crackImpactVelocity.Length; i++) {
      if (impactVelocity.y < -crackImpactVelocity[i]) {
        cracksToApply++;
      }
    }
    if (cracksToApply > 0) {
      Crack(cracksToApply);
      if (crackProgress > cracks.Length) {
        GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeBreakEasterEggFall>(1, true, ItemEnum.PlaceHolder, transform.position);
      }
    }
  }

  private void Crack(int crackSteps = 1) {
    int prevCrackProgress = crackProgress;
    crackProgress += crackSteps;
    // Sound plays only when progress actually grew. "EggCrush" plays once progress passes the last
    // crack, otherwise "EggCrack".
    if (crackProgress > prevCrackProgress) {
      if (crackProgress > cracks.Length) {
        MasterAudio.PlaySound3DAtVector3("EggCrush", transform.position);
      } else {
        MasterAudio.PlaySound3DAtVector3("EggCrack", transform.position);
      }
    }

  }

  private void OnRoll() {
    GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeRollEasterEgg>(1, true, ItemEnum.PlaceHolder, transform.position);
  }

  private void Update() {
    UpdateLightRotation();
  }

  private void UpdateLightRotation() {
    if (lighting != null) {
      // Keeps the lighting at a 12° x tilt and a z angle that is the negative of this object's z
      // angle, recomputed every frame.
      lighting.transform.rotation = Quaternion.Euler(new Vector3(12, 0, -transform.eulerAngles.z));
    }
  }

  #region IActivatableOnTap implementation
  /// <summary>
  /// Event subscriptions here are mirrored by OnDeactivated, so these two methods must stay paired.
  /// Resetting crackProgress hides any crack left from an earlier pooled use, but only if it was
  /// not already 0.
  /// </summary>
  public void OnActivated() {
    PhysicObject physicObject = GetComponent<PhysicObject>();
    if (physicObject != null) {
      physicObject.OnImpact += OnImpact;
      physicObject.OnRoll += OnRoll;
    }
    EventDispatcherThunderTarget eventDispatcherTarget = GetComponent<EventDispatcherThunderTarget>();
    if (eventDispatcherTarget != null) {
      eventDispatcherTarget.OnEvent += Crush;
    }
    crackProgress = 0;
    ActivateOnTap activator = GetComponentInParent<ActivateOnTap>();
    if (activator != null) {
      activator.RegisterActivatable(this);
    }
    // Randomized parameters
    primaryColorIndex = UnityEngine.Random.Range(0, eggColors.Length);
    var primaryColor = eggColors[primaryColorIndex];
    var possibleColors = new List < int > (eggColors.Length);
    // Candidate pattern colors are every index not listed in the primary's cannotCombineWith. The
    // primary itself stays allowed unless listed. With 4 colors, primary 1 and cannotCombineWith
    // {1, 3}, the candidates are {0, 2}.
    for (int i = 0; i < eggColors.Length; i++) {
      bool currentColorOK = true;
      for (int j = 0; j < primaryColor.cannotCombineWith.Length; j++) {
        if (primaryColor.cannotCombineWith[j] == i) {
          currentColorOK = false;
          break;
        }
      }
      if (currentColorOK) {
        possibleColors.Add(i);
      }
    }
    // If every color is excluded, patternColorIndex keeps its previous value.
    if (possibleColors.Count > 0) {
      patternColorIndex = possibleColors.GetRandomElement();
    }
    patternIndex = UnityEngine.Random.Range(0, patterns.Length);
    if (mainRotation != null) {
      mainRotation.rotation = Quaternion.Euler(new Vector3(12, 0, UnityEngine.Random.value * 360.0f));
      UpdateLightRotation();
    }
  }

  public void OnDeactivated() {
    PhysicObject physicObject = GetComponent<PhysicObject>();
    if (physicObject != null) {
      physicObject.OnImpact -= OnImpact;
      physicObject.OnRoll -= OnRoll;
    }   
    EventDispatcherThunderTarget eventDispatcherTarget = GetComponent<EventDispatcherThunderTarget>();
    if (eventDispatcherTarget != null) {
      eventDispatcherTarget.OnEvent -= Crush;
    }
    ActivateOnTap activator = GetComponentInParent<ActivateOnTap>();
    if (activator != null) {
      activator.UnregisterActivatable(this);
    }
    // Removes a JumpOutOfEmitter on this object or a parent, such as the one EasterEggSpawner adds
    // when an egg is found.
    JumpOutOfEmitter jumpOut = GetComponentInParent<JumpOutOfEmitter>();
    if (jumpOut != null) {
      Destroy(jumpOut);
    }
  }

  public void OnCreated() {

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
    // A clean-up call adds no crack but still returns true.
    if (!justCleanUpActivatedByInputMethod) {
      Crack(1);
    }
    return true;
  }

  public bool ReceiveHitEvents() {
    return true;
  }
  #endregion
  #region ISavegameSerializeable implementation

  public void OnLoad(List<Type> attributes) {

  }

  #endregion
}
