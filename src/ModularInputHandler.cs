/*
 * Routes mouse, touch and gamepad events from the InputHandler base to a sorted list of
 * IInputModule components, walking the list from its end. Begin and update events stop at the
 * first module that returns true, while end events reach every module with a flag saying whether
 * an earlier one already ended. It claims only while enabled, initialized and unblocked, and only
 * if some module wants to, with pause respected unless a module continues on pause. Highlight
 * position and size come from the highest-priority module that offers them. Modules arrive through
 * FindInputModules or AddInputModule, and Init runs on Start or on the first add or remove.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ModularInputHandler : InputHandler, IBackButtonReceiver, INullableUnityObject, IInputModuleDispatcher
{
	#region public members

	/************************************************
	 * Possible delegates
	 * **********************************************/
	public delegate void OnInputBlocked();
	
	/// <summary>
	/// Init resets this to kModeNone, and so do the mouse and gamepad end handlers; the touch end
	/// handler resets it only when at most one touch is claimed.
	/// </summary>
	public InputMode inputMode = InputMode.kModeNone;

	/// <summary>
	/// Raised from WantsToClaim each time a claim is refused only because BlockInput(true) was
	/// called, that is while enabled and initialized.
	/// </summary>
	public OnInputBlocked onInputBlocked;
	#endregion

	#region private members

	/***********************************    
	 * Enums
	 * ********************************/
	public enum InputMode
	{
		kModeNone,
		kModeSheepMove,  
		kModeSheepRoll, 
		kModeSheepThrow, 
		kModeSheepToy
	}

	/*********************************
	 * Modules
	 * ******************************/
	private List<IInputModule> mInputModules;
	
	private bool mInitialized = false;
	/// <summary>
	/// While true, WantsToClaim returns false and the Hit calls are not forwarded to modules.
	/// </summary>
	private bool mBlockInput = false;

	#endregion
	//===================================================================================
	//MONOBEHAVIOUR
	//===================================================================================
	protected override void Start()
	{
		base.Start();
		Init();
	}
	
	public override bool WantsToClaim()
	{
		if(!enabled || mBlockInput || !mInitialized)
		{
			if (mBlockInput && enabled && mInitialized && onInputBlocked != null)
				onInputBlocked();
			return false;
		}
		bool wantsTo = false;
		// Uses |= without breaking, so every module's WantsToClaim runs even after one returns
		// true.
		for (int i = mInputModules.Count - 1; i >= 0; --i)
			wantsTo |= mInputModules[i].WantsToClaim();
		// While the game is paused, the claim stands only if some module continues on pause.
		return wantsTo && (!GlobalGameObjects.PauseHandler.IsPaused() || ContinueOnPause());
	}
	
	private void Init()
	{
		if (mInitialized)
			return;
		
		mInitialized = true;
		inputMode = InputMode.kModeNone;
		mInputModules = new List<IInputModule>();
	}
	
	public void FindInputModules()
	{
		IInputModule[] modules = GetComponents<IInputModule>();
		for (int i = 0; i < modules.Length; ++i)
			AddInputModule(modules[i]);
	}
	
	protected override float GetInputValue (Vector3 screenPosition)
	{
		float test = 0f;
		
		// Takes the highest value among modules that want to claim, e.g. values 0.4 and 0.9 give
		// 0.9; if none is above 0, the base value is used.
		for (int i = 0; i < mInputModules.Count; ++i)
			if (mInputModules[i].WantsToClaim())
				test = Mathf.Max(test, mInputModules[i].GetInputValue(screenPosition));

		if (test > 0)
			return test;
		
		return base.GetInputValue (screenPosition);
	}
	
	public void AddInputModule(IInputModule module)
	{
		if (!mInitialized)
			Init();
		
		// Duplicates are ignored, and the list is re-sorted after each add so that dispatch order
		// follows the modules' comparison.
		if (mInputModules.Contains(module))
			return;
		
		mInputModules.Add(module);
		mInputModules.Sort();
	}
	
	public void RemoveInputModule(IInputModule module)
	{
		if (!mInitialized)
			Init();
		
		mInputModules.Remove(module);
	}

	public List<IInputModule> GetModules() 
	{
		return mInputModules;
	}
	
	public T GetModule<T>() where T : IInputModule
	{
		for (int i = 0; i < mInputModules.Count; ++i)
			if (mInputModules[i].GetType() == typeof (T))
				return (T) mInputModules[i];

		return default(T);
	}

	protected override  void MouseBegin(int mouseBtn)
	{
		// Begin and update events go from the last module down and stop at the first one that
		// returns true.
		for (int i = mInputModules.Count - 1; i >= 0; --i)
			if(mInputModules[i].MouseBegin(mouseBtn)) break;
	}
	
	protected override void MouseUpdate(int btnId, Vector3 movement)
	{
		for (int i = mInputModules.Count - 1; i >= 0; --i)
			if (mInputModules[i].MouseUpdate(btnId, movement)) break;
	}
	
	protected override  void MouseWheelUpdate(float wheel)
	{
		for (int i = mInputModules.Count - 1; i >= 0; --i)
			if (mInputModules[i].MouseWheelUpdate(wheel)) break;
	}

	protected override  void MouseEnded(int mouseBtn)
	{
		bool ended = false;
		// Every module is called, and once one returns true the remaining ones get true as
		// justCleanUp. For example, with three modules where the last returns true, the other two
		// are called with true.
		for (int i = mInputModules.Count - 1; i >= 0; --i)
			ended |= mInputModules[i].MouseEnded(mouseBtn, ended);
		inputMode = InputMode.kModeNone;
	}


	protected override  void TouchBegin(int fingerId)
	{
		for (int i = mInputModules.Count - 1; i >= 0; --i)
			if (mInputModules[i].TouchBegin(fingerId)) break;
	}
	
	protected override void TouchUpdate(int fingerId, Vector3 movement, Touch touch)
	{
		for (int i = mInputModules.Count - 1; i >= 0; --i)
			if (mInputModules[i].TouchUpdate(fingerId, movement, touch)) break;
	}
	
	protected override  void TouchEnded(int fingerId, Touch t)
	{
		bool ended = false;
		for (int i = mInputModules.Count - 1; i >= 0; --i)
			ended |= mInputModules[i].TouchEnded(fingerId, t, ended);
		
		// The mode is cleared only when at most one touch is still in the claimed list.
		if (mClaimedTouches.Count <= 1)
			inputMode = InputMode.kModeNone;
	}
	
	
	protected override  void GamePadBegin(int index)
	{
		for (int i = mInputModules.Count - 1; i >= 0; --i)
			if (mInputModules[i].GamePadBegin(index)) break;
	}
	
	protected override void GamePadUpdate (GamePad gamePad, Vector3 movement)
	{
		// The base update runs before the modules.
		base.GamePadUpdate(gamePad, movement);
		
		for (int i = mInputModules.Count - 1; i >= 0; --i)
			if (mInputModules[i].GamePadUpdate(gamePad, movement)) break;
		
		if(gamePad.GetButtonUp(GamePadButton.kButtonA))
		{
			bool release = true;
			// Release needs every module to agree, since &= turns it false on any refusal; with no
			// modules it stays true.
			for (int i = mInputModules.Count - 1; i >= 0; --i)
				release &= mInputModules[i].ShouldReleaseGamePadInputWhenButtonAIsReleased();
			
			if (release)
				ReleaseControllerInput(gamePad.GetIndex());
		}
	}

	protected override  void GamePadEnd(int index)
	{
		bool ended = false;
		for (int i = mInputModules.Count - 1; i >= 0; --i)
			ended |= mInputModules[i].GamePadEnd(index, ended);
		inputMode = InputMode.kModeNone;
	}

	//===================================================================================
	//SET 
	//===================================================================================
	public override void HitTouch (int fingerId)
	{
		// Hit calls reach every module without stopping.
		if(!mBlockInput && mInitialized && enabled)
			for (int i = mInputModules.Count - 1; i >= 0; --i)
				mInputModules[i].HitTouch(fingerId);
	}

	
	public override void HitMouseInput (int buttonNumber)
	{
		if (!mBlockInput && mInitialized && enabled)
			for (int i = mInputModules.Count - 1; i >= 0; --i)
				mInputModules[i].HitMouseInput(buttonNumber);
	}
	
	public override void HitControllerInput (int number)
	{
		if (!mBlockInput && mInitialized && enabled)
			for (int i = mInputModules.Count - 1; i >= 0; --i)
				mInputModules[i].HitControllerInput(number);
	}
	
	public void SetHeightMode(InputHeightMode heightMode)
	{
		mHeightMode = heightMode;
	}

	public List<int> GetClaimedControllerInputs() {
		return mClaimedControllerInput;
	}

	public List<int> GetClaimedTouches() {
		return base.mClaimedTouches;
	}

	public List<int> GetClaimedMouseInputs() {
		return base.mClaimedMouseInputs;
	}

	public override void ClaimControllerInput (int number)
	{
		base.ClaimControllerInput (number);
		// Registers for the back button while a controller is claimed; ReleaseControllerInput
		// removes the registration.
		GlobalGameObjects.InputMaster.AddBackButtonReceiver(this);
	}

	protected override bool AllowResourceShopToBeOpened ()
	{
		bool allowResourceShopToBeOpened = false;
		// One module allowing it is enough.
		for (int i = mInputModules.Count - 1; i >= 0; --i)
			allowResourceShopToBeOpened |= mInputModules[i].AllowResourceShopToBeOpened();
		return allowResourceShopToBeOpened;
	}
	
	//===================================================================================
	//RELASE
	//===================================================================================
	public override void ReleaseMouseInput(int mouseBtn)
	{

		// The base release runs first, then every module is told.
		base.ReleaseMouseInput (mouseBtn);
		
		for (int i = mInputModules.Count - 1; i >= 0; --i)
			mInputModules[i].ReleaseMouseInput(mouseBtn);
	}
	
	public override void ReleaseTouchInput(int fingerId)
	{
		base.ReleaseTouchInput (fingerId);
		
		for (int i = mInputModules.Count - 1; i >= 0; --i)
			mInputModules[i].ReleaseTouchInput(fingerId);
	}
	
	public override void ReleaseControllerInput(int number)
	{
		base.ReleaseControllerInput (number);
		
		for (int i = mInputModules.Count - 1; i >= 0; --i)
			mInputModules[i].ReleaseControllerInput(number);
			
		GlobalGameObjects.InputMaster.RemoveBackButtonReceiver(this);
	}

	public override bool ContinueOnPause()
	{
		bool ret = false;
		
		// True if any module continues on pause.
		for (int i = mInputModules.Count - 1; i >= 0; --i)
			ret |= mInputModules[i].ContinueOnPause();
		
		return ret;
	}

	public void BlockInput(bool block)
	{
		mBlockInput = block;
	}
	
	//===================================================================================
	//HIGHLIGHT
	//===================================================================================
	public override Vector3 GetHighlightedPosition()
	{
		if (mInputModules != null)
		{
			Func<Vector3> bestMethodPointer = null;
			int bestPriority = 0;
			
			for (int i = mInputModules.Count - 1; i >= 0; --i)
			{
				Func<Vector3> methodPointer = mInputModules[i].GetHighlightPositionMethodPointer();
				int modulePriority = mInputModules[i].priority;
				
				// Because the comparison is strict and bestPriority starts at 0, a module with
				// priority 0 or below never wins. On a tie the module nearer the end of the list
				// is kept, e.g. priorities 300 and 300 pick the higher index.
				if(methodPointer != null && bestPriority < modulePriority)
				{
					bestMethodPointer = methodPointer;
					bestPriority = modulePriority;
				}
			}
			
			if(bestMethodPointer != null)
				return bestMethodPointer();
		}
		
		return base.GetHighlightedPosition();
	}
	
	public override Vector3 GetHighlightedSize()
	{
		if (mInputModules != null)
		{
			Func<Vector3> bestMethodPointer = null;
			int bestPriority = 0;
			
			for (int i = mInputModules.Count - 1; i >= 0; --i)
			{
				Func<Vector3> methodPointer = mInputModules[i].GetHighlightSizeMethodPointer();
				int modulePriority = mInputModules[i].priority;
				
				// Same choice as GetHighlightedPosition, made over the size providers.
				if(methodPointer != null && bestPriority < modulePriority)
				{
					bestMethodPointer = methodPointer;
					bestPriority = modulePriority;
				}
			}
			
			if(bestMethodPointer != null)
				return bestMethodPointer();
		}
		
		return base.GetHighlightedSize();
	}

	//===================================================================================
	//SYSTEM BACK BUTTON
	//===================================================================================
	public void OnBackButtonPressed()
	{
		for (int i = mInputModules.Count - 1; i >= 0; --i)
			mInputModules[i].OnBackButtonPressed();
	}
	
	public int GetBackButtonPriority()
	{
		return 6;
	}

	public void SortModules() {
		// AddInputModule sorts only when a module is added, so call this when a module's sort
		// order changes afterwards.
		mInputModules.Sort();
	}
}
