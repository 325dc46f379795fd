/*
 * Exposes a sheep's saved state as [SaveGameValue] properties that read from and write straight
 * into its components: transform, name display, FlockSheep, animation controller and plan
 * controller. FlockSheep-backed accessors call GetFlockSheepComponent first, which fetches and
 * caches the component. Setters that need other systems ready are deferred to coroutines. Wool
 * colour and hat wait one frame. The plan waits until the save game manager reports loading
 * finished. Hat sprite and hat type are buffered in fields and applied together, so either order
 * of setting them reaches the controller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SaveLoadBabySheepComponent : MonoBehaviour, ISavegameSerializeable
{
  protected FlockSheep mFlockSheep;
  /// <summary>
  /// Checked before starting the hat coroutine; it starts false and this class never changes it, so
  /// each hat setter call starts a coroutine.
  /// </summary>
  private bool mHatLoading = false;
  /// <summary>
  /// Pending hat values read by SetSheepHatDelayed after its one-frame wait, by which time both hat
  /// setters from the same load have run.
  /// </summary>
  private HatSpriteProvider.Hat mCurrentHat;
  private AnimatedSprite.HatType mCurrentHatType;

  [SaveGameValue] public Vector3 SheepPosition { get { return transform.position; } set{ transform.position = value; } }

  [SaveGameValue] public string SheepName { get { return GetComponent<SheepNameDisplay>().Name; } set{ GetComponent<SheepNameDisplay>().Name = value; } }

  /// <summary>
  /// Reads and writes statisticsLifeTime directly, unlike LifeTime below, which goes through
  /// GetLifeTime and SetLifeTime.
  /// </summary>
  [SaveGameValue] public float SheepAge { get { GetFlockSheepComponent(); return mFlockSheep.statisticsLifeTime; } set { GetFlockSheepComponent(); mFlockSheep.statisticsLifeTime = value; } }
  //! sets the _actual_ age of the sheep, including the restMotivationOffset etc..
  [SaveGameValue] public float LifeTime { get { GetFlockSheepComponent(); return mFlockSheep.GetLifeTime(); } set {  GetFlockSheepComponent(); mFlockSheep.SetLifeTime(value); } }
  /// <summary>
  /// The getter reads the controller immediately, while the setter applies the colour one frame
  /// later.
  /// </summary>
  [SaveGameValue] public SheepColor WoolColor { get { BaseAnimationController animController = GetComponent<BaseAnimationController>(); return animController.GetWoolColorType(); } set { StartCoroutine(SetSheepColorDelayed(value)); } }

  [SaveGameValue] public FlockSheep.SheepGender Gender { get { GetFlockSheepComponent(); return mFlockSheep.gender; } set {GetFlockSheepComponent(); mFlockSheep.gender = value; } }

  /// <summary>
  /// The setter copies into the sheep's existing food object rather than replacing the reference:
  /// value goes through setValue, and the rate, target and health, mood and wool effects are
  /// assigned directly.
  /// </summary>
  [SaveGameValue] public CriticalSheepValue foodValue{ get { GetFlockSheepComponent(); return mFlockSheep.food; } set { GetFlockSheepComponent(); mFlockSheep.food.setValue(value.value); mFlockSheep.food.valueChangeOverTime = value.valueChangeOverTime; mFlockSheep.food.valueChangeOverTimeTarget = value.valueChangeOverTimeTarget; mFlockSheep.food.healthChange = value.healthChange; mFlockSheep.food.moodChange = value.moodChange; mFlockSheep.food.woolChange = value.woolChange; } }
  [SaveGameValue] public CriticalSheepValue waterValue { get { GetFlockSheepComponent(); return mFlockSheep.water; } set { GetFlockSheepComponent(); mFlockSheep.water.setValue(value.value); mFlockSheep.water.valueChangeOverTime = value.valueChangeOverTime; mFlockSheep.water.valueChangeOverTimeTarget = value.valueChangeOverTimeTarget; mFlockSheep.water.healthChange = value.healthChange; mFlockSheep.water.moodChange = value.moodChange; mFlockSheep.water.woolChange = value.woolChange; } }
  /// <summary>
  /// Same field-by-field copy into the existing object as foodValue, here and for love, heat,
  /// energy and poison.
  /// </summary>
  [SaveGameValue] public SheepValue healthValue { get { GetFlockSheepComponent(); return mFlockSheep.health; } set { GetFlockSheepComponent(); mFlockSheep.health.setValue(value.value); mFlockSheep.health.valueChangeOverTime = value.valueChangeOverTime; mFlockSheep.health.valueChangeOverTimeTarget = value.valueChangeOverTimeTarget; mFlockSheep.health.healthChange = value.healthChange; mFlockSheep.health.moodChange = value.moodChange; mFlockSheep.health.woolChange = value.woolChange; } }
  [SaveGameValue] public SheepValue loveValue { get { GetFlockSheepComponent(); return mFlockSheep.love; } set { GetFlockSheepComponent(); mFlockSheep.love.setValue(value.value); mFlockSheep.love.valueChangeOverTime = value.valueChangeOverTime; mFlockSheep.love.valueChangeOverTimeTarget = value.valueChangeOverTimeTarget; mFlockSheep.love.healthChange = value.healthChange; mFlockSheep.love.moodChange = value.moodChange; mFlockSheep.love.woolChange = value.woolChange; } }
  [SaveGameValue] public HeatSheepValue heatValue { get { GetFlockSheepComponent(); return mFlockSheep.heat; } set { GetFlockSheepComponent(); mFlockSheep.heat.setValue(value.value); mFlockSheep.heat.valueChangeOverTime = value.valueChangeOverTime; mFlockSheep.heat.valueChangeOverTimeTarget = value.valueChangeOverTimeTarget; mFlockSheep.heat.healthChange = value.healthChange; mFlockSheep.heat.moodChange = value.moodChange; mFlockSheep.heat.woolChange = value.woolChange; } }
  [SaveGameValue] public EnergySheepValue sleepValue { get { GetFlockSheepComponent(); return mFlockSheep.energy; } set { GetFlockSheepComponent(); mFlockSheep.energy.setValue(value.value); mFlockSheep.energy.valueChangeOverTime = value.valueChangeOverTime; mFlockSheep.energy.valueChangeOverTimeTarget = value.valueChangeOverTimeTarget; mFlockSheep.energy.healthChange = value.healthChange; mFlockSheep.energy.moodChange = value.moodChange; mFlockSheep.energy.woolChange = value.woolChange; } }
  [SaveGameValue] public PoisonSheepValue poisonValue{ get { GetFlockSheepComponent(); return mFlockSheep.poison; } set { GetFlockSheepComponent(); mFlockSheep.poison.setValue(value.value); mFlockSheep.poison.valueChangeOverTime = value.valueChangeOverTime; mFlockSheep.poison.valueChangeOverTimeTarget = value.valueChangeOverTimeTarget; mFlockSheep.poison.healthChange = value.healthChange; mFlockSheep.poison.moodChange = value.moodChange; mFlockSheep.poison.woolChange = value.woolChange; } }

  [SaveGameValue] public float mood { get { GetFlockSheepComponent(); return mFlockSheep.mood; } set { GetFlockSheepComponent(); mFlockSheep.mood = value; } }
  [SaveGameValue] public float wool { get { GetFlockSheepComponent(); return mFlockSheep.wool; } set { GetFlockSheepComponent(); mFlockSheep.wool = value; } }

  [SaveGameValue] public int reviveCount { get { GetFlockSheepComponent(); return mFlockSheep.reviveCount; } set { GetFlockSheepComponent(); mFlockSheep.reviveCount = value; } }

  [SaveGameValue] public System.Type CurrentSheepPlan 
  { 
    get 
    { 
      var planController = GetComponent<PlanController>();
      var curPlan = planController.GetCurrentPlan(); 
      // No plan, or any plan derived from PlanInteraction, is saved as PlanGuessIntention, so a
      // load never restarts an interaction.
      if(curPlan == null ||  curPlan.GetType().IsSubclassOf(typeof(PlanInteraction)))
      {
        return typeof(PlanGuessIntention);        
      }
      return curPlan.GetType(); 
    } 
    set 
    { 
      // A null type or PlanSingleState is not restored, which leaves the sheep without a started
      // plan from the save.
      if(value!= null && value != typeof(PlanSingleState))
      {
        StartCoroutine(StartPlanDelayed(value)); 
      }
    } 
  }  
  
  [SaveGameValue] public HatSpriteProvider.Hat CurrentHat { get { BaseAnimationController animController = GetComponent<BaseAnimationController>();  return animController.GetHatSprite(); } set { mCurrentHat = value; if(!mHatLoading) {StartCoroutine(SetSheepHatDelayed()); } } }
  [SaveGameValue] public AnimatedSprite.HatType CurrentHatType { get { BaseAnimationController animController = GetComponent<BaseAnimationController>();  return animController.GetHatType(); } set { mCurrentHatType = value; if(!mHatLoading) { StartCoroutine(SetSheepHatDelayed()); } } }
  
  private void GetFlockSheepComponent()
  {
    if(mFlockSheep == null)
    {
      mFlockSheep = GetComponent<FlockSheep>();
    }
  }

  //need this because OnDeserialized is not called for objects inheriting from mono
  IEnumerator SetSheepColorDelayed(SheepColor woolColor)
  {
    //we need to wait a frame to the the animcontroller correctly set up, because objects are loaded from the profilemanager
    //which will set up the animationcontroller first.
    yield return null;
    BaseAnimationController animController = GetComponent<BaseAnimationController>();
    animController.SetSheepColor(woolColor, true);
  }

  /// <summary>
  /// Polls once per frame until loading has finished before touching the state machine.
  /// </summary>
  IEnumerator StartPlanDelayed(System.Type planType)
  {
    while(! GlobalGameObjects.SaveGameManager.FinishedLoading())
    {
      yield return null;
    }
    var ssm = GetComponent<SheepStateMachine>();
    // If the sheep has no SheepStateMachine, no plan is started.
    if(ssm != null && ssm.GetCurrentState() == null) // only start the plan if no other plan is there yet
    {
      var pc = GetComponent<PlanController>();
      pc.StartNewPlan(planType, false);
    }

  }

  /*
   * IMPORTANT We have to wait a frame here before we call the AssetProvider to reinitialize all textures, because
   * the EnvironmentsManager is always setting the WoolType _after_ we serialize!!
   */
  IEnumerator SetSheepHatDelayed()
  {
    yield return null;
    BaseAnimationController animController = GetComponent<BaseAnimationController>();
    animController.SetHatSprite(mCurrentHat, mCurrentHatType);
  }

  /// <summary>
  /// Does nothing; restoring is done by the property setters and their coroutines.
  /// </summary>
  public void OnLoad(List<System.Type> attributes)
  {
  }

}
