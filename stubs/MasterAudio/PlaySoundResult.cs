// Stand-in of the DarkTonic MasterAudio audio engine: what a play call returns. A plain stand-in
// written for this project from the game's calls; MasterAudio returns one only for a group that
// exists, so ActingVariation is never null.
namespace DarkTonic.MasterAudio
{
    public class PlaySoundResult
    {
        internal PlaySoundResult(SoundGroupVariation actingVariation)
        {
            ActingVariation = actingVariation;
        }

        /// <summary>The variation the play used; its IsPlaying tells whether the sound is still on.</summary>
        public SoundGroupVariation ActingVariation { get; private set; }
    }
}
