/*
 * Runs a boss fight as a state machine in FixedUpdate. It waits until the player is within 60
 * units, then plays an intro until the animator reaches Idle. After that it repeats a cycle of
 * run-and-jump, area attack, run-and-jump and forward attack, three seconds apart. Animation
 * events relayed by KrampusActions deal the damage and end the jump: JumpHit kills a nearby player
 * and halts the drift, AreaHit and ForwardHit spawn attack objects, and JumpEnd returns to idle.
 */
using UnityEngine;

public class Krampus : MonoBehaviour {

	public const int STATE_WAIT = 0;
	public const int STATE_INTRO = 1;
	public const int STATE_IDLE = 2;
	public const int STATE_RUN = 3;
	public const int STATE_JUMP = 4;
	public const int STATE_AREA = 5;
	public const int STATE_FORWARD = 6;
	public const int STATE_DEAD = 7;

	[HideInInspector]
	public Animator animator;

	public GameObject cinematic_camera;

	public GameObject Health_Bar;
	public RectTransform health_slide;

	public GameObject dirt_particles;
	public GameObject area_attack;
	public GameObject forward_attack;
	public GameObject win_trigger;

	/// <summary>
	/// Full health is 400 and the bar scale is health/400; death needs health below zero, so 401
	/// bullet hits from full.
	/// </summary>
	private int health = 400;

	private float dead_timer;

	CharacterControl character;
	Rigidbody rigid_body;
	Transform this_transform;
	Transform char_transform;

	/// <summary>
	/// Shared by idle and run. Idle resets it to 0 when it picks a move, so a run starts from 0 and
	/// lasts at most 4 seconds.
	/// </summary>
	float cool_down_timer;
	const float RUN_SPEED = 20f;

	Quaternion last_rot;
	[HideInInspector]
	public bool stop_moving;

	AudioSource audio_source;

	public AudioClip ground_sound;
	public AudioClip fireball_sound;
	public AudioClip areaball_sound;

	/// <summary>
	/// Position in the four-step move cycle: 0 and 2 run, 1 is the area attack, 3 is the forward
	/// attack, then it wraps to 0.
	/// </summary>
	int move_num;

	public int state;

	void Start () 
	{
		audio_source = GetComponent<AudioSource> ();
		rigid_body = GetComponent<Rigidbody> ();
		this_transform = transform;
		character = CharacterControl.itself;
		char_transform = character.transform;

		animator = GetComponentInChildren<Animator> ();

		state = STATE_WAIT;
	}

	public void JumpHit()
	{
		dirt_particles.SetActive (true);
		audio_source.PlayOneShot (ground_sound);
		if (Vector3.Distance (character.rigid_body.position, this_transform.position) < 10f) {
			character.Kill ();
		}
	}

	public void AreaHit()
	{
		Instantiate (area_attack, rigid_body.position, Quaternion.identity);
		audio_source.PlayOneShot (areaball_sound);
	}

	public void ForwardHit()
	{
		// The fireball starts 4 units ahead and 4.2 units up, aimed the way Krampus faces.
		Instantiate (forward_attack, rigid_body.position + this_transform.forward * 4f + Vector3.up * 4.2f, this_transform.rotation);
		audio_source.PlayOneShot (fireball_sound);
	}

	void OnCollisionEnter(Collision collision)
	{
		var name = collision.gameObject.tag;

		// Unlike the king, Krampus takes damage at any distance once the intro has begun.
		if (state == STATE_DEAD || state == STATE_WAIT) {
			return;
		}

		if (name == "bullet") {
			health--;
			health_slide.localScale = new Vector3 (health / 400f, 1f, 1f);
			if (health < 0) {
				animator.SetTrigger ("dead");
				health_slide.localScale = new Vector3 (0f, 1f, 1f);
				state = STATE_DEAD;
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (state == STATE_DEAD || state == STATE_WAIT) {
			return;
		}
		if (other.gameObject.tag == "boom") {
			health-=5;
			health_slide.localScale = new Vector3 (health / 400f, 1f, 1f);
			if (health < 0) {
				animator.SetTrigger ("dead");
				health_slide.localScale = new Vector3 (0f, 1f, 1f);
				state = STATE_DEAD;
			}
		}
	}

	void FixedUpdate () 
	{
		switch (state) 
		{
		case STATE_WAIT:
			if (Vector3.Distance (character.rigid_body.position, this_transform.position) < 60f) {
				if (cinematic_camera != null) {
					cinematic_camera.SetActive (true);
					character.state = CharacterControl.STATE_CINEMATIC;
					animator.SetTrigger ("fight");
					SoundManager.itself.PlayBoss ();
				}
				Health_Bar.SetActive (true);
				state = STATE_INTRO;
			}
			break;
		case STATE_INTRO:
			if (animator.GetCurrentAnimatorStateInfo (0).IsName ("Idle")) {
				// The intro ends when the animator returns to Idle; the camera is handed back and
				// cleared.
				cinematic_camera.GetComponent<CinematicCamera> ().GoBack ();
				cinematic_camera = null;
				state = STATE_IDLE;
			}
			break;
		case STATE_IDLE:

			if (!animator.GetCurrentAnimatorStateInfo (0).IsName ("Idle")) {
				animator.SetTrigger ("idle");
			}

			this_transform.LookAt (char_transform);
			cool_down_timer += Time.fixedDeltaTime;
			if (cool_down_timer > 3f) {
				cool_down_timer = 0;
				if (move_num == 0 || move_num == 2) {
					state = STATE_RUN;
					animator.SetTrigger ("run");
				}
				if (move_num == 1) {
					state = STATE_AREA;
					animator.SetTrigger ("area");
				}
				if (move_num == 3) {
					state = STATE_FORWARD;
					animator.SetTrigger ("forward");
				}
				move_num++;
				if (move_num == 4) {
					move_num = 0;
				}
			}
			break;
		case STATE_RUN:
			cool_down_timer += Time.fixedDeltaTime;
			this_transform.LookAt (char_transform);
			Vector3 move = this_transform.forward * RUN_SPEED * Time.fixedDeltaTime;
			rigid_body.MovePosition (rigid_body.position + move);
			// RUN_SPEED doubles as the jump range: the jump starts within 20 units of the player
			// or after 4 seconds of running.
			if (cool_down_timer > 4f || Vector3.Distance(character.rigid_body.position, this_transform.position) < RUN_SPEED) {
				last_rot = this_transform.rotation;
				animator.SetTrigger ("jump");
				state = STATE_JUMP;
				stop_moving = false;
				cool_down_timer = 0f;
			}
			break;
		case STATE_JUMP:
			// Holding the rotation saved at takeoff keeps the leap on a straight line instead of
			// tracking the player.
			this_transform.rotation = last_rot;
			if (!stop_moving) {
				// The leap moves at half running speed, 10 units a second, until stop_moving is
				// set.
				move = this_transform.forward * RUN_SPEED * 0.5f * Time.fixedDeltaTime;
				rigid_body.MovePosition (rigid_body.position + move);
			}
			break;
		case STATE_AREA:
			// Velocity is zeroed each step so these attacks are cast in place; the forward attack
			// also keeps facing the player.
			rigid_body.velocity = Vector3.zero;
			break;
		case STATE_FORWARD:
			this_transform.LookAt (char_transform);
			rigid_body.velocity = Vector3.zero;
			break;

		case STATE_DEAD:
			rigid_body.velocity = Vector3.zero;
			dead_timer += Time.deltaTime;
			if (dead_timer > 3f && win_trigger != null) {
				Destroy (win_trigger);
			}
			break;
		}

	}


}
