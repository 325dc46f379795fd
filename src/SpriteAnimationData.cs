/*
 * Serializable holder for a sprite renderer on a given object, whose other members work only after
 * Init has run.
 */
using System;
using UnityEngine;

[Serializable]
public class SpriteAnimationData
{
    protected GameObject gameObject;
    protected SpriteRenderer renderer;

    /// <summary>
    /// Reads through the stored object, so it needs Init first.
    /// </summary>
    public Transform parent
    {
        get
        {
            return gameObject.transform.parent;
        }
    }

    public void Init(GameObject g, Material m)
    {
        gameObject = g;
        renderer = gameObject.GetComponent<SpriteRenderer>();
        // Removing any existing renderer and adding a fresh one leaves exactly this class's
        // renderer, carrying the given shared material.
        UnityEngine.Object.DestroyImmediate(renderer);

        renderer = gameObject.AddComponent<SpriteRenderer>();
        renderer.sharedMaterial = m;
    }

    public void SetMaterial(Material newMaterial)
    {
        if (renderer != null)
        {
            renderer.material = newMaterial;
        }
    }

    public void SetActive(bool active)
    {
        if (renderer != null)
        {
            renderer.enabled = active;
        }
    }
}
