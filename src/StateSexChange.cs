/*
 * Lifts a sheep in a coloured beam and swaps its gender. BeginState turns off gravity, spawns a
 * pooled beam at ground level tinted for the current gender and starts MoveOn. MoveOn waits half a
 * second, raises the sheep to height 6, then calls ChangeSex, which flips the gender and name
 * while ChangeColor fades the beam to the new gender's colour. When the fade ends, the state is
 * marked finished and StateFalling is forced; EndState turns gravity back on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StateSexChange : ISheepState {
    SheepMover mSheepMover;
    bool mFinished = false;
    SpriteRenderer mBeam;
    Color mColorMale = new Color(126 / 255f, 196 / 255f, 1f, 1);
    Color mColorFemale = new Color(225 / 255f, 186 / 255f, 1f, 1);

    public override bool CanBeAborted(AbortType abortType) {
        // The state cannot be interrupted until the colour fade has completed.
        return mFinished;
    }

    protected override void BeginState(ISheepState previousState) {
        mSheepMover = GetComponent<SheepMover>();
        // Gravity stays off for the whole state; EndState turns it back on.
        mSheepMover.useGravity = false;
        mSheepMover.SetDirection(new Vector3(0, 0.01f, 0));

        Vector3 pos = new Vector3(transform.position.x, GlobalGameObjects.WorldGenerator.GetGroundHeight(transform.position), transform.position.z);
        GameObject beam = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPropResurrection, 0, false, true, pos);
        beam.GetComponent<Animator>().Play("ResurrectionAppearLong", 0, 0f);
        beam.GetComponent<ResurrectionBeam>().cancelCleanup = true;
        mBeam = beam.GetComponentInChildren<SpriteRenderer>();
        mBeam.color = (GetComponent<FlockSheep>().gender == FlockSheep.SheepGender.Male ? mColorMale : mColorFemale);
        // The beam is destroyed 4.25 seconds after spawning, however far the state has progressed
        // by then.
        Destroy(beam, 4.25f);

        StartCoroutine(MoveOn());
    }

    protected override void EndState(ISheepState nextState) {
        mSheepMover.useGravity = true;
        if (OnStateSucceded != null) {
            OnStateSucceded();
        }
    }

    IEnumerator MoveOn() {
        float timer = 0.0f;
        // The initial wait uses scaled time, while the rise below uses
        // RealTimesystem.RealDeltaTime. At 4 units per second, rising from y = 1 to 6 takes 1.25
        // seconds.
        while (timer < (0.5f)) {
            yield return null;
            timer += Time.deltaTime;
        }

        PlayAnimation();
        // Slow up
        while (transform.position.y < 6) {
            yield return null;
            transform.position += Vector3.up * 4 * RealTimesystem.RealDeltaTime;
        }

        ChangeSex();
    }

    void ChangeSex() {
        FlockSheep flockSheep = GetComponent<FlockSheep>();
        // Both colours are picked before the gender flips, so the fade runs from the old gender's
        // colour to the new one's.
        StartCoroutine(ChangeColor(flockSheep.gender == FlockSheep.SheepGender.Male ? mColorMale : mColorFemale,
            flockSheep.gender == FlockSheep.SheepGender.Male ? mColorFemale : mColorMale));
        if (flockSheep.gender == FlockSheep.SheepGender.Male) {
            flockSheep.gender = FlockSheep.SheepGender.Female;
        }
        else {
            flockSheep.gender = FlockSheep.SheepGender.Male;
        }

        // The new name is requested for the new gender.
        flockSheep.Name = GlobalGameObjects.FlockManager.GetUniqueSheepName(flockSheep.gender);

    }

    IEnumerator ChangeColor(Color oldC, Color newC) {
        var done = 0f;
        var time = 0.5f;
        while (done < time) {
            mBeam.color = Color.Lerp(oldC, newC, done / time);
            yield return null;
            done += Time.deltaTime;
        }
        mBeam.color = newC;
        // Setting this only after the fade is what lets the forced switch to StateFalling abort
        // this state.
        mFinished = true;
        mSheepStateMachine.ForceState(gameObject.AddComponent<StateFalling>());
    }

    void PlayAnimation() {
        mSheepAnimationController.PlayAnimation(Animations.BodyCarry);
        if (mSheepAnimationController.isBaby) {
            mSheepAnimationController.PlayHeadAnimation(Random.value < 0.5f ? Animations.BabyHeadBahShort : Animations.BabyHeadBahLong);
        }
        else {
            mSheepAnimationController.PlayHeadAnimation(Animations.HeadWatchingDown);
        }
    }
}
