/*
 * Reacts to a lightning strike on a sheep. The strike is reported to the lightning controller and
 * released 0.75 s later; in between, a sheep with no active user input whose current state allows
 * flashing loses one wool size, advances related challenges, is forced into StateFlashed and takes
 * damage. The input handler is cached in Start, and without it or a state machine the sheep is
 * unaffected apart from the strike report.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

[AddComponentMenu("CloudsAndSheep/Sheep/SheepThunderTarget")]
public class SheepThunderTarget : ThunderTarget
{
    private ModularInputHandler mInputHandler;

    public override void Start()
    {
        base.Start();
        mInputHandler = GetComponent<ModularInputHandler>();
    }

    public override bool HasAnimation()
    {
        return true;
    }
    
    protected override void HitByThunder(int identifier)
    {
        GlobalGameObjects.LightningController.InformSheepStrike(identifier);
        
        SheepStateMachine stateMachine = GetComponent<SheepStateMachine>();
        if (stateMachine != null && mInputHandler != null)
        {
            ISheepState state = stateMachine.GetCurrentState();
            // User input blocks the flash; a missing current state counts as flashable.
            if (!mInputHandler.HasUserInput() && (state == null || state.CanBeFlashed()))
            {
                WoolSizeController woolSizeCtrl = GetComponent<WoolSizeController>();
                // A sheep with no wool drops nothing; otherwise one size comes off and a wool
                // pickup spawns at the collider's centre, and when that removes the last size the
                // shear challenge advances.
                if (woolSizeCtrl != null && woolSizeCtrl.GetWoolSize() != WoolSizeController.WoolSize.kSizeNone)
                {
                    TutorialSystem.GetInstance().FinishTutorial<TutorialWool>(0, false, transform.position + Checkmark.OFFSET_SHEEP);
                    woolSizeCtrl.DecreaseWoolsize(false);
                    if (woolSizeCtrl.GetWoolSize() == WoolSizeController.WoolSize.kSizeNone)
                    {
                        GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeShearAllSheep>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
                    }
                    
                    ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kDefaultResourceWool, 0, false, true, GetComponent<Collider>().bounds.center);
                }
                // Sleeping scores the lightning-while-asleep challenge; otherwise a talk or love
                // plan that is mid-interaction scores the interrupt challenge. The love plan is
                // consulted only when the sheep has no talk plan component.
                if (state != null && state is StateSleeping)
                {
                    GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeSleepLightning>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
                }
                else
                {
                    PlanInteraction planInteraction = GetComponent<PlanTalkToSheep>();
                    if (planInteraction == null)
                    {
                        planInteraction = GetComponent<PlanMakeLove>();
                    }
                    if (planInteraction != null && planInteraction.interacting)
                    {
                        GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeInterruptTalk>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
                    }
                }
                
                stateMachine.ForceState(gameObject.AddComponent<StateFlashed>());
                Vector3 soundPosition = transform.position;
              MasterAudio.PlaySound3DAtVector3("LightningHit",soundPosition);
                
                InvokeDamage();
            }
        }
        // Runs whether or not the sheep was flashed, so every reported strike is ended.
        StartCoroutine(ReleaseIdentifier(identifier));
    }

    private IEnumerator ReleaseIdentifier(int identifier)
    {
        yield return new WaitForSeconds(0.75f);
        GlobalGameObjects.LightningController.InformSheepStrikeEnd(identifier);
    }

    private void InvokeDamage()
    {
        FlockSheep flockSheep = GetComponent<FlockSheep>();
        if (flockSheep != null)
        {
            // Subtracting the larger of the damage and the current health never leaves health
            // above zero: with health 40 it drops to 0 when DAMAGE is at most 40, and below 0
            // otherwise.
            flockSheep.health.value -= Mathf.Max(Thunder.DAMAGE, flockSheep.health.value);
            flockSheep.energy.value += Thunder.ENERGY;
            flockSheep.mood -= Thunder.MOOD;
            
            SheepRainTarget sheepRainTarget = GetComponent<SheepRainTarget>();
            if (sheepRainTarget != null)
            {
                sheepRainTarget.rainAmount = 0f;
            }
            ChallengeController challengeController = GlobalGameObjects.ChallengeController;
            // For a freezing sheep with the freezing-lightning challenge active, the challenge
            // advances, health below LIMIT_VERY_LOW is set to -45, and the mood penalty taken
            // above is given back, so mood ends unchanged; heat is raised afterwards either way.
            if (flockSheep.heat.value < SheepValue.LIMIT_LOW && challengeController.GetChallenge(typeof(ChallengeFreezingLightning)) != null)
            {
                challengeController.OnChallengeProgress<ChallengeFreezingLightning>(1, true, ItemEnum.PlaceHolder, transform.position + new Vector3(0f, 1f, 0));
                if (flockSheep.health.value < SheepValue.LIMIT_VERY_LOW)
                {
                    flockSheep.health.value = -45f;
                }
                flockSheep.mood += Thunder.MOOD;
            }
            flockSheep.heat.value += Thunder.HEAT;
        }
    }
}
