/*
 * Controls the player character: restores a saved checkpoint on start, reads movement and mouse
 * input each physics step, fires one of four weapon modes, throws bombs, and handles death and
 * respawn. FixedUpdate drives everything and defers to GameManager's state, so nothing moves
 * before play starts, and after death a timer asks GameManager to reload the scene. Aiming casts a
 * ray from the mouse onto layer 10 and turns the character toward the hit point at its own height.
 * The static itself field, set in Awake, lets bullets, fireplaces, the cinematic camera and
 * GameManager reach this instance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CharacterControl : MonoBehaviour
{
    public static CharacterControl itself;

    public const int STATE_IDLE = 0;
    public const int STATE_RUN = 1;
    public const int STATE_FIRE = 2;
    public const int STATE_CINEMATIC = 3;
    public const int STATE_DEAD = 4;
    /// <summary>
    /// Holds one of the STATE_ constants; CinematicCamera and GameManager also write it directly.
    /// </summary>
    public int state;

    /// <summary>
    /// Used as indices into modes_bullets. modes_sounds is read only at MODE_S and MODE_R.
    /// </summary>
    public const int MODE_P = 0;
    public const int MODE_S = 1;
    public const int MODE_A = 2;
    public const int MODE_R = 3;

    /// <summary>
    /// Indexed by fire_mode; each mode spawns its own bullet prefab.
    /// </summary>
    public GameObject[] modes_bullets;

    public AudioClip[] modes_sounds;
    /// <summary>
    /// Modes P and A pick a random clip from these arrays instead of modes_sounds.
    /// </summary>
    public AudioClip[] P_sounds;
    public AudioClip[] A_sounds;
    public AudioClip throw_sound;
    public AudioClip dead_sound;

    public AudioClip[] foot_sounds;
    /// <summary>
    /// Seconds until the next footstep sound; refilled to 0.3 each time one plays.
    /// </summary>
    private float foot_tempo = 0f;
    private int foot_num = 0;

    public int fire_mode = MODE_P;

    public CameraControl camera_control;

    public Animator char_animator;
    public GameObject bullet;
    public GameObject bomb;

    public Texture2D cursor_texture;
    public CursorMode cursor_mode;
    public Vector2 hot_spot = Vector2.zero;

    public Transform gun_barell;

    /// <summary>
    /// Seconds until the weapon can fire again; any negative value means ready. It keeps falling
    /// while the button is up, and once it drops below -0.5 FixedUpdate switches from aiming back
    /// to free running. For example, after a P shot sets it to 0.3, that takes 0.8 s.
    /// </summary>
    private float fire_rate = -1f;
    private const float RUN_SPEED = 20f;

    [HideInInspector]
    public Rigidbody rigid_body;
    Transform this_transform;

    /// <summary>
    /// Seconds between death and the scene reload request.
    /// </summary>
    private float death_timer = 3f;

    /// <summary>
    /// Only one bomb may be live; another throw waits until this reference compares null after the
    /// bomb destroys itself.
    /// </summary>
    private GameObject current_bomb;

    public AudioSource audio_source;
    public AudioSource footsteps_source;

    void Awake()
    {
        // Set in Awake, which runs before any Start, so other scripts' Start methods can already
        // use it.
        itself = this;
    }

	// Use this for initialization
	void Start ()
    {
        fire_mode = MODE_P;

        Cursor.SetCursor(cursor_texture, new Vector2(16f, 16f), cursor_mode);

        rigid_body = GetComponent<Rigidbody>();
        this_transform = transform;

        // A saved position of all zeros means no checkpoint; GameManager writes zeros after a win.
        float x = PlayerPrefs.GetFloat("player_x", 0f);
        float y = PlayerPrefs.GetFloat("player_y", 0f);
        float z = PlayerPrefs.GetFloat("player_z", 0f);

        int scene_index = PlayerPrefs.GetInt("current_scene", 0);

        Vector3 new_pos = new Vector3(x, y, z);
        if (new_pos != Vector3.zero)
        {
            // The checkpoint belongs to another scene, so load that scene and stop here without
            // restoring anything in this one.
            if(scene_index != SceneManager.GetActiveScene().buildIndex)
            {
                SceneManager.LoadScene(scene_index);
                return;
            }

            rigid_body.isKinematic = true;
            this_transform.position = new_pos;
            rigid_body.isKinematic = false;

            // Place the camera at once too, so it doesn't glide from where it sat in the scene.
            camera_control.ResetCamera(new_pos);
        }
}

    public void Kill()
    {
        // Guard so the death animation and sound trigger only once.
        if (state == STATE_DEAD)
            return;
        state = STATE_DEAD;
        char_animator.SetTrigger("dead");
        audio_source.PlayOneShot(dead_sound);
    }

    void FireUpdate()
    {

    }

    void UpdateFootSounds()
    {
        // Called only while moving: a step sound plays every 0.3 s, cycling through foot_sounds in
        // order and wrapping to index 0.
        foot_tempo -= Time.fixedDeltaTime;
        if(foot_tempo < 0f)
        {
            audio_source.PlayOneShot(foot_sounds[foot_num]);
            foot_num++;
            if (foot_num == foot_sounds.Length)
                foot_num = 0;
            foot_tempo = 0.3f;
        }
    }

    // Update is called once per frame
    void FixedUpdate ()
    {
        // Check for world bounds
        if(rigid_body.position.y < -30f && state != STATE_DEAD)
        {
            // Checked before the GameManager state, so falling below -30 kills even on the start
            // screen.
            Kill();
        }

        // Until play starts the character ignores input and the camera isn't updated.
        if(GameManager.itself.state == GameManager.STATE_START)
        {
            return;
        }

        if(state == STATE_DEAD)
        {
            death_timer -= Time.deltaTime;
            // death_timer stays negative, so without this check LoadScene would be requested again
            // on every step once the transition has begun.
            if(death_timer < 0f && GameManager.itself.state != GameManager.STATE_LOAD_SCENE)
            {
                GameManager.itself.LoadScene(SceneManager.GetActiveScene().buildIndex);
            }
            return;
        }

        // During a cinematic the animator flags are held off and input is ignored.
        if(state == STATE_CINEMATIC)
        {
            char_animator.SetBool("fire", false);
            char_animator.SetBool("running", false);
            return;
        }
        
        float horizontal = Input.GetAxis("Horizontal");
        float vertical = Input.GetAxis("Vertical");

        // Counted down every step, even when not firing, so the time since the last shot is
        // measured here too.
        fire_rate -= Time.fixedDeltaTime;
        // Right click throws a bomb only if no earlier bomb is still alive.
        if(Input.GetMouseButtonDown(1) && current_bomb == null)
        {
            RaycastHit hit;
            // Casts from the mouse through the main camera, up to 300 units, hitting only layer
            // 10; the hit point, flattened to the character's height, becomes the target.
            Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 300f, 1 << 10);
            Vector3 origin = rigid_body.position;
            Vector3 target = new Vector3(hit.point.x, origin.y, hit.point.z);

            audio_source.PlayOneShot(throw_sound);
            GameObject new_bomb = Instantiate(bomb, gun_barell.position, Quaternion.identity);
            float distance = Vector3.Distance(origin, target);
            new_bomb.transform.LookAt(target, Vector3.up);
            // Horizontal speed equals the distance to the target and upward speed is RUN_SPEED, so
            // farther clicks throw harder: a target 10 units away gives forward speed 10 and
            // upward speed 20.
            new_bomb.GetComponent<Rigidbody>().velocity = new_bomb.transform.forward * distance + Vector3.up * RUN_SPEED;

            current_bomb = new_bomb;
        }

        // Holding left click turns toward the mouse, fires whenever fire_rate is negative, and
        // moves at half speed.
        if (Input.GetMouseButton(0))
        {
            RaycastHit hit;
            Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 300f, 1 << 10);

            Vector3 origin = rigid_body.position;
            Vector3 target = new Vector3(hit.point.x, origin.y, hit.point.z);
            this_transform.LookAt(target, Vector3.up);

            // Cooldowns set after a shot: P 0.3 s, S 0.8 s, A 0.1 s, R 1 s.
            switch (fire_mode)
            {
                case MODE_P:
                    // P
                    if (fire_rate < 0f)
                    {
                        // The int overload of Random.Range excludes its upper bound, so rnd is
                        // always a valid index into P_sounds.
                        int rnd = Mathf.RoundToInt(Random.Range(0, P_sounds.Length));
                        audio_source.PlayOneShot(P_sounds[rnd]);
                        // Adds a random yaw of up to 2 degrees either side of the facing
                        // direction.
                        Instantiate(modes_bullets[MODE_P], gun_barell.position, Quaternion.Euler(new Vector3(0f, this_transform.rotation.eulerAngles.y - 2f + Random.value * 4f, 0f)));
                        fire_rate = 0.3f;
                    }
                    break;

                case MODE_S:
                    if (fire_rate < 0f)
                    {
                        audio_source.PlayOneShot(modes_sounds[MODE_S]);
                        // Six pellets, each with its own random yaw up to 20 degrees either side.
                        for (int i = 0; i < 6; i++)
                        {
                            Instantiate(modes_bullets[MODE_S], gun_barell.position, Quaternion.Euler(new Vector3(0f, this_transform.rotation.eulerAngles.y - 20f + Random.value * 40f, 0f)));
                        }
                        fire_rate = 0.8f;
                    }
                    break;

                case MODE_A:
                    if (fire_rate < 0f)
                    {
                        int rnd = Mathf.RoundToInt(Random.Range(0, A_sounds.Length));
                        audio_source.PlayOneShot(A_sounds[rnd]);
                        // Spread of up to 10 degrees either side.
                        Instantiate(modes_bullets[MODE_A], gun_barell.position, Quaternion.Euler(new Vector3(0f, this_transform.rotation.eulerAngles.y - 10f + Random.value * 20f, 0f)));
                        fire_rate = 0.1f;
                    }
                    break;

                case MODE_R:
                    if (fire_rate < 0f)
                    {
                        audio_source.PlayOneShot(modes_sounds[MODE_R]);
                        // R fires a single bullet with no spread.
                        Instantiate(modes_bullets[MODE_R], gun_barell.position, Quaternion.Euler(new Vector3(0f, this_transform.rotation.eulerAngles.y, 0f)));
                        fire_rate = 1f;
                    }
                    break;
            }

            // Half RUN_SPEED while aiming: full stick input gives 10 units per second along the
            // world axes, whatever the facing.
            Vector3 motion = new Vector3(horizontal * RUN_SPEED * 0.5f * Time.fixedDeltaTime, 0.0f, vertical * RUN_SPEED * 0.5f * Time.fixedDeltaTime);

            // Expresses the world-space input in the character's own frame so the animator can
            // blend strafing and backpedalling. Facing +z with vertical 1 gives (0, 1), straight
            // ahead; facing +x with vertical 1 gives (-1, 0), a sideways step.
            Vector2 movement_vector = new Vector2(-this_transform.forward.x * vertical + this_transform.forward.z * horizontal, this_transform.forward.x * horizontal + this_transform.forward.z * vertical);

            char_animator.SetFloat("x_speed", movement_vector.x);
            char_animator.SetFloat("y_speed", movement_vector.y);
            char_animator.SetBool("fire", true);

            if (motion != Vector3.zero)
            {
                rigid_body.MovePosition(rigid_body.position + motion);
                char_animator.SetBool("running", true);
                UpdateFootSounds();
            }
            else
            {
                char_animator.SetBool("running", false);
            }
        }
        else
        {
            // After the button is released, keep aiming at the mouse and moving at half speed
            // until fire_rate falls below -0.5, so the character doesn't swing round between
            // shots.
            if (fire_rate > -0.5f)
            {
                RaycastHit hit;
                Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 300f, 1 << 10);

                Vector3 origin = rigid_body.position;
                Vector3 target = new Vector3(hit.point.x, origin.y, hit.point.z);
                this_transform.LookAt(target, Vector3.up);

                Vector3 motion = new Vector3(horizontal * RUN_SPEED * 0.5f * Time.fixedDeltaTime, 0.0f, vertical * RUN_SPEED * 0.5f * Time.fixedDeltaTime);

                Vector2 movement_vector = new Vector2(-this_transform.forward.x * vertical + this_transform.forward.z * horizontal, this_transform.forward.x * horizontal + this_transform.forward.z * vertical);

                char_animator.SetFloat("x_speed", movement_vector.x);
                char_animator.SetFloat("y_speed", movement_vector.y);
                char_animator.SetBool("fire", true);

                if (motion != Vector3.zero)
                {
                    rigid_body.MovePosition(rigid_body.position + motion);
                    char_animator.SetBool("running", true);
                    UpdateFootSounds();
                }
                else
                {
                    char_animator.SetBool("running", false);
                }
            }
            else
            {
                // Full RUN_SPEED when not aiming, and the character turns to face its direction of
                // travel.
                Vector3 motion = new Vector3(horizontal * RUN_SPEED * Time.fixedDeltaTime, 0.0f, vertical * RUN_SPEED * Time.fixedDeltaTime);
                char_animator.SetBool("fire", false);

                if (motion != Vector3.zero)
                {
                    rigid_body.MovePosition(rigid_body.position + motion);
                    this_transform.forward = motion.normalized;
                    char_animator.SetBool("running", true);
                    UpdateFootSounds();
                }
                else
                {
                    char_animator.SetBool("running", false);
                }
            }
        }

        // Move camera
        camera_control.CameraUpdate();
    }
}
