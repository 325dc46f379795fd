// Stand-in of the DarkTonic MasterAudio audio engine: the variation that a play of a sound group
// used. A plain stand-in written for this project from the game's calls; it plays nothing and only
// keeps its name, volume and the time span in which it counts as playing.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class SoundGroupVariation
    {
        private readonly float mStartTime;
        private readonly float mEndTime;
        private bool mStopped;

        internal SoundGroupVariation(string groupName, string variationName, Transform sourceTransform, float volume, float startTime, float endTime)
        {
            GroupName = groupName;
            name = variationName;
            SourceTransform = sourceTransform;
            Volume = volume;
            mStartTime = startTime;
            mEndTime = endTime;
        }

        /// <summary>The variation's name, as passed to MasterAudio.GetVariationLength.</summary>
        public string name { get; private set; }

        /// <summary>True from the play call until its delay and length have passed, unless stopped.</summary>
        public bool IsPlaying
        {
            get
            {
                float now = MasterAudio.Now;
                return !mStopped && now >= mStartTime && now < mEndTime;
            }
        }

        /// <summary>Stand-in only: the volume last given by the play call or AdjustVolume.</summary>
        public float Volume { get; private set; }

        public void AdjustVolume(float volumePercentage)
        {
            Volume = volumePercentage;
        }

        internal string GroupName { get; private set; }

        internal Transform SourceTransform { get; private set; }

        internal void Stop()
        {
            mStopped = true;
        }
    }
}
