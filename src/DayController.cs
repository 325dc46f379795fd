/*
 * Runs a looping day cycle. timeValue advances as a fraction of a day and wraps at 1. Each time
 * the sun curve's output changes, that value drives a global saturation shader value, the sky
 * gradient colors, the sun object's rotation and the star alpha. Start builds a two-band sky quad
 * and one merged star mesh behind the play area, then bisects the curve for sunrise and sunset
 * times. Static dayTimeValue and dayTimeUpdated expose the latest sun value and whether time moved
 * this frame. Each completed day adds one to the GameDays statistic.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/World/DayController")]
public class DayController : MonoBehaviour, ISavegameSerializeable
{
    /// <summary>
    /// Seconds of real time per full day; at 300, each second adds 1/300 to timeValue.
    /// </summary>
    public float dayDuration = 300;

    public CCText textboxLabel;
    public AnimationCurve sunPosition;
    private Transform sun;
    public Material starMaterial;
    public Material skyMaterial;
    public int starsAmount = 50;
    public float skyHeight;
    public float skyHeightOffset;
    /// <summary>
    /// Fraction of skyHeight, measured up from the sky's bottom edge, where the texture fade ends
    /// and the upper band begins.
    /// </summary>
    public float skyFadePercentage;

    [SaveGameValue]
    public float timeValue { get { return _timeValue; } set { _timeValue = value; } }
    private float _timeValue = 0.5f;
    
    public float sunRise { get; private set; }
    public float sunSet { get; private set; }
    public static float dayTimeValue { get; private set; }
    public static bool dayTimeUpdated { get; private set; }
    public float maxTutorialDayTime { get; private set; }

    private WorldConstraints mConstraints;

    private GameObject mStarContainer;
    private Color mStarColor = Color.white;

    private void Start()
    {
        dayTimeValue = 0.5f;
        maxTutorialDayTime = 0.75f;

        mConstraints = GlobalGameObjects.WorldConstraints;
        sun = GameObject.Find("SunAndMoon").transform;

        CreateSky();

        sunRise = GetTimeForSunChange(true);
        sunSet = GetTimeForSunChange(false);
    }

    /// <summary>
    /// Bisection for the time where sunPosition crosses 0.5. It starts at 0.25 for sunrise or 0.75
    /// for sunset, moves by a step that halves each pass, and stops after 20 passes or once within
    /// 0.01. Sunrise treats the curve as rising and sunset as falling. The steps sum to under 0.25,
    /// so results stay inside 0..0.5 or 0.5..1. Example: a sunrise value of 0.3 at 0.25 moves to
    /// 0.375, then by 0.0625.
    /// </summary>
    private float GetTimeForSunChange(bool sunRise)
    {
        float time = sunRise ? 0.25f : 0.75f;
        float step = 0.125f;

        float target = 0.5f;
        float thres = 0.01f;

        for (int i = 0; i < 20; i++)
        {
            float val = sunPosition.Evaluate(time);

            if (Mathf.Abs(val - target) < thres)
            {
                break;
            }

            if (sunRise)
            {
                time = val > target ? time - step : time + step;
            }
            else
            {
                time = val > target ? time + step : time - step;
            }

            step *= 0.5f;
        }

        return time;
    }

    private void CreateSky()
    {
        Mesh mesh = new Mesh();
        mesh.name = "SkyMesh";

        Vector3 position = new Vector3((mConstraints.groundMax.x + mConstraints.groundMin.x) * 0.5f,
                                       skyHeightOffset,
                                       mConstraints.worldMax.y + 60f);

        Vector3 scale = new Vector3(mConstraints.groundMax.x - mConstraints.groundMin.x + 60, skyHeight, 0);

        Vector3[] vertices = new Vector3[6];
        vertices[0] = new Vector3(position.x - scale.x * 0.5f, position.y - scale.y * 0.5f, position.z);
        vertices[1] = new Vector3(position.x + scale.x * 0.5f, position.y - scale.y * 0.5f, position.z);
        vertices[2] = new Vector3(position.x - scale.x * 0.5f, position.y - scale.y * (0.5f - skyFadePercentage), position.z);
        vertices[3] = new Vector3(position.x + scale.x * 0.5f, position.y - scale.y * (0.5f - skyFadePercentage), position.z);
        vertices[4] = new Vector3(position.x - scale.x * 0.5f, position.y + scale.y * 0.5f, position.z);
        vertices[5] = new Vector3(position.x + scale.x * 0.5f, position.y + scale.y * 0.5f, position.z);

        Vector2[] uvs = new Vector2[6];
        uvs[0] = new Vector2(0, 1);
        uvs[1] = new Vector2(1, 1);
        uvs[2] = new Vector2(0, 0);
        uvs[3] = new Vector2(1, 0);
        uvs[4] = new Vector2(0, 0);
        uvs[5] = new Vector2(1, 0);

        // Triangles 0-2-3 and 0-3-1 form the lower fading band; 2-4-5 and 2-5-3 form the upper
        // band.
        int[] indices = new int[12];
        indices[0] = 0;
        indices[1] = 2;
        indices[2] = 3;
        indices[3] = 0;
        indices[4] = 3;
        indices[5] = 1;
        indices[6] = 2;
        indices[7] = 4;
        indices[8] = 5;
        indices[9] = 2;
        indices[10] = 5;
        indices[11] = 3;

        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.triangles = indices;
        mesh.RecalculateBounds();
        mesh.RecalculateNormals();

        GameObject go = new GameObject("Sky");
        go.transform.position = Vector3.zero;
        MeshFilter filter = go.AddComponent<MeshFilter>();
        filter.mesh = mesh;
        MeshRenderer renderer = go.AddComponent<MeshRenderer>();
        renderer.material = skyMaterial;

        // Stars are built here because they need mConstraints, which Start sets before calling
        // CreateSky.
        CreateStars();
    }


    /// <summary>
    /// UpdateStars writes alpha straight into starMaterial, so the color captured in CreateStars is
    /// put back here. The global saturation is also reset to 0.
    /// </summary>
    private void OnDestroy()
    {
        starMaterial.color = mStarColor;
        Shader.SetGlobalFloat("_Saturation", 0.0f);
    }

    /// <summary>
    /// Saturation is 1 minus the sun value, so full sun samples both gradients at 0 and full dark
    /// at 1. Nothing happens when no environments manager exists.
    /// </summary>
    public void ForceSkyColorUpdate()
    {
        EnvironmentsManager environmentsManager = GlobalGameObjects.EnvironmentsManager;

        if (environmentsManager != null)
        {
            float sunValue = sunPosition.Evaluate(timeValue); //curve: 1 day 0 night
            float saturation = 1f - sunValue;

            skyMaterial.SetColor("_PrimaryColor", environmentsManager.GetCurrentEnvironmentData().skyGradientTop.Evaluate(saturation));
            skyMaterial.SetColor("_SecondaryColor", environmentsManager.GetCurrentEnvironmentData().skyGradientBottom.Evaluate(saturation));
        }
    }

    /// <summary>
    /// Last applied sun value. It starts at 0, so the first frame applies visuals unless the curve
    /// reads exactly 0.
    /// </summary>
    private float mOldDayValue;

    private void Update()
    {
        float oldTimeValue = timeValue;
        timeValue += Time.deltaTime / dayDuration;

        // While the campfire tutorial is still available, time cannot pass maxTutorialDayTime
        // (0.75) and stalls there; dayTimeUpdated then turns false.
        if (timeValue > maxTutorialDayTime && 
            TutorialSystem.GetInstance().GetTutorialState<TutorialCampfire>() == Tutorial.TutorialState.kStateAvailable)
        {
            timeValue = maxTutorialDayTime;
        }

        dayTimeUpdated = !Mathf.Approximately(oldTimeValue, timeValue);
        float sunValue = sunPosition.Evaluate(timeValue); //curve: 1 day 0 night

        if (sunValue != mOldDayValue)
        {
            mOldDayValue = sunValue;
            float saturation = 1f - sunValue;

            Shader.SetGlobalFloat("_Saturation", saturation);
            ForceSkyColorUpdate();

            if (sun != null)
            {
                float rotation = 0;

                // ^
                // |
                // |
                // 0---->
                // One day actually goes like ->

                if (timeValue < 0.5f) //this check is on simulation time only so night can be festive
                {
                    // Morning maps sun 0..1 to 90..~270 degrees, and afternoon maps sun 1..0 to
                    // ~270..~450 (same as 90). Both halves therefore meet at 270 at full sun and
                    // at 90 at full dark.
                    rotation = Mathf.Lerp(0, 359.99f, sunValue * 0.5f) + 90;
                }
                else
                {
                    rotation = Mathf.Lerp(359.99f, 0, sunValue * 0.5f) + 90;
                }

                sun.rotation = Quaternion.Euler(0, 0, rotation);

                // The rounded distance from 180 equals 90 only near 90 or 270 degrees, which is
                // full dark or full sun; there the sun object is deactivated. Otherwise it is
                // active, and its children spin at 40 degrees per second while the sun value keeps
                // changing.
                if (Mathf.Round(Mathf.Abs(sun.rotation.eulerAngles.z - 180f)) == 90f)
                {
                    for (int i = 0; i < sun.childCount; i++)
                    {
                        sun.gameObject.SetActive(false);
                    }
                }
                else
                {
                    for (int i = 0; i < sun.childCount; i++)
                    {
                        sun.gameObject.SetActive(true);

                        sun.GetChild(i).Rotate(0, 0, -40 * Time.deltaTime);
                    }
                }
            }

            // dayTimeValue still holds the previous sun value here. The alpha is (saturation -
            // 0.5) / 0.5: saturation 0.5 gives 0 and 1 gives 1, while lower values go negative and
            // hide the stars.
            if (starsAmount > 0 && dayTimeValue != sunValue)
            {
                UpdateStars((saturation - 0.5f) / 0.5f);
            }

            dayTimeValue = sunValue;
        }

        if (timeValue >= 1)
        {
            timeValue--;
            GlobalGameObjects.StatisticsManager.UpdateStatisticsToken(StatisticsManager.StatisticsTokenIdentifier.GameDays, 1, true);
        }

        UpdateUI();
    }

    public bool IsNight()
    {
        float sunValue = sunPosition.Evaluate(timeValue);

        return sunValue <= 0.3f;
    }

    /// <summary>
    /// Scatters starsAmount stars over the ground width plus 30 on each side, at y -8..5, scale
    /// 0.25..0.4 and a depth 50 past worldMax.y. Copies of one ellipse mesh are then merged into a
    /// single mesh on the Stars container using each star's world matrix. The per-star GameObjects
    /// remain as transform-only children.
    /// </summary>
    private void CreateStars()
    {
        mStarContainer = new GameObject();
        mStarContainer.transform.position = Vector3.zero;
        mStarContainer.name = "Stars";

        Vector3 position = new Vector3(0.0f, 0.0f, mConstraints.worldMax.y + 50f);
        Vector3 scale = Vector3.zero;

        CachedMesh starMesh = new CachedMesh(string.Empty);

        Ellipse.CreateEllipse(8, 0.25f, 0.25f, ref starMesh);

        mStarColor = starMaterial.color;

        List<CombineInstance> combine = new List<CombineInstance>();

        for (int i = 0; i < starsAmount; i++)
        {
            position.x = UnityEngine.Random.Range(mConstraints.groundMin.x - 30, mConstraints.groundMax.x + 30);
            position.y = UnityEngine.Random.Range(-8f, 5f);
            scale = Vector3.one * UnityEngine.Random.Range(0.25f, 0.4f);

            CombineInstance ci;

            GameObject star = new GameObject();
            star.name = string.Format("Star_{0}", i);
            star.transform.position = position;
            star.transform.localScale = scale;
            star.transform.parent = mStarContainer.transform;
            star.transform.rotation = Quaternion.Euler(-90f, 0f, 0f);

            ci = new CombineInstance();
            ci.mesh = starMesh.mesh;
            ci.transform = star.transform.localToWorldMatrix;

            combine.Add(ci);
        }

        MeshRenderer renderer = mStarContainer.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = starMaterial;

        MeshFilter filter = mStarContainer.AddComponent<MeshFilter>();
        filter.mesh = new Mesh();
        filter.mesh.CombineMeshes(combine.ToArray(), true, true);
    }

    private void UpdateStars(float value)
    {
        mStarColor.a = value;
        starMaterial.color = mStarColor;

        // The container toggles only on a sign change: any positive alpha shows it, and 0 or below
        // hides it.
        if (!mStarContainer.activeSelf && value > 0.0f)
        {
            mStarContainer.SetActive(true);
        }
        else if (mStarContainer.activeSelf && value <= 0.0f)
        {
            mStarContainer.SetActive(false);
        }
    }

    private void UpdateUI()
    {
        if (textboxLabel == null)
        {
            return;
        }

        // Converts the day fraction to minutes out of 1440: 0.5 gives 720, shown as 12:00, and
        // 0.7604 gives 1095, shown as 18:15. Values above about 0.99965 round to 1440 and read
        // 24:00.
        int time = Mathf.RoundToInt(timeValue * 24f * 60f);
        int hours = time / 60;
        int minutes = time - (hours * 60);

        textboxLabel.Text = string.Format("Clock: {0:00}:{1:00}", hours, minutes);
    }

    #region ISavegameSerializeable Members

    public void OnLoad(List<System.Type> attributes)
    {
    }
    #endregion

    /// <summary>
    /// Draws the same sky rectangle and fade line as CreateSky in the editor. It fetches the
    /// constraints itself because Start may not have run.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        if (mConstraints == null)
        {
            mConstraints = GlobalGameObjects.WorldConstraints;
        }

        if (mConstraints == null)
        {
            return;
        }

        Vector3 position = new Vector3((mConstraints.groundMax.x + mConstraints.groundMin.x) * 0.5f,
                                       skyHeightOffset,
                                       mConstraints.worldMax.y + 60f);

        Vector3 scale = new Vector3(mConstraints.groundMax.x - mConstraints.groundMin.x + 60f, skyHeight, 0);

        Gizmos.DrawWireCube(position, scale);
        Vector3 pos1 = new Vector3(position.x - scale.x * 0.5f, position.y - scale.y * (0.5f - skyFadePercentage), position.z);
        Vector3 pos2 = new Vector3(position.x + scale.x * 0.5f, position.y - scale.y * (0.5f - skyFadePercentage), position.z);
        Gizmos.DrawLine(pos1, pos2);
    }
}
