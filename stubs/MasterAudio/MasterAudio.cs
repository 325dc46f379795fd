// Stand-in of the DarkTonic MasterAudio audio engine: plays nothing. A plain stand-in written for
// this project from the game's calls, not the vendor's code.
//
// What it keeps, so that what the callers read back is consistent:
// - Every sound group with a non-empty name exists and has one variation named after the group,
//   plus any variation a caller names. A play of an existing group returns a PlaySoundResult
//   whose ActingVariation is playing from the call until delay + length seconds later (measured
//   on Time.realtimeSinceStartup, since audio ignores the time scale), unless it is stopped
//   first. An empty group name finds no group: the play returns null (AndForget: false).
// - The length of each variation is DefaultVariationLength (1 second) unless a test or the host
//   sets another with SetVariationLength; GetVariationLength answers the same number.
// - The Stop* calls end the matching plays at once.
// Stand-in-only members (nothing in src/ calls them): DefaultVariationLength,
// SetVariationLength, IsSoundGroupPlaying, GetPlayCount, ResetStandIn.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public static class MasterAudio
    {
        private static readonly List<SoundGroupVariation> sPlaying = new List<SoundGroupVariation>();
        private static readonly Dictionary<string, float> sLengths = new Dictionary<string, float>();
        private static readonly Dictionary<string, int> sPlayCounts = new Dictionary<string, int>();
        private static float sLastNow;

        /// <summary>Stand-in only: the length in seconds of a variation with none set.</summary>
        public static float DefaultVariationLength { get; set; } = 1f;

        /// <summary>Volume of the music playlists, 0 to 1; kept and read back, nothing plays.</summary>
        public static float PlaylistMasterVolume { get; set; } = 1f;

        /// <summary>Volume of all sound groups, 0 to 1; kept and read back, nothing plays.</summary>
        public static float MasterVolumeLevel { get; set; } = 1f;

        // ---- playing ----

        public static PlaySoundResult PlaySound(string soundGroupName, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
        {
            return Play(soundGroupName, volumePercentage, delaySoundTime, variationName, null);
        }

        public static PlaySoundResult PlaySound3DAtVector3(string soundGroupName, Vector3 sourcePosition, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
        {
            return Play(soundGroupName, volumePercentage, delaySoundTime, variationName, null);
        }

        public static bool PlaySound3DAtVector3AndForget(string soundGroupName, Vector3 sourcePosition, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
        {
            return Play(soundGroupName, volumePercentage, delaySoundTime, variationName, null) != null;
        }

        /// <summary>The two flags at the end are passed as false by the callers and change nothing here.</summary>
        public static PlaySoundResult PlaySound3DAtTransform(string soundGroupName, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null, bool chained = false, bool singlePlay = false)
        {
            return Play(soundGroupName, volumePercentage, delaySoundTime, variationName, sourceTrans);
        }

        public static PlaySoundResult PlaySound3DFollowTransform(string soundGroupName, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
        {
            return Play(soundGroupName, volumePercentage, delaySoundTime, variationName, sourceTrans);
        }

        public static bool PlaySound3DFollowTransformAndForget(string soundGroupName, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
        {
            return Play(soundGroupName, volumePercentage, delaySoundTime, variationName, sourceTrans) != null;
        }

        // ---- stopping ----

        public static void StopAllOfSound(string soundGroupName)
        {
            foreach (SoundGroupVariation v in Playing())
            {
                if (v.GroupName == soundGroupName)
                {
                    v.Stop();
                }
            }
        }

        public static void StopAllSoundsOfTransform(Transform sourceTrans)
        {
            foreach (SoundGroupVariation v in Playing())
            {
                if ((object)v.SourceTransform != null && (object)v.SourceTransform == (object)sourceTrans)
                {
                    v.Stop();
                }
            }
        }

        public static void StopSoundGroupOfTransform(Transform sourceTrans, string soundGroupName)
        {
            foreach (SoundGroupVariation v in Playing())
            {
                if (v.GroupName == soundGroupName && (object)v.SourceTransform != null && (object)v.SourceTransform == (object)sourceTrans)
                {
                    v.Stop();
                }
            }
        }

        // ---- lengths ----

        /// <summary>Length in seconds of a variation of a group; 0 for a group that does not exist.</summary>
        public static float GetVariationLength(string soundGroupName, string variationName)
        {
            if (string.IsNullOrEmpty(soundGroupName))
            {
                return 0f;
            }
            float length;
            if (sLengths.TryGetValue(LengthKey(soundGroupName, variationName), out length))
            {
                return length;
            }
            if (sLengths.TryGetValue(LengthKey(soundGroupName, null), out length))
            {
                return length;
            }
            return DefaultVariationLength;
        }

        /// <summary>
        /// Stand-in only: sets the length of one variation of a group, or of every variation of the
        /// group when variationName is null.
        /// </summary>
        public static void SetVariationLength(string soundGroupName, string variationName, float seconds)
        {
            sLengths[LengthKey(soundGroupName, variationName)] = seconds;
        }

        // ---- queries (stand-in only) ----

        /// <summary>Stand-in only: whether any play of the group has not yet ended or been stopped.</summary>
        public static bool IsSoundGroupPlaying(string soundGroupName)
        {
            foreach (SoundGroupVariation v in Playing())
            {
                if (v.GroupName == soundGroupName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Stand-in only: how many plays of the group were made since the start or the last ResetStandIn.</summary>
        public static int GetPlayCount(string soundGroupName)
        {
            int count;
            return sPlayCounts.TryGetValue(soundGroupName ?? string.Empty, out count) ? count : 0;
        }

        /// <summary>Stand-in only: forgets every play, count and set length (for a fresh test).</summary>
        public static void ResetStandIn()
        {
            sPlaying.Clear();
            sLengths.Clear();
            sPlayCounts.Clear();
            sLastNow = 0f;
            DefaultVariationLength = 1f;
        }

        // ---- internals ----

        internal static float Now
        {
            get { return Time.realtimeSinceStartup; }
        }

        private static PlaySoundResult Play(string soundGroupName, float volumePercentage, float delaySoundTime, string variationName, Transform sourceTrans)
        {
            if (string.IsNullOrEmpty(soundGroupName))
            {
                return null;
            }

            string name = string.IsNullOrEmpty(variationName) ? soundGroupName : variationName;
            float start = Now;
            float end = start + Mathf.Max(0f, delaySoundTime) + GetVariationLength(soundGroupName, name);
            SoundGroupVariation variation = new SoundGroupVariation(soundGroupName, name, sourceTrans, volumePercentage, start, end);

            Playing();
            sPlaying.Add(variation);
            int count;
            sPlayCounts.TryGetValue(soundGroupName, out count);
            sPlayCounts[soundGroupName] = count + 1;

            return new PlaySoundResult(variation);
        }

        /// <summary>
        /// Drops plays that have ended and returns a copy of the rest. Time running backwards (the
        /// engine stand-in was reset) ends every play.
        /// </summary>
        private static List<SoundGroupVariation> Playing()
        {
            float now = Now;
            if (now < sLastNow)
            {
                foreach (SoundGroupVariation v in sPlaying)
                {
                    v.Stop();
                }
            }
            sLastNow = now;
            sPlaying.RemoveAll(v => !v.IsPlaying);
            return new List<SoundGroupVariation>(sPlaying);
        }

        private static string LengthKey(string soundGroupName, string variationName)
        {
            return soundGroupName + "\n" + (variationName ?? string.Empty);
        }
    }
}
