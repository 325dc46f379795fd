using System.Collections;
using DarkTonic.MasterAudio;
using UnityEngine;

/// <summary>
/// Plays the background music of the main menu or of the game (GlobalGameObjects.AmbientMusicController).
/// FadeMusic switches between the two: the music playing stops and, after fadeDuration seconds of
/// real time, the other one starts. The volume of both is the player's music volume, which Config
/// applies to the whole music.
/// </summary>
public class AmbientMusicController : MonoBehaviour
{
	public enum SoundState
	{
		kNone,
		kMenu,
		kGame
	}

	/// <summary>MasterAudio group of the main menu's music.</summary>
	public string menuMusicGroup = "MenuMusic";

	/// <summary>MasterAudio group of the music while playing.</summary>
	public string gameMusicGroup = "GameMusic";

	public float fadeDuration = 0.5f;

	private SoundState mState = SoundState.kNone;
	private Coroutine mFadeRoutine;

	public SoundState GetState()
	{
		return mState;
	}

	public void FadeMusic(SoundState state)
	{
		if (state == mState)
		{
			return;
		}
		string previousGroup = GetGroup(mState);
		mState = state;
		if (!string.IsNullOrEmpty(previousGroup))
		{
			MasterAudio.StopAllOfSound(previousGroup);
		}
		if (mFadeRoutine != null)
		{
			StopCoroutine(mFadeRoutine);
		}
		mFadeRoutine = StartCoroutine(StartMusic(GetGroup(state)));
	}

	private IEnumerator StartMusic(string group)
	{
		if (fadeDuration > 0f)
		{
			yield return StartCoroutine(Helper.WaitForRealSeconds(fadeDuration));
		}
		if (!string.IsNullOrEmpty(group) && !MasterAudio.IsSoundGroupPlaying(group))
		{
			MasterAudio.PlaySound(group);
		}
		mFadeRoutine = null;
	}

	private string GetGroup(SoundState state)
	{
		switch (state)
		{
			case SoundState.kMenu:
				return menuMusicGroup;
			case SoundState.kGame:
				return gameMusicGroup;
			default:
				return null;
		}
	}
}
