/*
 * Turns a dead sheep's sprite pieces into a cloud. RiseToSky picks a cloud size and colour from
 * the sheep's brightness. It gives every child SpriteRenderer its own random start delay, rise
 * time, fade time and a target near the cloud layer height. Update then moves and recolours the
 * pieces each frame and drops those whose rise time is used up. When none remain, it asks
 * CloudMaster for a cloud of the chosen size at the sheep's x/z and destroys this object. Update
 * does nothing until RiseToSky has filled the list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


[AddComponentMenu("CloudsAndSheep/Sheep/PrefabDie/SheepDied")]
public class SheepDied : MonoBehaviour 
{

  private class SheepCloudAdditionalInformation
  {
    public float riseTimer;
    public float targetRiseTime;

    public float decolorationTimer;
    public float targetDecolorationTime;

    public float riseDelay;
    public SpriteRenderer spriteRenderer;

    public Transform transform;
    public Vector3 targetPosition;
    public Vector3 startingPosition;

    public Color startingColor;
    public Color targetColor;
  }

  public float RiseToSkyMaximumDelay = 2f;
  public float MaximumRiseTime = 4f;
  public float MinimumRiseTime = 2f;
  public float MaximumDecolorationTime = 1.5f;
  public float MinimumDecolorationTime = 1f;

  private List<SheepCloudAdditionalInformation> mAllCloudInformations;

  protected Vector3 targetCloudPosition;
  private float mTimer;

  private int mMergedCloudsize;

  void Update()
  {
    if(mAllCloudInformations != null && mAllCloudInformations.Count > 0)
    {
      mTimer += Time.deltaTime;

      const float overshoot = 0.05f; //percent
      // The rise has two phases: the first 90% of the time lerps up to 5% above the target height,
      // and the last 10% settles back; e.g. target y 10 reaches 10.5 at t 0.9 and 10 at t 1.
      const float overshootTiming = 0.9f;

      foreach (SheepCloudAdditionalInformation info in mAllCloudInformations)
      {
        if(info.riseDelay <= 0)
        {
          // Clamping keeps the piece at its target once the timer passes the rise time.
          float t = Mathf.Clamp01(info.riseTimer / info.targetRiseTime);

          Vector3 pos;
          if (t < overshootTiming)
          {
            pos = Vector3.Lerp(info.startingPosition, new Vector3(info.targetPosition.x, info.targetPosition.y * (1 + overshoot), info.targetPosition.z), t / overshootTiming);
          }
          else 
          {
            pos = Vector3.Lerp(new Vector3(info.targetPosition.x, info.targetPosition.y * (1 + overshoot), info.targetPosition.z), info.targetPosition, (t - overshootTiming) / (1 - overshootTiming));
          }

          info.transform.position = pos;
          info.riseTimer += Time.deltaTime;
        }
        else
        {
          info.riseDelay -= Time.deltaTime;
        }

        // Fading starts on the first frame whatever the rise delay; with the default ranges it
        // lasts at most 1.5 s, so it ends before any rise, which takes at least 2 s.
        float t2 = Mathf.Clamp01(info.decolorationTimer / info.targetDecolorationTime);
        info.spriteRenderer.color = Color.Lerp(info.startingColor, info.targetColor, t2);
        info.decolorationTimer += Time.deltaTime;
      }

      // A piece leaves the list once its rise timer reaches its rise time, after which it is no
      // longer moved or recoloured.
      mAllCloudInformations = mAllCloudInformations.Where(x => x.riseTimer < x.targetRiseTime).ToList();

      // Create the cloud the sheep has been transformed to and finish RiseToSky
      if (mAllCloudInformations.Count == 0)
      {
        GlobalGameObjects.CloudMaster.CreateCloud(targetCloudPosition, mMergedCloudsize);
        Destroy(gameObject);
        return;
      }
    }  
  }

  public void RiseToSky(Color sheepColor)
  {
    Color cloudColor = Color.white;

    // Default size is 8 or 9, since Random.value gives 0 to 1; 10 only when the value is exactly
    // 1.
    mMergedCloudsize = Mathf.FloorToInt
    (
      8f + 2f * Random.value
    );

    const float minCloudTransformValue = 0.4f;
    const float maxCloudTransformValue = 0.75f;

    // Brightness as a weighted sum of the colour channels: white gives 1.0 and keeps size and
    // white, while black gives 0 and takes the darkest branch.
    float sheepValue = Vector3.Dot(new Vector3(sheepColor.r, sheepColor.g, sheepColor.b), new Vector3(0.3f, 0.59f, 0.11f));

    if(sheepValue < minCloudTransformValue)
    {
      mMergedCloudsize = Mathf.FloorToInt
      (
        32f
      );
      // Dark sheep always merge into a size-32 dark grey cloud; alpha 0 fades the pieces out while
      // they rise.
      cloudColor = new Color(0.375f, 0.375f, 0.375f, 0);
    }
    else if(sheepValue < maxCloudTransformValue)
    {
      cloudColor = new Color(0.733f, 0.733f, 0.733f, 0);
      // Mid-bright sheep give a light grey cloud of size 16 to 19.
      mMergedCloudsize = Mathf.FloorToInt
      (
        16f + 4f * Random.value
      );
    }

    mAllCloudInformations = new List<SheepCloudAdditionalInformation>();
    // Passing true includes inactive renderers, so every sprite piece rises.
    SpriteRenderer[] allChildren = GetComponentsInChildren<SpriteRenderer>(true);

    // Cloud height depends on the sheep's z, so sheep at different depths rise to different
    // layers.
    float targetCloudHeight = GlobalGameObjects.WorldConstraints.GetCloudLayerHeight(transform.position.z);
    targetCloudPosition = new Vector3(transform.position.x, targetCloudHeight, transform.position.z);

    for (int i = allChildren.Count(); i > 0 ; i--) 
    {
      SpriteRenderer child = allChildren[i-1];

      mAllCloudInformations.Add(new SheepCloudAdditionalInformation
      {
        riseTimer = 0f,
        targetRiseTime = Random.Range(MinimumRiseTime, MaximumRiseTime),
        spriteRenderer = child,

        riseDelay = Random.Range(0f, RiseToSkyMaximumDelay),
        decolorationTimer = 0,
        targetDecolorationTime = Random.Range(MinimumDecolorationTime, MaximumDecolorationTime),

        transform = child.transform,
        targetPosition = new Vector3(child.transform.position.x, targetCloudHeight, child.transform.position.z)
        + new Vector3(Random.Range(-0.2f, 0.2f), Random.Range(-0.2f, 0.2f), Random.Range(-0.2f, 0.2f)),
        startingPosition = child.transform.position,

        startingColor = child.color,
        targetColor = cloudColor,
      });
    }
  }
}
