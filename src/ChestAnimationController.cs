using UnityEngine;

/// <summary>
/// Plays the animations of the shop chest (e.g. "chest_open_scrolling" while the item list is
/// scrolled) on the Animator of the chest prefab. A chest without an Animator plays nothing.
/// </summary>
public class ChestAnimationController : MonoBehaviour
{
    private Animator mAnimator = null;

    void Awake()
    {
        this.mAnimator = this.GetComponentInChildren<Animator>();
    }

    /// <summary>
    /// Starts the named animation state from its beginning.
    /// </summary>
    public void PlayAnimation(string animationName)
    {
        if (this.mAnimator == null)
        {
            this.mAnimator = this.GetComponentInChildren<Animator>();
        }

        if (this.mAnimator != null)
        {
            this.mAnimator.Play(animationName, -1, 0f);
        }
    }
}
