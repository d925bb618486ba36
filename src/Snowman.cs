/*
 * Controls a snowman enemy with a state machine in FixedUpdate. It stays hidden, with kinematic
 * physics and no collider, until a trigger makes it appear. It then roars, chases the player at 10
 * units a second and attacks inside 7 units; the swing lands through Snowman_Actions calling
 * HitCharacter. Bullets, blasts, a fall below -30 or a level win all end in Kill, which swaps in
 * the dead body; five seconds later the object is replaced by particles at each part.
 */
using UnityEngine;

public class Snowman : MonoBehaviour {

	public const int STATE_HIDE = -1;
	public const int STATE_APPEAR = 0;
	public const int STATE_IDLE = 1;
	public const int STATE_RUN = 2;
	public const int STATE_ATTACK = 3;
	public const int STATE_DIE = 4;
	public const int STATE_WIN = 5;

	public bool start_at_idle;
	public bool start_at_back;

	public GameObject cinematic_camera;

	public int state;
	public Animator animator;
	public GameObject alive_body;
	public GameObject dead_body;

	public Snowman leader;

	//wait til something disapears (explosion)
	public GameObject init_object;
	/// <summary>
	/// Set in Start when init_object is assigned; the snowman then appears as soon as that object
	/// has been destroyed.
	/// </summary>
	bool wait_to_disapear;

	public Rigidbody[] parts_rigidbodies;
	public Collider[] parts_colliders;
	public GameObject disapear_particles;

	const float RUN_SPEED = 10f;
	const float APPEAR_DISTANCE = 50f;
	const float ATTACK_DISTANCE = 7f;
	const float ACTIVE_DISTANCE = 100f;
	/// <summary>
	/// Three bullet hits kill: health goes from 2 to 1, then 0, then -1, which is below zero.
	/// </summary>
	int health = 2;

	/// <summary>
	/// Seconds the dead body stays before the object is removed.
	/// </summary>
	float dead_time = 5f;

	CharacterControl character;
	Rigidbody rigid_body;
	Collider collider;
	Transform this_transform;

	AudioSource audio_source;

	public AudioClip[] appear_sounds;
	public AudioClip[] scream_sounds;
	public AudioClip[] death_sounds;

	bool screamed;

	void Start () 
	{
		audio_source = GetComponent<AudioSource> ();
		// Pitch varies between 0.8 and 1.2 so snowmen sound different.
		audio_source.pitch = 0.8f + Random.value * 0.4f;
		character = CharacterControl.itself;
		rigid_body = GetComponent<Rigidbody> ();
		collider = GetComponent<Collider> ();
		this_transform = transform;
		dead_body.SetActive (false);
		if (start_at_idle) {
			state = STATE_IDLE;
			animator.SetTrigger ("idle");
		} else {
			state = STATE_HIDE;
			rigid_body.isKinematic = true;
			collider.enabled = false;
		}
		if (init_object) {
			wait_to_disapear = true;
		}
	}

	void Kill()
	{
		audio_source.Stop ();
		audio_source.PlayOneShot (death_sounds[Mathf.RoundToInt(Random.Range(0, death_sounds.Length))]);

		CameraControl.itself.Hit ();

		// Starts SoundManager's fade countdown; the chase music falls silent a few seconds later
		// unless the boss theme is playing.
		SoundManager.itself.StopMusic ();

		state = STATE_DIE;
		alive_body.SetActive (false);
		dead_body.SetActive (true);
		rigid_body.isKinematic = true;
		collider.enabled = false;

		if (cinematic_camera != null) {
			cinematic_camera.GetComponent<CinematicCamera> ().GoBack ();
			cinematic_camera = null;
		}
	}

	void OnCollisionEnter(Collision collision)
	{
		var name = collision.gameObject.tag;

		if (state == STATE_DIE || state == STATE_HIDE) {
			return;
		}

		if (name == "bullet") {

			// Bullets fired while the player is more than 100 units away do nothing.
			if (Vector3.Distance (character.rigid_body.position, rigid_body.position) > ACTIVE_DISTANCE) {
				return;
			}
			
			health--;
			// A shot idle snowman switches straight to attacking.
			if (state == STATE_IDLE) {
				state = STATE_ATTACK;
			}
			if (health < 0) {
				Kill ();
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (state == STATE_DIE || state == STATE_HIDE) {
			return;
		}
		if (other.gameObject.tag == "boom") {
			
			if (Vector3.Distance (character.rigid_body.position, rigid_body.position) > ACTIVE_DISTANCE) {
				return;
			}	
			
			// A blast kills at once regardless of health, then pushes each body part with force
			// 100 from the blast point, within radius 3.
			Kill ();
			for (int i = 0; i < parts_rigidbodies.Length; i++) {
				parts_rigidbodies [i].AddExplosionForce (ACTIVE_DISTANCE, other.transform.position, 3f);
			}
		}
	}

	void EnableParts(bool _val)
	{
		// With true, the root goes kinematic and loses its collider and animator while the part
		// rigidbodies become dynamic and the part colliders turn on; false reverses each.
		animator.enabled = !_val;
		rigid_body.isKinematic = _val;
		collider.enabled = !_val;
		for (int i = 0; i < parts_rigidbodies.Length; i++) {
			parts_rigidbodies [i].isKinematic = !_val;
		}
		for (int i = 0; i < parts_colliders.Length; i++) {
			parts_colliders [i].enabled = _val;
		}

	}

	void Appear()
	{
		animator.SetTrigger ("play");
		rigid_body.isKinematic = false;
		collider.enabled = true;
		state = STATE_APPEAR;

		SoundManager.itself.PlayMusic ();

		audio_source.PlayOneShot (appear_sounds [Mathf.RoundToInt(Random.Range(0, appear_sounds.Length))]);

		if (cinematic_camera != null) {
			cinematic_camera.SetActive (true);
			character.state = CharacterControl.STATE_CINEMATIC;
		}
	}

	public void HitCharacter()
	{
		// Kills the player only if it is still within 7 units when the swing lands; the snowman
		// then plays its win animation, and STATE_WIN has no case below.
		if (Vector3.Distance (character.rigid_body.position, rigid_body.position) < ATTACK_DISTANCE) {
			character.Kill ();
			state = STATE_WIN;
			animator.SetTrigger ("win");
		}
	}

	void FixedUpdate () 
	{
		if (state != STATE_DIE) {
			// Falling below -30, or the level being won, kills every live snowman.
			if (rigid_body.position.y < -30f || GameManager.itself.state == GameManager.STATE_WIN) {
				Kill ();
			}
		}

		switch (state) {
		case STATE_HIDE:

			// Blocks every other appear rule until init_object is gone; Unity reports a destroyed
			// object as null.
			if (wait_to_disapear) {
				if (init_object == null) {
					Appear ();
					wait_to_disapear = false;
				}
			} else {
				if (start_at_back) {
					// These snowmen appear once the player's x is more than 25 past theirs,
					// regardless of distance.
					if (character.rigid_body.position.x - rigid_body.position.x > 25f) {
						Appear ();
					}
				} else if (Vector3.Distance (character.rigid_body.position, rigid_body.position) < APPEAR_DISTANCE) {			
					Appear ();
				}
				// A follower also appears while its leader is appearing or running.
				if (leader != null) {
					if (leader.state == STATE_RUN || leader.state == STATE_APPEAR) {
						Appear ();
					}
				}
			}

			break;
		case STATE_APPEAR:

			if (!screamed) {
				// The scream plays once, on the first step in which the animator shows Roar.
				if (animator.GetCurrentAnimatorStateInfo (0).IsName ("Roar")) {
					audio_source.PlayOneShot (scream_sounds [Mathf.RoundToInt (Random.Range (0, scream_sounds.Length))]);
					screamed = true;
				}
			}

			if (animator.GetCurrentAnimatorStateInfo (0).IsName ("Idle")) {
				state = STATE_RUN;
			}
			break;

		case STATE_IDLE:

			// While the player is dead, idle snowmen stay put, and running or attacking
			// ones drop back to idle.
			if (character.state == CharacterControl.STATE_DEAD) {
				return;
			}

			if (Vector3.Distance (character.rigid_body.position, rigid_body.position) < APPEAR_DISTANCE) {
				SoundManager.itself.PlayMusic ();
				state = STATE_RUN;
			}

			if (leader != null) {
				if (leader.state == STATE_RUN) {
					SoundManager.itself.PlayMusic ();
					state = STATE_RUN;
					return;
				}
			}
			break;

		case STATE_RUN:

			if (character.state == CharacterControl.STATE_DEAD) {
				state = STATE_IDLE;
				animator.SetTrigger ("idle");
				break;
			}

			// Covers snowmen that never went through the roar, such as those that start at idle.
			if (!screamed) {
				audio_source.PlayOneShot (scream_sounds [Mathf.RoundToInt (Random.Range (0, scream_sounds.Length))]);
				screamed = true;
			}

			if (!animator.GetCurrentAnimatorStateInfo (0).IsName ("Run")) {
				animator.SetTrigger ("run");
			}

			this_transform.LookAt (character.transform);
			Vector3 move = this_transform.forward * RUN_SPEED * Time.fixedDeltaTime;
			rigid_body.MovePosition (rigid_body.position + move);
			if (Vector3.Distance (character.rigid_body.position, rigid_body.position) < ATTACK_DISTANCE) {
				state = STATE_ATTACK;
			}


			// The first running step sends any cinematic camera back to the player.
			if (cinematic_camera != null) {
				cinematic_camera.GetComponent<CinematicCamera> ().GoBack ();
				cinematic_camera = null;
			}

			break;

		case STATE_ATTACK:

			if (character.state == CharacterControl.STATE_DEAD) {
				state = STATE_IDLE;
				animator.SetTrigger ("idle");
				break;
			}

			if (!animator.GetCurrentAnimatorStateInfo (0).IsName ("Attack")) {
				animator.SetTrigger ("attack");
			}
			this_transform.LookAt (character.transform);
			if (Vector3.Distance (character.rigid_body.position, rigid_body.position) > ATTACK_DISTANCE) {
				state = STATE_RUN;
			}

			break;

		case STATE_DIE:

			dead_time -= Time.fixedDeltaTime;
			if (dead_time < 0f) {
				// One disappear effect spawns at each body part before the object is destroyed.
				for (int i = 0; i < parts_rigidbodies.Length; i++) {
					Instantiate (disapear_particles, parts_rigidbodies [i].position, Quaternion.identity);
				}
				Destroy (gameObject);
			}

			break;
		}
	}
}
