/*
 * Base component for a timed on-screen notice. Initialize builds a framed background, sets the
 * starting transparency, adds tap input and a box collider, then fades everything in. Update
 * counts timeActive down in real time unless paused, and once it drops below zero starts a
 * fade-out that ends by destroying the object. By default a tap destroys it at once without
 * fading. CreateBackground must run before AddInputComponents, because the collider is sized from
 * the background renderer it stores.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public abstract class IMessageType : MonoBehaviour
{
    private Camera ReferenceCamera
    {
        get 
        {
            return GlobalGameObjects.UICamera;
        }
    }

    /// <summary>
    /// Assigned in CreateBackground and read by AddInputComponents for the collider size, so it is
    /// null until CreateBackground has run.
    /// </summary>
    protected Renderer mBackgroundRenderer; //component for destroying the whole object

    /// <summary>
    /// Seconds left before the fade-out starts. MessageSystem.ShowMessage seeds it with
    /// displayDuration, Update lowers it, and InitializeRenderer derives the starting alpha from
    /// it.
    /// </summary>
    public float timeActive = 0;
    /// <summary>
    /// Keeps Update from starting a second EndingCoroutine on later frames once timeActive is
    /// already negative.
    /// </summary>
    protected bool mIsRemoving = false;
    /// <summary>
    /// Only the countdown in Update reads this; fade coroutines already running keep going while it
    /// is set.
    /// </summary>
    protected bool mPaused = false;

    #region MonoBehaviour
    public virtual void Initialize()
    {
        CreateBackground();
        InitializeRenderer();
        AddInputComponents();

        StartCoroutine(InitialCoroutine());
    }

    protected void AddInputComponents()
    {
        gameObject.AddComponent<ModularInputHandler>();

        ButtonInputHandler inputHandler = gameObject.AddComponent<ButtonInputHandler>();
        inputHandler.OnInputEnd += OnTapped;

        BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
        boxCollider.size = mBackgroundRenderer.bounds.size;
    }

    /// <summary>
    /// Starting alpha is clamp(3 - timeActive, 0, 2) / 2: with timeActive 3 or more it is 0, with 2
    /// it is 0.5, and at 1 or less it is 1. Text renderers take it through the _Alpha shader
    /// property, all others through the material colour.
    /// </summary>
    protected void InitializeRenderer()
    {
        Renderer[] childrenRenderers = GetComponentsInChildren<Renderer>(true); //true for getting inactive objects
        foreach (Renderer rend in childrenRenderers)
        {
            if (rend.gameObject.GetComponent<CCText>() != null)
            {
                rend.material.SetFloat("_Alpha", Mathf.Clamp(3 - timeActive, 0, 2) / 2); 
            }
            else
            {
                Color tmpColor = rend.material.color;
                tmpColor.a = Mathf.Clamp(3 - timeActive, 0, 2) / 2;
                rend.material.color = tmpColor;
            }
        }
    }

    protected void CreateBackground()
    {
        gameObject.layer = LayerMask.NameToLayer("UI");

        Vector2 size = new Vector2(1.2f, 0.25f);

        const float frameSize = 0.05f;
        StretchBox stretchBox = new StretchBox(size.x,
                                       size.y,
                                       frameSize,
                                       GlobalGameObjects.MessageSystem.defaultBackground,
                                       PopupConfiguration.PopupBackgroundMaterial(), false);
        stretchBox.gameObject.name = "Background";

        //create and enable stretchBox
        stretchBox.gameObject.transform.parent = transform;
        stretchBox.gameObject.transform.localPosition = new Vector3(-size.x * 0.5f, - size.y * 0.5f, 0.0f);
        stretchBox.gameObject.layer = gameObject.layer;
        mBackgroundRenderer = stretchBox.gameObject.GetComponent<Renderer>();
        stretchBox.RecalculateMesh();

        // calculate and set position
        Vector3 targetPosition = GlobalGameObjects.ExperienceDisplay.GetTargetPosition(false);
        // Lowers the message below the experience display's target point by half the background
        // height plus 0.1; with extents.y of 0.125 the position drops by 0.225.
        targetPosition.y -= stretchBox.gameObject.GetComponent<Renderer>().bounds.extents.y + 0.1f;
        transform.position = targetPosition;
    }

    protected virtual void Update()
    {
        if (! mPaused)
        {
            timeActive -= RealTimesystem.RealDeltaTime;
        
            if ((timeActive < 0) && (mIsRemoving == false))
            {
                mIsRemoving = true;
                StartCoroutine(EndingCoroutine());
            }
        }
    }
    #endregion

    public virtual void PauseMessage()
    {
        mPaused = true;
    }

    public virtual void UnpauseMessage()
    {
        mPaused = false;
    }


    #region Coroutines
    /// <summary>
    /// Raises alpha from near 0 towards 1 over fadeDuration using real delta time, one step per
    /// frame end. With a fadeDuration of zero or less the loop never runs, and alpha keeps the
    /// value set by InitializeRenderer.
    /// </summary>
    protected virtual IEnumerator InitialCoroutine()
    {
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        float fadeTime = GlobalGameObjects.MessageSystem.fadeDuration;

        float timer = 0.0f;
        while (timer < fadeTime)
        {
            timer += RealTimesystem.RealDeltaTime;

            foreach (Renderer currentRenderer in renderers)
            {
                if (currentRenderer.gameObject.GetComponent<CCText>() != null)
                {
                    currentRenderer.material.SetFloat("_Alpha", timer/fadeTime);
                }
                else
                {
                    Color tmpColor = currentRenderer.material.color;
                    tmpColor.a = timer / fadeTime;
                    currentRenderer.material.color = tmpColor;
                }
            }

            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Lowers alpha from 1 to 0 over fadeDuration, then calls RemoveObject. Text fades through its
    /// CCText colour here, whereas the fade-in used the _Alpha property. With fadeDuration 0.5 and
    /// timer 0.25, fade is 0.5.
    /// </summary>
    protected virtual IEnumerator EndingCoroutine()
    {
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        float fadeTime = GlobalGameObjects.MessageSystem.fadeDuration;

        float timer = 0.0f;
        while (timer < fadeTime)
        {
            timer += RealTimesystem.RealDeltaTime;
        
            float fade = 1 - (timer / fadeTime);
          
            foreach (Renderer currentRenderer in renderers)
            {
                CCText text = currentRenderer.gameObject.GetComponent<CCText>();
                if(text != null)
                {
                    Color c = text.Color;
                    c.a = fade;
                    text.Color = c;
                }
                else 
                {
                    Color tmpColor = currentRenderer.material.color;
                    tmpColor.a = fade;
                    currentRenderer.material.color = tmpColor; 
                }
            }
              
            yield return new WaitForEndOfFrame();
        }

        RemoveObject();
    }
    #endregion

    #region Input Event Handling
    protected virtual void OnTapped()
    {
        RemoveObject();
    }
    #endregion

    #region Aux
    protected virtual void RemoveObject()
    {
        // Stopping the coroutines first keeps a fade from touching renderers after a tap has
        // already removed the object.
        StopAllCoroutines();

        ButtonInputHandler button = GetComponent<ButtonInputHandler>();
        if (button != null)
        {
            button.OnInputEnd -= OnTapped;
        }

        Destroy(gameObject);
    }
    #endregion
}
