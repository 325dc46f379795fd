/*
 * Plays a pooled birth animation of a cloud and sheep, then spawns a baby sheep that stays hidden
 * and inert for delay seconds before it is revealed and dropped. FallToGround hides the birth
 * children and spawns the baby. It disables the baby's renderers, gravity and shadow, lifts its
 * box colliders 1000 units, and forces a waiting state that ignores input. After the delay it
 * restores all of these, applies mSheepColor and no hat, and switches to falling if still waiting.
 * Then it returns itself to the pool. mSheepColor is read only after the wait, so SetSheepColor
 * reaches the baby if called before then.
 */
using UnityEngine;
using System.Collections;

public class SheepBirth : MonoBehaviour, IPoolable
{
  public float delay = 1.0f;
  public float speed = 1.0f;

  /// <summary>
  /// Reset to zero on activation and not changed elsewhere in this class, so the falling state
  /// starts with no vertical force.
  /// </summary>
  private float mVelocityY = 0;
  private GameObject mBabySheep;
  private SheepColor mSheepColor = SheepColor.kWhite;
  private GameObject mCloud;
  private GameObject mSheep;


  public void StartAnimation()
  {
    ActivateChildren(true);
    // Restarts layer 0's current state from normalized time 0.
    this.GetComponent<Animator>().Play(string.Empty, 0, 0.0f);
  }

  IEnumerator FallToGround()
  {
    // deactivate children after birt. Activate them again if the baby sheep pops out of the cloud.
    ActivateChildren(false);

    mBabySheep = GlobalGameObjects.SheepSpawner.SpawnBabySheep
    (
      new Vector3(transform.position.x, transform.position.y, transform.position.z), 
      false
    );
    
    SheepMover sm = mBabySheep.GetComponent<SheepMover>();
    sm.useGravity = false;

    Renderer[] sheepRenderer = mBabySheep.GetComponentsInChildren<Renderer>();
    for(int i = 0; i < sheepRenderer.Length; i++)
    {
      sheepRenderer[i].enabled = false;
    }
    
    // it takes one frame until the Animator has moved the surrounding cloud mesh.
    yield return null;
    
    Collider[] sheepCollider = mBabySheep.GetComponentsInChildren<Collider>();
    Vector3[] colliderCenter = new Vector3[sheepCollider.Length];
    for(int i = 0; i < sheepCollider.Length; i++)
    {
      // The cast assumes every collider on the baby is a BoxCollider; any other type throws here.
      BoxCollider boxCollider = (BoxCollider)sheepCollider[i];
      colliderCenter[i] = boxCollider.center;
      // Lifting the centre by 1000 puts the hidden baby out of reach of collisions; the saved
      // centres are put back after the delay.
      boxCollider.center += Vector3.up * 1000.0f;
    }

    ShadowMeshGenerator sheepShadow = mBabySheep.GetComponent<ShadowMeshGenerator>();
    sheepShadow.SetEnabled(false);
    
    SheepStateMachine sheepStateMachine = mBabySheep.GetComponent<SheepStateMachine>();
    StateWaiting waiting = mBabySheep.AddComponent<StateWaiting>();
    waiting.acceptInputs = false;
    sheepStateMachine.ForceState(waiting);

    // Reports the new sheep one unit above the birth position as soon as it spawns, before the
    // delay.
    GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeNewSheep>(1, true, ItemEnum.PlaceHolder, transform.position + new Vector3(0, 1, 0));
    
    yield return new WaitForSeconds(delay);

    for(int i = 0; i < sheepRenderer.Length; i++)
    {
      sheepRenderer[i].enabled = true;
    }

    for(int i = 0; i < sheepCollider.Length; i++)
    {
      BoxCollider boxCollider = (BoxCollider)sheepCollider[i];
      boxCollider.center = colliderCenter[i];      
    }
    
    sheepShadow.SetEnabled(true);
    sm.useGravity = true;
    BaseAnimationController animationController = mBabySheep.GetComponent<BaseAnimationController>();
    animationController.SetSheepColor(mSheepColor, true);
    animationController.SetHatSprite(HatSpriteProvider.Hat.kHatNone, AnimatedSprite.HatType.kNone);
    
    // If something replaced the waiting state during the delay, that state is kept and no fall is
    // forced.
    if(sheepStateMachine.GetCurrentState() == waiting)
    {
      StateFalling state = mBabySheep.AddComponent<StateFalling>();
      state.force = new Vector3(0, -mVelocityY, 0);
      sheepStateMachine.ForceState(state);
    }
    
    sheepShadow.UpdatePosition();

    // The baby lives on independently; only the birth object goes back to the pool.
    ObjectPool.GetInstance().PoolObject(gameObject, ObjectPool.ObjectType.kSheepBabyBirth, 0, true);
  }

  public void SetSheepColor(SheepColor sheepColor)
  {
    mSheepColor = sheepColor;

    Color colorTransparent = CustomColor.GetColor(sheepColor);
    // Untagged wool sprites keep alpha 1 only for white and become invisible for any other colour,
    // while Sheep-tagged wool is always opaque; e.g. kBlack gives black opaque tagged wool and
    // hidden untagged wool.
    colorTransparent.a = (sheepColor == SheepColor.kWhite ? 1 : 0);
    Color colorNormal = CustomColor.GetColor(sheepColor);
    colorNormal.a = 1.0f;

    if(sheepColor == SheepColor.kBlack)
    {
      GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeBlackSheep>(1, true);
    }

    SheepSprite[] sheepSprites = GetComponentsInChildren<SheepSprite>(true);
    foreach(SheepSprite sheepSprite in sheepSprites)
    {
      if(sheepSprite.spriteType == SheepSprite.SheepSpriteType.kWool)
      {
        if(sheepSprite.CompareTag("Sheep"))
        {
          sheepSprite.spriteRenderer.color = colorNormal;
        }
        else
        {
          sheepSprite.spriteRenderer.color = colorTransparent;
        }
      }
    }
  }

  public void OnActivated()
  {
    //sheepbirth gets deserialized from the savegame
    mVelocityY = 0.0f;

    ///prevent that it gets serialized
    SaveGameObjectPool sgop = GetComponent<SaveGameObjectPool>();
    // Birth objects are transient and are kept out of the save game.
    sgop.save = false;

    StartCoroutine(FallToGround());
  }

  public void OnDeactivated()
  {
    ActivateChildren(false);
  }

  public void OnCreated()
  {
    // Looks children up by name; if either is absent, .gameObject throws.
    mCloud = transform.FindChild("cloud_all_transform").gameObject;
    mSheep = transform.FindChild("sheep_transform").gameObject;
    ActivateChildren(false);
  }

  private void ActivateChildren(bool activate)
  {
    mCloud.SetActive(activate);
    mSheep.SetActive(activate);
  }

  #region IPoolable
  public int GetPoolPriority()
  {
    return 1;
  }
  #endregion
}
