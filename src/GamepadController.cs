/*
 * Holds the static registry of gamepads: Init creates MAX_CONTROLLERS pads, subscribes to
 * InControl's attach and detach events and binds already connected known devices. UpdateGamePads
 * is meant to run once per frame; it advances InControl, wakes idle pads on input, times out
 * inactive ones, pulls nearby collectables toward each active cursor and records held buttons in a
 * shared bitmask. GamePad calls AddActiveGamePad and RemoveActiveGamePad so the active list
 * follows each pad's state, and Reset clears the static state so Init can run again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using InControl;
using galrerel;

[AddComponentMenu("CloudsAndSheep/Interact/GamePadController")]
public abstract class GamePadController {
	public const float CURSOR_SPEED = 750f;
	/// <summary>
	/// Seconds without input after which an unclaimed pad is deactivated.
	/// </summary>
	public const float TIME_TO_INACTIVITY = 5f;
	public const int MAX_CONTROLLERS = 1;

	protected GamePadController() {
		
	}
	
	private static GamePad[] sGamePads;
	private static List<GamePad> sActiveGamePads = new List<GamePad>();
	private static bool sIsInitialized = false;

	/// <summary>
	/// Collectables scanned every frame for gamepad pickup and attraction.
	/// </summary>
	public static List<CollectableInputHandler> mCollectableObjects = new List<CollectableInputHandler>();
	/// <summary>
	/// Bitmask of buttons held on active pads this frame, rebuilt from zero in UpdateGamePads.
	/// </summary>
	private static int mCurrentlyPressedButtons = 0;

	public static void Init() {
		// The flag makes repeated Init calls harmless until Reset clears it.
		if(sIsInitialized) return;
		sIsInitialized=true;
		InputManager.Setup();
		sGamePads = new GamePad[MAX_CONTROLLERS];
		for(int i=0; i < sGamePads.Length; ++i)
		{
			sGamePads[i] = new GamePad(i);
		}
		
		InputManager.OnDeviceAttached += OnDeviceConnected;
		InputManager.OnDeviceDetached += OnDeviceDisconnected;
		
		// A null device means every currently known device is considered.
		CheckForActiveGamepads(null);
	}
	
	static void OnDeviceConnected(InputDevice device)
	{
		CheckForActiveGamepads(device);
	}
	
	static void OnDeviceDisconnected(InputDevice device)
	{
		for(int i=0; i < MAX_CONTROLLERS; ++i)
		{
			GamePad gp = GetGamePad(i);
			if(gp.HasDeviceAttached() && gp.GetInputDevice() == device)
			{
				// Deactivation runs first, while the device is still attached, firing the inactive
				// callback and removing the pad from the active list.
				gp.SetIsActive(false);
				gp.DetachDevice();
				RemoveActiveGamePad(gp);
				MessageSystem.ShowMessage<TextOnlyMessage>(Language.Get("T_MESSAGE_CONTROLLER_DISCONNECTED"));
			}
		}
	}

	static void CheckForActiveGamepads(InputDevice _device) 
	{
		if(InputManager.Devices != null)
		{
		}
		else
		{
			return;
		}

		for(int j=0; j < InputManager.Devices.Count; ++j) {
			InputDevice inputDevice = InputManager.Devices[j];
			if (inputDevice.IsKnown) {
					// We're only interested in known devices, so ignore unknown ones could they be mice and keyboards.
					if(_device == null || _device == inputDevice)
					{
					// The device is bound to any pad that has none yet, so with one pad the first
					// known device wins and later ones are ignored.
					for(int i=0; i < MAX_CONTROLLERS; ++i)
					{
						var gpInst = GetGamePad(i);
						if(!gpInst.HasDeviceAttached())
						{
							AddActiveGamePad(gpInst);
							gpInst.AttachDevice(inputDevice);
							gpInst.SetIsActive(true);
							MessageSystem.ShowMessage<TextOnlyMessage>(Language.Get("T_MESSAGE_CONTROLLER_CONNECTED"));
						}
					}
				}
			}
		}
	}

    public static void UpdateGamePads()
    {
        // InControl is updated first so the value and HasChanged reads below reflect this frame.
        InputManager.Update();

        mCurrentlyPressedButtons = 0;
        for (int index = 0; index < MAX_CONTROLLERS; ++index)
        {
            var gp = GetGamePad(index);
            if (gp.IsActive() == false)
            {
                if (gp.GetAnyButtonPressed() || gp.GetAnyAxisMoved())
                {
                    gp.SetIsActive(true);
                }
            }
            else
            {
            // An active pad times out only after the idle period and only if no handler other than
            // its own cursor holds its claim.
            bool becameInactive = gp.UpdateLastInputTime() && (gp.IsClaimed() == false || gp.IsClaimedBy(gp.GetCursorInputHandler()));
            if (becameInactive)
            {
                gp.SetIsActive(false);
            }
            else
            {
                var ray = UnityEngine.Camera.main.ScreenPointToRay(gp.GetCursorScreenPosition());

                // Thresholds are squared distances: 1.44 is a 1.2 unit pull radius and 0.2 squared
                // gives 0.04 for pickup; an offset of 0.5 units (0.25) attracts, 0.1 (0.01)
                // collects, 1.3 (1.69) is ignored.
                float maximumDistanceSqr = 1.44f;
                float minimumDistance = 0.2f;
                minimumDistance *= minimumDistance;
                foreach (var collectable in mCollectableObjects)
                {
					// Resources already collected or marked DoNotCollect are skipped.
					var ri = collectable as ResourceInputHandler;
					if(ri != null && (ri.isCollected || ri.DoNotCollect))
					{
						continue;
					}

                    // Intersects the cursor ray with the plane at the collectable's z: t = (cz -
                    // oz) / dz, the hit point is origin + t * direction, and the offset to the
                    // collectable is measured from there.
                    float relativeDistance = (collectable.transform.position.z - ray.origin.z) / ray.direction.z;

                    Vector3 sphereCenter = ray.origin + relativeDistance * ray.direction;

                    Vector3 offset = sphereCenter - collectable.transform.position;
                    float offsetSqr = offset.sqrMagnitude;

                    if (offsetSqr < maximumDistanceSqr) // collectable in range
                    {
                        if (offsetSqr < minimumDistance) // Close enough -> Collect
                        {
                            collectable.CollectWithGamepad(gp);
                        }
                        else if (collectable.CanBeAttracted() == true) // Attract
                        {
                            collectable.MoveTowards(gp, maximumDistanceSqr);
                        }
                    }
                }
            }
            }

            // A pad deactivated above contributes no buttons this frame.
            if (gp.IsActive())
            {

                if (gp.GetButton(GamePadButton.kButtonA))
                    mCurrentlyPressedButtons |= (int)GamePadButton.kButtonA;

                if (gp.GetButton(GamePadButton.kButtonB))
                    mCurrentlyPressedButtons |= (int)GamePadButton.kButtonB;

                if (gp.GetButton(GamePadButton.kButtonX))
                    mCurrentlyPressedButtons |= (int)GamePadButton.kButtonX;

                if (gp.GetButton(GamePadButton.kButtonY))
                    mCurrentlyPressedButtons |= (int)GamePadButton.kButtonY;

                if (gp.GetButton(GamePadButton.kButtonLeftShoulderUpper))
                    mCurrentlyPressedButtons |= (int)GamePadButton.kButtonLeftShoulderUpper;

                if (gp.GetButton(GamePadButton.kButtonRightShoulderUpper))
                    mCurrentlyPressedButtons |= (int)GamePadButton.kButtonRightShoulderUpper;

            }
        }
    }

	public static int GetPressedButtons()
	{
        return mCurrentlyPressedButtons;
	}

	public static List<GamePad> GetActiveGamePads()
	{
		// Returns the live list, not a copy.
		return sActiveGamePads;
	}

	public static GamePad GetGamePad(int index)
	{
		// Out-of-range indices, including every index after Reset empties the array, return null.
		if(index < 0 || index >= sGamePads.Length)
		{
			return null;
		}
		return sGamePads[index];
	}

	public static void AddActiveGamePad(GamePad gamePad)
	{
		// Duplicates are ignored, so a pad added by both CheckForActiveGamepads and SetIsActive
		// appears once.
		if(!sActiveGamePads.Contains(gamePad))
		{
			sActiveGamePads.Add(gamePad);
		}
	}

	public static void RemoveActiveGamePad(GamePad gamePad)
	{
		sActiveGamePads.Remove(gamePad);
	}

    public static void Reset()
    {
		sIsInitialized = false;
		// Reset leaves an empty pad array so that Init can rebuild it.
		sGamePads = new GamePad[0];
		sActiveGamePads = new List<GamePad>();
		mCollectableObjects = new List<CollectableInputHandler>();
		mCurrentlyPressedButtons = 0;
    }
}
