using UnityEngine;

/// <summary>
/// The sheep dies: it plays its death, then a tombstone takes its place, its sprites rise into
/// the sky as a cloud (SheepDied), the flock and the statistics forget it, and the sheep goes
/// back to the object pool. Nothing can interrupt it.
/// </summary>
public class StateDying : ISheepState
{
    private float mTimer;
    private bool mDied = false;

    public override bool CanBeAborted(AbortType abortType)
    {
        return false;
    }

    public override bool AllowThoughtBubble()
    {
        return false;
    }

    public override bool CanBeFlashed()
    {
        return false;
    }

    public override bool CanBeCrashed()
    {
        return false;
    }

    public override bool BounceOffTrampoline()
    {
        return false;
    }

    protected override void BeginState(ISheepState previousState)
    {
        GetComponent<SheepMover>().StopMovement();
        mSheepAnimationController.ForcePlayAnimation(Animations.FullDying);
        mTimer = mSheepAnimationController.GetAnimationDuration(Animations.FullDying);
        // From now on the state machine takes no other state.
        mSheepStateMachine.SheepDies();
    }

    protected override void EndState(ISheepState nextState)
    {
        if (mDied)
        {
            if (OnStateSucceded != null)
            {
                OnStateSucceded();
            }
        }
        else if (OnStateFailed != null)
        {
            OnStateFailed();
        }
    }

    void Update()
    {
        if (HasEnded() || mDied)
        {
            return;
        }

        mTimer -= Time.deltaTime;
        if (mTimer > 0f)
        {
            return;
        }

        mDied = true;
        if (GlobalGameObjects.TombstoneManager != null)
        {
            GlobalGameObjects.TombstoneManager.CreateTombstoneForSheep(mFlockSheep);
        }
        CreateRisingSheep();
        mFlockSheep.OnSheepDied();
        ObjectPool.GetInstance().TryToPoolObject(gameObject);
    }

    /// <summary>
    /// Copies the sheep's visible sprites into a new object that rises to the cloud layer.
    /// </summary>
    private void CreateRisingSheep()
    {
        GameObject risingSheep = new GameObject("sheep_died");
        risingSheep.transform.position = transform.position;

        SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            if (!renderers[i].enabled || renderers[i].sprite == null)
            {
                continue;
            }

            GameObject part = new GameObject(renderers[i].gameObject.name);
            part.transform.parent = risingSheep.transform;
            part.transform.position = renderers[i].transform.position;
            part.transform.localScale = transform.localScale;
            SpriteRenderer copy = part.AddComponent<SpriteRenderer>();
            copy.sprite = renderers[i].sprite;
            copy.color = renderers[i].color;
            copy.sharedMaterial = renderers[i].sharedMaterial;
        }

        risingSheep.AddComponent<SheepDied>().RiseToSky(mSheepAnimationController.GetWoolColor());
    }
}
