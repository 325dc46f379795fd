using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A plan of one state: it starts a state of stateType (given the plan's item, if any) and
/// succeeds or fails with it.
/// </summary>
public class PlanSingleState : Plan
{
	public Type stateType;

	protected ISheepState mState;
	private bool mPlanEnded = false;

	public override void ExecutePlan()
	{
		Init();
		if (targetedItem != null)
		{
			target = targetedItem.targetObject;
		}
		StartPlanState();
	}

	/// <summary>
	/// Starts the state of stateType; the item the plan targets is handed to the state's "target"
	/// field, or a component of that field's type on the item.
	/// </summary>
	protected void StartPlanState()
	{
		if (stateType == null || !typeof(ISheepState).IsAssignableFrom(stateType) || stateType.IsAbstract)
		{
			FailPlan();
			return;
		}

		ISheepState state = (ISheepState)gameObject.AddComponent(stateType);
		if (target != null)
		{
			AssignTarget(state, target);
		}
		StartState(state);
	}

	protected void StartState(ISheepState state)
	{
		ReleaseState();
		mState = state;
		mState.OnStateSucceded += OnPlanStateSucceded;
		mState.OnStateFailed += OnPlanStateFailed;
		mSheepStateMachine.ForceState(state);
	}

	private static void AssignTarget(ISheepState state, Item item)
	{
		FieldInfo field = state.GetType().GetField("target", BindingFlags.Public | BindingFlags.Instance);
		if (field == null)
		{
			return;
		}

		if (field.FieldType.IsAssignableFrom(item.GetType()))
		{
			field.SetValue(state, item);
		}
		else if (typeof(Component).IsAssignableFrom(field.FieldType))
		{
			Component component = item.GetComponent(field.FieldType);
			if (component != null)
			{
				field.SetValue(state, component);
			}
		}
		else if (field.FieldType == typeof(Vector3))
		{
			field.SetValue(state, item.transform.position);
		}
	}

	protected virtual void OnPlanStateSucceded()
	{
		SucceedPlan();
	}

	protected virtual void OnPlanStateFailed()
	{
		FailPlan();
	}

	protected void SucceedPlan()
	{
		if (mPlanEnded)
		{
			return;
		}
		mPlanEnded = true;
		ReleaseState();
		if (OnPlanSucceded != null)
		{
			OnPlanSucceded();
		}
	}

	protected void FailPlan()
	{
		if (mPlanEnded)
		{
			return;
		}
		mPlanEnded = true;
		ReleaseState();
		if (OnPlanFailed != null)
		{
			OnPlanFailed();
		}
	}

	private void ReleaseState()
	{
		if (mState != null)
		{
			mState.OnStateSucceded -= OnPlanStateSucceded;
			mState.OnStateFailed -= OnPlanStateFailed;
		}
		mState = null;
	}

	public override void DestroyPlan()
	{
		mPlanEnded = true;
		ReleaseState();
	}
}
