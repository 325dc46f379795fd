using System.Collections;
using DarkTonic.MasterAudio;
using UnityEngine;

/// <summary>
/// Lets an object bounce: its scale swells to scale times its default scale and back within
/// duration seconds. A tap on the object (through an ActivateOnTap on it) bounces it too, without
/// consuming the tap.
/// </summary>
public class BounceOnTap : MonoBehaviour, IActivatableOnTap
{
    public const float DEFAULT_DURATION = 0.25f;
    public const float DEFAULT_SCALE = 1.1f;

    public string bounceSound = string.Empty;

    private Vector3 mDefaultScale = Vector3.one;
    private bool mDefaultScaleSet = false;
    private IEnumerator mBounceCoroutine = null;
    private ActivateOnTap mActivateOnTap = null;

    void Awake()
    {
        if (!mDefaultScaleSet)
        {
            mDefaultScale = transform.localScale;
            mDefaultScaleSet = true;
        }
    }

    void OnEnable()
    {
        RegisterAtActivateOnTap();
    }

    void Start()
    {
        // The ActivateOnTap may have been added after this component.
        RegisterAtActivateOnTap();
    }

    private void RegisterAtActivateOnTap()
    {
        mActivateOnTap = GetComponent<ActivateOnTap>();
        if (mActivateOnTap != null)
        {
            mActivateOnTap.RegisterActivatable(this);
        }
    }

    void OnDisable()
    {
        StopBounce();
        if (mActivateOnTap != null)
        {
            mActivateOnTap.UnregisterActivatable(this);
        }
    }

    /// <summary>
    /// The scale the object bounces around and returns to.
    /// </summary>
    public void SetDefaultScale(Vector3 scale)
    {
        mDefaultScale = scale;
        mDefaultScaleSet = true;
    }

    public void TriggerBounce(bool playSound = true, float duration = DEFAULT_DURATION, float scale = DEFAULT_SCALE)
    {
        if (!isActiveAndEnabled)
        {
            return;
        }

        StopBounce();

        if (playSound && !string.IsNullOrEmpty(bounceSound))
        {
            MasterAudio.PlaySound3DAtVector3AndForget(bounceSound, transform.position);
        }

        mBounceCoroutine = Bounce(Mathf.Max(duration, 0.0001f), scale);
        StartCoroutine(mBounceCoroutine);
    }

    /// <summary>
    /// Ends a running bounce and puts the default scale back.
    /// </summary>
    public void StopBounce()
    {
        if (mBounceCoroutine != null)
        {
            StopCoroutine(mBounceCoroutine);
            mBounceCoroutine = null;
            transform.localScale = mDefaultScale;
        }
    }

    private IEnumerator Bounce(float duration, float scale)
    {
        float timer = 0.0f;
        while (timer < duration)
        {
            timer += Time.deltaTime;
            // Half a sine wave: 0 at the start and the end, the full swell in the middle.
            float swell = Mathf.Sin(Mathf.Clamp01(timer / duration) * Mathf.PI);
            transform.localScale = mDefaultScale * Mathf.Lerp(1.0f, scale, swell);
            yield return null;
        }

        transform.localScale = mDefaultScale;
        mBounceCoroutine = null;
    }

    //===================================================================================
    //TAP
    //===================================================================================
    public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
    {
        return false;
    }

    public bool OnTapSuccess(Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod)
    {
        if (!justCleanUp)
        {
            TriggerBounce();
        }
        return false;
    }

    public int GetPriority()
    {
        return int.MaxValue;
    }

    public bool ReceiveHitEvents()
    {
        return false;
    }
}
