/*
 * Plays a clip at the origin, and skips a null clip.
 */
using UnityEngine;

public static class TM_AudioManager
{
	public static void PlayClip(AudioClip clip)
	{
		if(clip == null)
			return;

		AudioSource.PlayClipAtPoint(clip, Vector3.zero);
	}
}
