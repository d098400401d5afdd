using UnityEngine;
using RenderHeads.Media.AVProVideo;

/// <summary>
/// Plays the manifest's trailer on this object's media player; loading until the player is ready
/// or there is no connection.
/// </summary>
public class YoutubeVideo : MonoBehaviour
{
	protected MediaPlayer _mediaPlayer;
	protected bool _isLoading;

	private void Awake()
	{
		_isLoading = true;
		_mediaPlayer = GetComponent<MediaPlayer>();
		_mediaPlayer.Events.AddListener(mediaPlayerEvent);
	}

	public void mediaPlayerEvent(MediaPlayer pPlayer, MediaPlayerEvent.EventType pEventType)
	{
		switch(pEventType)
		{
			case MediaPlayerEvent.EventType.ReadyToPlay:
				_isLoading = false;
				break;
		}
	}

	public void startTrailer()
	{
		_mediaPlayer.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, URLVideoManager.instance.trailerPath);
		_mediaPlayer.Play();
	}

	public void stopTrailer()
	{
		_mediaPlayer.Stop();
		_isLoading = true;
	}

	public void noConnection()
	{
		_isLoading = false;
	}

	public bool isLoading
	{
		get { return _isLoading; }
	}
}
