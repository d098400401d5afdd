/// <summary>
/// States of the 360 video in playback order; PanoVideoScene compares them, so Ready and the
/// later states must stay after Loading.
/// </summary>
public enum EVideoState
{
	Loading,
	Ready,
	Playing,
	Paused,
	Finished
}
