using System;
using UnityEngine;

/// <summary>
/// Base of the components that an input dispatcher (ModularInputHandler, ItemSelectionInputHandler)
/// on the same object passes its input to. A module registers with the dispatcher in Start.
/// Modules are kept sorted by ascending priority and the dispatcher asks the last one first, so a
/// higher priority sees begin and update events earlier; returning true from a begin or update
/// stops the event there. Every module gets the end events, with the flag telling whether an
/// earlier one already consumed the end.
/// </summary>
public abstract class IInputModule : MonoBehaviour, IComparable<IInputModule>, IComparable
{
	[SerializeField]
	private int mPriority = 0;

	/// <summary>
	/// Position in the dispatch order. Changing it re-sorts the dispatcher's modules.
	/// </summary>
	public int priority
	{
		get
		{
			return mPriority;
		}
		set
		{
			if (mPriority == value)
			{
				return;
			}
			mPriority = value;
			if (mModuleDispatcher != null && mIsRegistered)
			{
				mModuleDispatcher.SortModules();
			}
		}
	}

	/// <summary>
	/// When true, ModularInputHandler gives the gamepad back as soon as A is released.
	/// </summary>
	protected bool releaseGamepadOnAButtonRelease = true;

	protected IInputModuleDispatcher mModuleDispatcher;

	private bool mInitialized = false;
	private bool mIsRegistered = false;

	//===================================================================================
	//MONOBEHAVIOUR
	//===================================================================================
	protected virtual void Start()
	{
		if (!mInitialized)
		{
			mInitialized = true;
			Init();
		}
		AddToInputHandler();
	}

	/// <summary>
	/// Runs once, at the start of Start and before the module registers, so a priority set here
	/// already decides the place in the dispatch order.
	/// </summary>
	protected virtual void Init()
	{
	}

	//===================================================================================
	//REGISTRATION
	//===================================================================================
	/// <summary>
	/// Registers with the dispatcher on this object, e.g. again after RemoveFromInputHandler.
	/// </summary>
	public void AddToInputHandler()
	{
		if (mModuleDispatcher == null)
		{
			mModuleDispatcher = GetComponent<IInputModuleDispatcher>();
		}
		if (mModuleDispatcher != null)
		{
			mModuleDispatcher.AddInputModule(this);
			mIsRegistered = true;
		}
	}

	/// <summary>
	/// Takes the module out of the dispatch, e.g. for an object that must not react to input for
	/// a while.
	/// </summary>
	public void RemoveFromInputHandler()
	{
		if (mModuleDispatcher == null)
		{
			mModuleDispatcher = GetComponent<IInputModuleDispatcher>();
		}
		if (mModuleDispatcher != null)
		{
			mModuleDispatcher.RemoveInputModule(this);
		}
		mIsRegistered = false;
	}

	//===================================================================================
	//CLAIMING
	//===================================================================================
	public virtual bool WantsToClaim()
	{
		return false;
	}

	/// <summary>
	/// How well this module fits a press at screenPosition; 0 leaves the choice to the handler.
	/// </summary>
	public virtual float GetInputValue(Vector3 screenPosition)
	{
		return 0.0f;
	}

	public virtual bool ContinueOnPause()
	{
		return false;
	}

	/// <summary>
	/// ModularInputHandler lets the gamepad open the gem shop if any of its modules allows it.
	/// </summary>
	public virtual bool AllowResourceShopToBeOpened()
	{
		return false;
	}

	//===================================================================================
	//INPUT (true = consumed)
	//===================================================================================
	public virtual bool MouseBegin(int mouseBtn)
	{
		return false;
	}

	public virtual bool MouseUpdate(int btnId, Vector3 movement)
	{
		return false;
	}

	public virtual bool MouseEnded(int mouseBtn, bool justCleanUp)
	{
		return false;
	}

	public virtual bool MouseWheelUpdate(float wheel)
	{
		return false;
	}

	public virtual bool TouchBegin(int fingerId)
	{
		return false;
	}

	public virtual bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
	{
		return false;
	}

	public virtual bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
	{
		return false;
	}

	public virtual bool GamePadBegin(int index)
	{
		return false;
	}

	public virtual bool GamePadUpdate(GamePad gamePad, Vector3 movement)
	{
		return false;
	}

	public virtual bool GamePadEnd(int index, bool justCleanUp)
	{
		return false;
	}

	//===================================================================================
	//HITS AND RELEASES
	//===================================================================================
	/// <summary>
	/// The handler was hit by a press it did not claim.
	/// </summary>
	public virtual void HitTouch(int fingerId)
	{
	}

	public virtual void HitMouseInput(int buttonNumber)
	{
	}

	public virtual void HitControllerInput(int number)
	{
	}

	/// <summary>
	/// The handler gave up the input, after its end event if there was one.
	/// </summary>
	public virtual void ReleaseTouchInput(int fingerId)
	{
	}

	public virtual void ReleaseMouseInput(int mouseBtn)
	{
	}

	public virtual void ReleaseControllerInput(int number)
	{
	}

	public virtual void OnBackButtonPressed()
	{
	}

	public virtual bool ShouldReleaseGamePadInputWhenButtonAIsReleased()
	{
		return releaseGamepadOnAButtonRelease;
	}

	//===================================================================================
	//HIGHLIGHT
	//===================================================================================
	/// <summary>
	/// A module that wants the gamepad highlight somewhere else than on the whole object returns a
	/// method giving the position; null leaves it to the handler.
	/// </summary>
	public virtual Func<Vector3> GetHighlightPositionMethodPointer()
	{
		return null;
	}

	public virtual Func<Vector3> GetHighlightSizeMethodPointer()
	{
		return null;
	}

	//===================================================================================
	//SORTING
	//===================================================================================
	public int CompareTo(IInputModule other)
	{
		if (ReferenceEquals(other, null))
		{
			return 1;
		}
		return priority.CompareTo(other.priority);
	}

	public int CompareTo(object obj)
	{
		return CompareTo(obj as IInputModule);
	}
}
