/*
 * Switches a fire on and off by changing its light zone heat and enablement, its light mesh, its
 * sprite renderers and its 3D sounds together, then notifies listeners through two callbacks. The
 * pool lifecycle drives it: OnCreated runs Init to cache components and create a sound object,
 * OnActivated subscribes to game state changes and lights the fire, and OnDeactivated puts it out
 * and unsubscribes. Sounds play only while the game state is Game. If the fire is lit outside
 * Game, the burning loop waits until OnGameStateChanged sees a return to Game. OnLoad reapplies a
 * saved unlit state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class FireController : MonoBehaviour, IPoolable, ISavegameSerializeable
{
	/// <summary>
	/// Heat written to the light zone while the fire burns and the component is enabled; every
	/// other path writes 0.
	/// </summary>
	public const float FIRE_HEAT = 2f;
	
	public delegate void ActivateFireCallback();
	public ActivateFireCallback activateFireCallback;
	
	public delegate void DeactivateFireCallback();
	public DeactivateFireCallback deactivateFireCallback;
	
	public float stateChangeDuration;
	public SpriteRenderer[] fireRenderer;

	private LightZone mLightZone;
	private LightMeshGenerator mLightMeshGenerator;
	/// <summary>
	/// Saved, and defaults to true, so ActivateFire does nothing until DeactivateFire has run once
	/// (for example through OnDeactivated before the object is reused).
	/// </summary>
	[SaveGameValue] private bool _fireIsActive = true;
	private bool mFireWasActive;
	private Transform mSound;
	private FireDecayHandler mDecayHandler;
	/// <summary>
	/// Set when the fire lights outside the Game state, or when Game is left while burning, so the
	/// burning loop restarts on the next switch into Game.
	/// </summary>
	private bool mPlayFireLoopOnStateChange;

	public bool fireIsActive
	{
		get { return _fireIsActive; }
		set { _fireIsActive = value; }
	}
	
	protected virtual void Init()
	{
		mLightZone = GetComponentInChildren<LightZone>();
		mLightMeshGenerator = GetComponent<LightMeshGenerator>();
		mDecayHandler = GetComponent<FireDecayHandler>();

		// The sound object sits under the sound root rather than under the fire, so each play
		// first copies the fire's position to it. StopAllSoundsOfTransform then affects only this
		// fire's sounds.
		var soundObj = new GameObject(name + "_Sound");
		mSound = soundObj.transform;
		mSound.parent = Helper.GetSoundRoot();
	}

	public void OnEnable()
	{
		// mLightZone is null until Init has run, so an enable before OnCreated skips the heat
		// update.
		if(mLightZone != null)
			mLightZone.heat = fireIsActive ? FIRE_HEAT : 0;
	}
	
	public void OnDisable()
	{
		if(mLightZone != null)
			mLightZone.heat = 0;
	}

	public void ActivateFire()
	{
		// Lights only a fire that is out and not decayed; a fire without a FireDecayHandler counts
		// as never decayed.
		if(!fireIsActive && (mDecayHandler == null || !mDecayHandler.isDecayed))
		{
			mLightZone.SetEnabled(true);

			// An inactive component gets no heat here; OnEnable applies it later because
			// fireIsActive is already true by then.
			if(isActiveAndEnabled)
				mLightZone.heat = FIRE_HEAT;
			
			if(fireRenderer != null)
			{
				for(int i = 0; i < fireRenderer.Length; i++)
					fireRenderer[i].enabled = true;
			}
			mLightMeshGenerator.SetEnabled(true, stateChangeDuration);
			ActivateFireSound();
			// The flag is set before the callback, so listeners such as FireDecayHandler see the
			// fire as lit.
			fireIsActive = true;
			
			if(activateFireCallback != null)
				activateFireCallback();
		}
	}

	public void DeactivateFire()
	{
		if(fireIsActive)
		{
			mLightZone.heat = 0;
			mLightZone.SetEnabled(false);
			mLightMeshGenerator.SetEnabled(false, stateChangeDuration);
			
			if(fireRenderer != null)
			{
				for(int i = 0; i < fireRenderer.Length; i++)
					fireRenderer[i].enabled = false;
			}
			// Cleared before the callback runs, so a listener that checks fireIsActive, as
			// FireDecayHandler.OnDecayed does, sees the fire as out.
			fireIsActive = false;
			
			if(deactivateFireCallback != null)
				deactivateFireCallback();

			DeactivateFireSound();
		}
	}

	private void DeactivateFireSound()
	{
		// Stops the ignite and loop sounds first. The pending-loop flag is cleared so a later
		// switch into Game does not restart a fire that is out.
		MasterAudio.StopAllSoundsOfTransform(mSound);
		mPlayFireLoopOnStateChange = false;
		if(GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game)
		{
			mSound.position = transform.position;
			MasterAudio.PlaySound3DAtTransform("Fire", mSound, 1f, null, 0, "sfx_fire_extinguish");
		}
	}

	private void ActivateFireSound()
	{
		if(GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game)
		{
			mSound.position = transform.position;
			MasterAudio.PlaySound3DAtTransform("Fire", mSound, 1f, null, 0, "sfx_fire_ignite");
			MasterAudio.PlaySound3DAtTransform("Fire", mSound, 1f, null, 0, "sfx_fire_burning_loop");
			mPlayFireLoopOnStateChange = false;
		}
		else
			mPlayFireLoopOnStateChange = true;
	}

	private void OnGameStateChanged(StateHandler.State previous, StateHandler.State current)
	{
		// Example: lighting during a non-Game state sets the flag, and the next change into Game
		// starts the loop here.
		if(mPlayFireLoopOnStateChange && current == StateHandler.State.Game)
		{
			mSound.position = transform.position;
			MasterAudio.PlaySound3DAtTransform("Fire", mSound, 1f, null, 0, "sfx_fire_burning_loop");
		}

		// Leaving Game while burning silences the fire and arms the flag, so the loop resumes on
		// return.
		if(previous == StateHandler.State.Game && fireIsActive)
		{
			MasterAudio.StopAllSoundsOfTransform(mSound);
			mPlayFireLoopOnStateChange = true;
		}
	}

	public void OnLoad(List<System.Type> attributes)
	{
		// if the fire was inactive in the savegame we have to make sure we deactivate it when loading
		if(!fireIsActive)
		{
			// Marks the fire lit for a moment so DeactivateFire's guard passes and turns off the
			// light, renderers and sound that a fresh instance starts with.
			fireIsActive = true;
			DeactivateFire();
		}
	}

	public void OnActivated()
	{
		// The subscription comes before lighting, so a deferred loop from ActivateFireSound is
		// caught on the next state change.
		GlobalGameObjects.StateHandler.OnStateChanged += OnGameStateChanged;
		ActivateFire();
	}

	public void OnDeactivated()
	{
		DeactivateFire();
		GlobalGameObjects.StateHandler.OnStateChanged -= OnGameStateChanged;
	}

	public void OnCreated()
	{
		Init();
	}

	public int GetPoolPriority()
	{
		return 1;
	}
}
