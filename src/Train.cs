/*
 * Starts its Animator on a chosen state part way through, once at startup.
 */
using UnityEngine;

public class Train : MonoBehaviour
{
    [Range(0f, 1f)]
    public float normalizedTime;
    [AnimationPopup]
    public string animationName = string.Empty;

    void Start()
    {
        // Layer 0, with normalizedTime 0.5 starting halfway through the state.
        GetComponent<Animator>().Play(animationName, 0, normalizedTime);
    }
}
