/*
 * Flies a camera between the main camera's pose and the pose this object was placed at. Start
 * records its own pose as the target, moves itself onto the main camera and disables the main
 * camera; Update then blends position and rotation along timer_curve over one second. GoBack
 * reverses the flight toward the main camera, and on landing the main camera is enabled again, the
 * player returns to idle and this object deactivates itself.
 */
using UnityEngine;

public class CinematicCamera : MonoBehaviour
{
    private bool go_back;

    public Transform main_camera_transform;

    /// <summary>
    /// Seconds since the current flight began; only the first second is animated, so timer_curve is
    /// sampled over 0 to 1.
    /// </summary>
    private float trans_timer;
    public AnimationCurve timer_curve;

    private Quaternion target_rotation;
    private Vector3 target_position;

    private Quaternion start_rotation;
    private Vector3 start_position;

    /// <summary>
    /// Starts true so the flight in from the main camera begins right away.
    /// </summary>
    private bool animate = true;

    // Use this for initialization
    void Start ()
    {
        target_position = transform.position;
        target_rotation = transform.rotation;

        start_position = main_camera_transform.position;
        start_rotation = main_camera_transform.rotation;

        transform.position = start_position;
        transform.rotation = start_rotation;

        main_camera_transform.gameObject.SetActive(false);
    }

    public void GoBack()
    {
        target_position = main_camera_transform.position;
        target_rotation = main_camera_transform.rotation;

        start_position = transform.position;
        start_rotation = transform.rotation;

        // Restart the clock so the return flight also takes one second.
        trans_timer = 0f;
        animate = true;

        go_back = true;
    }

    // Update is called once per frame
    void Update ()
    {
        trans_timer += Time.deltaTime;
        if(animate)
        {
            if (trans_timer <= 1f)
            {
                float anim_p = timer_curve.Evaluate(trans_timer);
                Vector3 new_pos = Vector3.Lerp(start_position, target_position, anim_p);
                Quaternion new_rot = Quaternion.Lerp(start_rotation, target_rotation, anim_p);

                transform.position = new_pos;
                transform.rotation = new_rot;
            }
            else
            {
                // Reached once per flight. After the flight in, the camera simply stays and the
                // player's state is left unchanged.
                animate = false;

                if(go_back)
                {
                    main_camera_transform.gameObject.SetActive(true);
                    CharacterControl.itself.state = CharacterControl.STATE_IDLE;
                    gameObject.SetActive(false);
                }
            }
        }
	}
}
