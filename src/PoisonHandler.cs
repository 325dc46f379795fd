/*
 * Shows or hides a sheep's poison effect object so that it follows the poison state of the sheep's
 * FlockSheep, as a pooled component. The FlockSheep and the first SheepPartPoisonFX child are
 * found in OnCreated, or later by Init if still unset. OnActivated shows the effect when the sheep
 * is poisoned and subscribes to the animation controller's change callback. After that, every
 * animation change re-checks visibility. OnDeactivated hides the effect and unsubscribes.
 */
using UnityEngine;

public class PoisonHandler :  MonoBehaviour, IPoolable {

  private FlockSheep mFlockSheep;
  private GameObject mPoisonEffect;
  /// <summary>
  /// True while OnAnimationChanged is attached to the controller's callback, so repeated
  /// activations add it once and deactivation removes it once.
  /// </summary>
  private bool mIsRegisterToAnimationChangeCallback;

  void OnAnimationChanged(AnimationData previous, AnimationData next)
  {
    if(mPoisonEffect != null && mFlockSheep != null && mFlockSheep.poison != null)
    {
      // Both must hold: a poisoned sheep entering an animation whose showPoisonEffect is false has
      // its effect hidden.
      mPoisonEffect.SetActive(mFlockSheep.poison.isPoisoned && next.showPoisonEffect);
    }
  }

  public void OnActivated() 
  {
    if(mPoisonEffect != null && mFlockSheep != null && mFlockSheep.poison != null)
    {
      mPoisonEffect.SetActive(mFlockSheep.poison.isPoisoned);
    }

    RegisterToAnimationChange(true);
  }

  public void OnDeactivated() 
  {
    if(mPoisonEffect != null)
    {
        mPoisonEffect.SetActive(false);
    }

    RegisterToAnimationChange(false);
  }

  public void OnCreated()
  {
    mFlockSheep = GetComponent<FlockSheep>();
    // Passing true also searches inactive children, since the effect object is normally switched
    // off.
    var poisonFX = this.GetComponentsInChildren<SheepPartPoisonFX>(true) ;
    if(poisonFX != null && poisonFX.Length > 0)
    {
      mPoisonEffect = poisonFX[0].gameObject;
    }
    else
    {
      Debug.LogWarning("Couldn't find poison fx in sheep: " + this.name );
    }
  }

  /// <summary>
  /// Fallback for SetFlockSheep running before OnCreated; it fills only fields that are still null.
  /// </summary>
  void Init()
  {
    if(mFlockSheep == null)
    {
      mFlockSheep = GetComponent<FlockSheep>();
    }

    if(mPoisonEffect == null)
    {
      var poisonFX = this.GetComponentsInChildren<SheepPartPoisonFX>(true) ;
      if(poisonFX != null && poisonFX.Length > 0)
      {
        mPoisonEffect = poisonFX[0].gameObject;
      }
      else
      {
        Debug.LogWarning("Couldn't find poison fx in sheep: " + this.name );
      }
    }
  }

  public int GetPoolPriority() 
  {
    return 1;
  }

  public void SetFlockSheep(FlockSheep flockSheep)
  {
    Init();
    // The passed sheep replaces whatever Init fetched; null deactivates the handler instead of
    // activating it.
    mFlockSheep = flockSheep;

    if(flockSheep != null)
    {
      OnActivated();
    }
    else
    {
      OnDeactivated();
    }
  }
  
  /// <summary>
  /// Acts only on a real change of state, so calling it twice with the same value does nothing.
  /// </summary>
  private void RegisterToAnimationChange(bool shouldBeRegistered)
  {
    if(mIsRegisterToAnimationChangeCallback == false && shouldBeRegistered ==true)
    {
      mIsRegisterToAnimationChangeCallback = true;
      GetComponent<BaseAnimationController>().animationChangedCallback += OnAnimationChanged;
    }
    else if(mIsRegisterToAnimationChangeCallback == true && shouldBeRegistered == false)
    {
      mIsRegisterToAnimationChangeCallback = false;
      GetComponent<BaseAnimationController>().animationChangedCallback -= OnAnimationChanged;
    }
  }
}
