/*
 * Destroys the native audio engine when this component is destroyed.
 */
using UnityEngine;
using TBE.PInvokes;

namespace TBE {
	public class TBEngineDestroy : MonoBehaviour
	{
		void OnDestroy()
		{
			PInvAudioEngine.destroy ();
		}
	}
}
