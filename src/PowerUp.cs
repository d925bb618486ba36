/*
 * Shows one letter; when the player touches it, plays a sound, sets the player's fire mode to
 * match that letter and destroys itself.
 */
using UnityEngine;

public class PowerUp : MonoBehaviour {

	public GameObject A;
	public GameObject P;
	public GameObject R;
	public GameObject S;

	public GameObject[] all_letters;

	public GameObject active_letter;

	public AudioClip collect_sound;


	void Start () 
	{
		for (int i = 0; i < all_letters.Length; i++) {
			all_letters [i].SetActive (false);
		}
		if (active_letter == null) {
			// With integer bounds Random.Range excludes the top, so any index from 0 to Length-1
			// can be chosen when no letter was assigned.
			active_letter = all_letters [Mathf.FloorToInt (Random.Range (0, all_letters.Length))];
		}
		active_letter.SetActive (true);
	}

	void OnCollisionEnter (Collision collision) 
	{
		if (collision.gameObject.tag == "Player") {
			CharacterControl.itself.audio_source.PlayOneShot (collect_sound);
			// Compared by reference with the four letter fields; a letter that matches none leaves
			// the mode unchanged, but the pickup is still consumed.
			if (active_letter == A) {
				CharacterControl.itself.fire_mode = CharacterControl.MODE_A;
			}
			else if (active_letter == P) {
				CharacterControl.itself.fire_mode = CharacterControl.MODE_P;
			}
			else if (active_letter == R) {
				CharacterControl.itself.fire_mode = CharacterControl.MODE_R;
			}
			else if (active_letter == S) {
				CharacterControl.itself.fire_mode = CharacterControl.MODE_S;
			}
			Destroy (gameObject);
		}
	}

	void Update () 
	{
		
	}
}
