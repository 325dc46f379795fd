/*
 * Links two PlanInteraction components so that they advance as a pair. Init sets itself as the
 * connector of both plans and places target at the midpoint between the two sheep. Each
 * AdvancePlan call completes any waiting state on both sides, runs the NextTask a subclass has
 * set, and flips mCounter between 0 and 1. After OnFail aborts both plans, every later advance is
 * ignored.
 */
using UnityEngine;

public abstract class InteractionConnector
{
	protected PlanInteraction mPlanA;
	protected PlanInteraction mPlanB;

	public Vector3 target { get; private set; }
	protected int mCounter { get; private set; }
	protected bool mAborted { get; private set; }

	protected delegate void NextAction( PlanInteraction sender );
	protected NextAction NextTask;

	public virtual void Init( PlanInteraction a, PlanInteraction b )
	{
		mPlanA = a;
		mPlanB = b;
		mPlanA.connector = this;
		mPlanB.connector = this;

		mCounter = 0;
		mAborted = false;

		Vector3 direction = mPlanA.transform.position - mPlanB.transform.position;
		// Midpoint as B + (A − B) * 0.5, e.g. A at (4,0,0) and B at (0,0,0) gives (2,0,0).
		target = mPlanB.transform.position + direction * 0.5f;
	}

	public void AdvancePlan( PlanInteraction sender )
	{
		if( mAborted )
			return;

		FinishIdleStates();

		if( NextTask != null )
			NextTask( sender );
		mCounter = ( mCounter == 0 ) ? 1 : 0;
	}

	private void FinishIdleStates()
	{
		if( mPlanA != null )
		{
			StateWaiting idleState = mPlanA.GetStateMachine().GetCurrentState() as StateWaiting;
			if( idleState != null )
				idleState.SetSuccessful();
		}

		if( mPlanB != null )
		{
			StateWaiting idleState = mPlanB.GetStateMachine().GetCurrentState() as StateWaiting;
			if( idleState != null )
				idleState.SetSuccessful();
		}
	}

	public virtual void OnFail()
	{
		mAborted = true;
		mPlanA.AbortPlan();
		mPlanB.AbortPlan();
	}

	public GameObject GetOtherPartner( PlanInteraction current )
	{
		if( current == mPlanA )
		{
			if( mPlanB )
				return mPlanB.gameObject;
		}
		else
		{
			if( mPlanA )
				return mPlanA.gameObject;
		}
		return null;
	}

	public virtual void DestroyConnector()
	{

	}
}
