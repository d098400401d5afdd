// Stand-in for AVPro Video (RenderHeads): a plain media player without a video renderer, written for this project.
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace RenderHeads.Media.AVProVideo
{
    public class MediaPlayerEvent : UnityEvent<MediaPlayer, MediaPlayerEvent.EventType>
    {
        public enum EventType
        {
            ReadyToPlay,
            Started,
            FirstFrameReady,
            FinishedPlaying,
            Error
        }
    }

    /// <summary>
    /// Opens a local file (only if it exists) or an http(s) URL (never fetched), raises ReadyToPlay
    /// and FirstFrameReady on the next frames, Started at the first Play after an open, and plays for
    /// durationMs of game time before FinishedPlaying.
    /// </summary>
    public class MediaPlayer : MonoBehaviour
    {
        public enum FileLocation
        {
            AbsolutePathOrURL,
            RelativeToPeristentDataFolder
        }

        public string m_VideoPath;
        public FileLocation m_VideoLocation = FileLocation.AbsolutePathOrURL;
        public bool m_AutoOpen = true;
        public MediaPlayerEvent Events = new MediaPlayerEvent();

        /// <summary>The stand-in length of every video, in milliseconds.</summary>
        public float durationMs = 5000f;

        // Where an open stands; each pending step raises its event on a later frame.
        private enum OpenStage { None, ErrorPending, ReadyPending, FirstFramePending, Ready }

        // Plain value fields only, so a copied component shares nothing with its original.
        private OpenStage _stage;
        private bool _playStarted;
        private bool _startedPending;
        private float _timeMs;
        private int _openFrame;

        /// <summary>The resolved path or URL of the open video; null when none is open.</summary>
        public string VideoOpened { get; private set; }
        public bool IsPlaying { get; private set; }
        public bool IsMuted { get; private set; }

        public MediaPlayerControl Control => new MediaPlayerControl(this);
        public MediaPlayerInfo Info => new MediaPlayerInfo(this);

        internal float currentTimeMs => _timeMs;
        internal void SetMuted(bool muted) => IsMuted = muted;

        public void Start()
        {
            if (m_AutoOpen && !string.IsNullOrEmpty(m_VideoPath))
                OpenVideoFromFile(m_VideoLocation, m_VideoPath);
        }

        public bool OpenVideoFromFile(FileLocation location, string path)
        {
            m_VideoLocation = location;
            m_VideoPath = path;
            VideoOpened = Resolve(location, path);
            IsPlaying = false;
            _playStarted = false;
            _startedPending = false;
            _timeMs = 0f;
            _openFrame = Time.frameCount;
            _stage = VideoOpened == null ? OpenStage.ErrorPending : OpenStage.ReadyPending;
            return VideoOpened != null;
        }

        public void Play()
        {
            if (VideoOpened == null)
                return;
            if (_timeMs >= durationMs)
                _timeMs = 0f;
            IsPlaying = true;
            if (!_playStarted)
            {
                _playStarted = true;
                _startedPending = true;
            }
        }

        public void Pause()
        {
            if (VideoOpened == null)
                return;
            IsPlaying = false;
        }

        public void Stop()
        {
            IsPlaying = false;
        }

        public void Rewind(bool pause)
        {
            _timeMs = 0f;
            if (pause)
                Pause();
        }

        private void Update()
        {
            // Events start on the frame after the open, at most one a frame; the state is updated
            // before handlers run.
            if (Time.frameCount == _openFrame)
                return;
            switch (_stage)
            {
                case OpenStage.ErrorPending:
                    _stage = OpenStage.None;
                    Events.Invoke(this, MediaPlayerEvent.EventType.Error);
                    return;
                case OpenStage.ReadyPending:
                    _stage = OpenStage.FirstFramePending;
                    Events.Invoke(this, MediaPlayerEvent.EventType.ReadyToPlay);
                    return;
                case OpenStage.FirstFramePending:
                    _stage = OpenStage.Ready;
                    Events.Invoke(this, MediaPlayerEvent.EventType.FirstFrameReady);
                    return;
            }
            if (_startedPending)
            {
                _startedPending = false;
                Events.Invoke(this, MediaPlayerEvent.EventType.Started);
                return;
            }
            if (!IsPlaying || _stage != OpenStage.Ready)
                return;
            _timeMs += Time.deltaTime * 1000f;
            if (_timeMs >= durationMs)
            {
                _timeMs = durationMs;
                IsPlaying = false;
                Events.Invoke(this, MediaPlayerEvent.EventType.FinishedPlaying);
            }
        }

        // The path a video would be read from, or null for a local file that does not exist.
        private static string Resolve(FileLocation location, string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            if (path.StartsWith("http://") || path.StartsWith("https://"))
                return path;
            if (location == FileLocation.RelativeToPeristentDataFolder)
                path = Path.Combine(Application.persistentDataPath, path);
            return File.Exists(path) ? path : null;
        }
    }

    public class MediaPlayerControl
    {
        private readonly MediaPlayer _player;

        internal MediaPlayerControl(MediaPlayer player)
        {
            _player = player;
        }

        public float GetCurrentTimeMs() => _player.currentTimeMs;
        public void MuteAudio(bool mute) => _player.SetMuted(mute);
    }

    public class MediaPlayerInfo
    {
        private readonly MediaPlayer _player;

        internal MediaPlayerInfo(MediaPlayer player)
        {
            _player = player;
        }

        public float GetDurationMs() => _player.durationMs;
    }

    /// <summary>The UI surface a media player's video is shown on (nothing is drawn here).</summary>
    public class DisplayUGUI : Graphic
    {
        public MediaPlayer CurrentMediaPlayer { get; set; }
    }
}
