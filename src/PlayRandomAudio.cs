/*
 * On start, plays one randomly chosen clip from audio_clips; the array must not be empty.
 */
using UnityEngine;

public class PlayRandomAudio : MonoBehaviour {

	public AudioClip[] audio_clips;
	public AudioSource audio_source;

	void Start () 
	{
		var num = Mathf.RoundToInt (Random.Range (0, audio_clips.Length));
		audio_source.PlayOneShot (audio_clips [num]);
	}
}
