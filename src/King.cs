/*
 * Runs a boss that waits until the player comes within 60 units, then drives the fight from
 * Update: it turns in 90-degree steps to face the player, casts a spawn every six seconds and
 * jumps when the player gets within 10 units. Animation events relayed by King_Actions complete
 * the loop. GroundHit kills a nearby player, Spawn creates a snowman, SpawnEnd returns to idle,
 * and TountEnd clears cinematic_camera, which unlocks the idle logic.
 */
using UnityEngine;

public class King : MonoBehaviour {

	public const int STATE_IDLE = 0;
	public const int STATE_TURN_RIGHT = 2;
	public const int STATE_TURN_LEFT = 3;
	public const int STATE_JUMP = 4;
	public const int STATE_SPAWN = 5;
	public const int STATE_DEAD = 6;

	public int state;

	public Transform look_transform;
	public Animator animator;
	public GameObject snow_man_prefab;
	public GameObject dirt_particles;
	public GameObject cinematic_camera;
	public GameObject win_trigger;

	public GameObject Health_Bar;
	public RectTransform health_slide;

	/// <summary>
	/// Full health is 300 and the bar scale is health/300, so 150 shows half. Death needs health
	/// below zero: 301 bullet hits or 61 blasts from full.
	/// </summary>
	private int health = 300;

	private float spawn_timer;

	CharacterControl character;

	Quaternion new_rot;
	Quaternion old_rot;
	float timer;
	bool apply_rot;
	/// <summary>
	/// Stays false until the player first comes within 60 units; until then Update and both damage
	/// handlers return early.
	/// </summary>
	bool fight = false;

	float dead_timer;

	AudioSource audio_source;

	public AudioClip ground_sound;
	public AudioClip spell_sound;

	float char_rot;
	float this_rot;

	void Start () 
	{
		audio_source = GetComponent<AudioSource> ();
		Health_Bar.SetActive (false);
		state = STATE_IDLE;
		character = CharacterControl.itself;
		new_rot = transform.rotation;
	}
		
	void OnCollisionEnter(Collision collision)
	{
		var name = collision.gameObject.tag;

		if (state == STATE_DEAD || !fight) {
			return;
		}

		if (name == "bullet") {
			// Bullets fired while the player is more than 150 units away do no damage.
			if (Vector3.Distance (character.rigid_body.position, transform.position) > 150f) {
				return;
			}
			health--;
			health_slide.localScale = new Vector3 (health / 300f, 1f, 1f);
			if (health < 0) {
				animator.SetTrigger ("dead");
				health_slide.localScale = new Vector3 (0f, 1f, 1f);
				state = STATE_DEAD;
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (state == STATE_DEAD || !fight) {
			return;
		}
		if (other.gameObject.tag == "boom") {
			if (Vector3.Distance (character.rigid_body.position, transform.position) > 150f) {
				return;
			}
			health-=5;
			health_slide.localScale = new Vector3 (health / 300f, 1f, 1f);
			if (health < 0) {
				animator.SetTrigger ("dead");
				health_slide.localScale = new Vector3 (0f, 1f, 1f);
				state = STATE_DEAD;
			}
		}
	}

	public void Spawn()
	{
		Instantiate (snow_man_prefab, snow_man_prefab.transform.position, transform.rotation);
	}

	public void GroundHit()
	{
		audio_source.PlayOneShot (ground_sound);
		dirt_particles.SetActive (true);

		// The slam kills the player only within 10 units, the same range that makes Update start
		// the jump.
		if (Vector3.Distance (character.rigid_body.position, transform.position) < 10f) {
			CharacterControl.itself.Kill ();
		}
	}

	void Update () 
	{
		if (!fight) {
			if (Vector3.Distance (character.rigid_body.position, transform.position) < 60f) {
				// Only this first approach puts the player into the cinematic state and plays the
				// taunt; fight becomes true either way, so this block runs once.
				if (cinematic_camera != null) {
					cinematic_camera.SetActive (true);
					character.state = CharacterControl.STATE_CINEMATIC;
					animator.SetTrigger ("tount");
					SoundManager.itself.PlayBoss ();
				}
				fight = true;
				Health_Bar.SetActive (true);
			}
			return;
		}

		if (state != STATE_SPAWN) {
			spawn_timer += Time.deltaTime;
		}

		// A close player interrupts every state except jump and death, including a turn or spawn
		// in progress.
		if (state != STATE_JUMP && state != STATE_DEAD && Vector3.Distance (character.rigid_body.position, transform.position) < 10f) {
			animator.SetTrigger ("jump");
			state = STATE_JUMP;
			return;
		}


		switch (state) {
		case STATE_IDLE:

			// Idle decisions wait until TountEnd has cleared cinematic_camera after the taunt.
			if (cinematic_camera == null) {

				if (spawn_timer > 6f) {
					spawn_timer = 0f;
					animator.SetTrigger ("spawn");
					audio_source.PlayOneShot (spell_sound);
					state = STATE_SPAWN;
					return;
				}

				look_transform.LookAt (character.transform);

				char_rot = look_transform.rotation.eulerAngles.y;
				this_rot = transform.rotation.eulerAngles.y;

				// Yaw of the player's direction relative to the king's facing, from 0 to 360. 45
				// to 135 turns right, 135 to 315 turns left, and within 45 of straight ahead the
				// king keeps still.
				var relative_rot = (look_transform.rotation * Quaternion.Inverse (transform.rotation));
				Debug.Log (relative_rot.eulerAngles.y);

				if (this_rot == 0f) {
					this_rot = 360f;
				}
					
				if (relative_rot.eulerAngles.y > 45f && relative_rot.eulerAngles.y < 135f) {
					old_rot = transform.rotation;
					timer = 0f;
					// The target is the current yaw plus or minus 90, so each turn is one quarter
					// step; for example, 90 becomes 180.
					new_rot = Quaternion.Euler (new Vector3 (0f, this_rot + 90f, 0f));
					animator.SetTrigger ("right");
					state = STATE_TURN_RIGHT;
					return;
				}

				if (relative_rot.eulerAngles.y < 315f && relative_rot.eulerAngles.y > 225f) {
					old_rot = transform.rotation;
					timer = 0f;
					new_rot = Quaternion.Euler (new Vector3 (0f, this_rot - 90f, 0f));
					animator.SetTrigger ("left");
					state = STATE_TURN_LEFT;
					return;
				}

				if (relative_rot.eulerAngles.y > 135f && relative_rot.eulerAngles.y < 225f) {
					old_rot = transform.rotation;
					timer = 0f;
					new_rot = Quaternion.Euler (new Vector3 (0f, this_rot - 90f, 0f));
					animator.SetTrigger ("left");
					state = STATE_TURN_LEFT;
					return;
				}
			}

			break;
		case STATE_TURN_LEFT:

			// Half the frame time per frame makes the lerp from old_rot to new_rot take two
			// seconds before the king returns to idle.
			timer += Time.deltaTime * 0.5f;
			Quaternion rot = Quaternion.Lerp (old_rot, new_rot, timer);
			transform.rotation = rot;
			if (timer >= 1f) {
				state = STATE_IDLE;
			}

			break;
		case STATE_TURN_RIGHT:

			timer += Time.deltaTime * 0.5f;
			rot = Quaternion.Lerp (old_rot, new_rot, timer);
			transform.rotation = rot;
			if (timer >= 1f) {
				state = STATE_IDLE;
			}

			break;
		case STATE_JUMP:
			// The jump ends once the animator's base layer is back in its Idle state.
			if (animator.GetCurrentAnimatorStateInfo (0).IsName ("Idle")) {
				state = STATE_IDLE;
			}
			break;
		case STATE_DEAD:
			dead_timer += Time.deltaTime;
			// Three seconds after death the win trigger object is destroyed; once it is gone, the
			// null check stops further calls.
			if (dead_timer > 3f && win_trigger != null) {
				Destroy (win_trigger);
			}
			break;
		}

	}
}
