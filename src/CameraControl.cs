/*
 * Follows the player's rigidbody at a fixed offset with smoothed motion, and plays shake and hit
 * animations on its animator. Start publishes the instance through the static itself field so
 * bullets and bombs can call Shake. CharacterControl calls CameraUpdate at the end of its
 * FixedUpdate.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour
{
    public static CameraControl itself;

    public Rigidbody target;

    public Animator animator;

    public float smoothTime = 0.3f;
    private Vector3 velocity = Vector3.zero;

    private Vector3 offset;
    Transform this_transform;

    void Start()
    {
        itself = this;
        this_transform = transform;

        offset = new Vector3(70.7f, -73.8f, 94.5f);
    }

    public void ResetCamera(Vector3 pos)
    {
        this_transform = transform;
        offset = new Vector3(70.7f, -73.8f, 94.5f);
        // Places the camera straight at the follow position, so a restored player doesn't make it
        // glide across the level.
        this_transform.position = pos - offset;
    }

    // Execute a shake animation
    public void Shake()
    {
        animator.SetTrigger("shake");
    }

    public void Hit()
    {
        // Hit only triggers from Idle, so repeated hits don't restart an animation already
        // playing.
        if(animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
        {
            animator.SetTrigger("hit");
        }
    }
    
    public void CameraUpdate()
    {
        this_transform.position = Vector3.SmoothDamp(transform.position, target.position - offset, ref velocity, smoothTime);
    }
}
