using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

[AddComponentMenu("CloudsAndSheep/Interact/InputHandler/CollectableObjects/HappyStarInputHandler")]
public class HappyStarInputHandler : ResourceInputHandler, IResetable
{

	Vector3 mStartPosition = Vector3.zero;

    void IResetable.Reset()
    {
		
		// HACK for memory performance:
		// HappyStarInputHandler can reattach to a gameobject several
		// times because of the ObjectPool. The ObjectPool pools the
		// GameObjects not the components, so when constantly activating
		// and deactivating components some of their fields can keep stale values.
		// This is especially true
		// when the component uses its fade in/out effect without resetting them.
		
		// Set material fade out to default value since its faded
		Color color = GetComponent<Renderer>().material.color;
		color.a = 1f;
		GetComponent<Renderer>().material.color = color;
		
		// Reset animation to idle, since the fade-out may have been played
		Animator animator = GetComponent<Animator>();
		if (animator != null)
		{
			animator.Play("happyStarIdle");
		}
    }

    protected override void Start()
    {
        base.Start();
		
        mStartPosition = transform.position;
		resourceType = Resource.HappyStars;
        // Rises to at least 1.5 plus 0.75 to 1.25, so a star spawned at y 0.2 ends between 2.25
        // and 2.75.
        StartCoroutine(FlyUpwards(Mathf.Max(mStartPosition.y, 1.5f) + Random.Range(0.75f, 1.25f)) );
    }

    IEnumerator DestoryOnAnimationEnd()
    {	
		// Waits one frame so the Animator has switched to the destroy state before its length is
		// read.
		yield return null;

		Animator animator = GetComponent<Animator>();
        float duration = animator.GetCurrentAnimatorStateInfo(0).length;
        float timer = 0f;
		
		// spawn happy star for flying animation
		GameObject newHappyStarGo = ObjectPool.GetInstance ().GetObject (ObjectPool.ObjectType.kDefaultResourceStar);
		// Shifts the flying star down by half its collider height, so its centre starts where this
		// star's base was.
		newHappyStarGo.transform.position = transform.position - Vector3.up * newHappyStarGo.GetComponentInChildren<Collider>().bounds.size.y * 0.5f;
		ResourceInputHandler rih = newHappyStarGo.GetComponent<ResourceInputHandler>();
        if (rih != null)
        {
            rih.autoCollectTimer = 0f;
            // Setting isCollected runs the flying animation on the new star; it is not added to
            // resources a second time here.
            rih.isCollected = true;
        }
        
        if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game)
        {
            GlobalGameObjects.ResourceDisplay.ShowResource(resourceType);
        }
		
        while (timer < duration)
        {
            timer += Time.deltaTime;
            yield return null;
        }
        
        SaveGameObjectPool sgop = GetComponent<SaveGameObjectPool>();
        
        // Pooled objects go back to the pool with their saved type and variation; others are
        // destroyed.
        if (sgop != null && sgop.type != ObjectPool.ObjectType.kNone)
        {
            ObjectPool.GetInstance().PoolObject(gameObject, sgop.type, sgop.variation);
        }
        else
        {
            Destroy(gameObject);
        }
        yield return null;
    }

    protected override void PlayOnHitAnimation()
    {
        Animator animator = GetComponent<Animator>();
        animator.Play("happyStarDestroy");
        MasterAudio.PlaySound3DAtVector3AndForget("HappyStarCollect", transform.position);
        StartCoroutine(DestoryOnAnimationEnd());
    }

    IEnumerator FlyUpwards(float targetHeight)
    {
        Vector2 min = GlobalGameObjects.WorldConstraints.worldMin;
        Vector2 max = GlobalGameObjects.WorldConstraints.worldMax;

        Vector3 startPosition = transform.position;
        Vector3 endPosition = startPosition;
        endPosition.y = targetHeight;
        float offset = 1f;

        // Keeps the end point one unit inside the world bounds on x.
        endPosition.x = Mathf.Clamp(endPosition.x, min.x + offset, max.x - offset);

        float t = 0f;

        // Stops rising as soon as the star is collected so the fly-to-display motion takes over.
        // The sine ease reaches the target after one second.
        while (t < 1f && !isCollected)
        {
                t += Time.deltaTime;
            transform.position = Vector3.Lerp(startPosition, endPosition, Mathf.Sin(t * Mathf.PI * .5f));

            yield return new WaitForEndOfFrame();
        }

        yield return null;
    }

    public override int GetHighlightMask()
    {
        return mIsCollected
            ? HighlightProperties.HIGHLIGHT_RESOURCE_COLLECTED
            : HighlightProperties.HIGHLIGHT_HAPPY_STAR;
    }

    public override void OnActivated()
    {
        base.OnActivated();
        StartCoroutine(FlyUpwards(Mathf.Max(transform.position.y, 1.5f) + Random.Range(0.75f, 1.25f)) );
    }

	protected override Vector3 GetPositionForSaveGame()
	{
		// The spawn position is saved rather than the risen height, so a reload starts the climb
		// from the spawn point again. A zero vector means Start has not run yet.
		if (mStartPosition != Vector3.zero)
		{
			return mStartPosition;
		}
		return transform.position;
	}
}
