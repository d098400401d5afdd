// Stand-in for the TBE (Two Big Ears) spatial audio SDK: plain state, no audio decoding; written for this project.
using UnityEngine;

namespace TBE
{
    public enum PlayState
    {
        Stopped,
        Playing,
        Paused
    }

    /// <summary>Decodes a spatial audio file from the streaming assets; here it only records its state.</summary>
    public class TBSpatDecoder : MonoBehaviour
    {
        public string streamingAsset;
        public float offFocusLevel = 1f;

        public PlayState playState { get; private set; }

        public void enableFocus(bool enable, bool followListener) { }

        public void play()
        {
            playState = PlayState.Playing;
        }

        public void pause()
        {
            if (playState == PlayState.Playing)
                playState = PlayState.Paused;
        }

        public void stop()
        {
            playState = PlayState.Stopped;
        }
    }
}

namespace TBE.PInvokes
{
    /// <summary>The native audio engine's entry points; here destroy only counts its calls.</summary>
    public static class PInvAudioEngine
    {
        /// <summary>How many times destroy was called; tests may reset it.</summary>
        public static int destroyCount;

        public static void destroy()
        {
            destroyCount++;
        }
    }
}
