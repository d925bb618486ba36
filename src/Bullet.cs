using UnityEngine;

// Clase que representa un proyectil
public class Bullet : MonoBehaviour
{
    public Rigidbody rigid_body;

    public float speed = 150f;

    private float life_time = 5f;

    public GameObject muzzle_flash;
    public GameObject hit_effect;
    public GameObject trail;

    Transform this_transform;

    // Use this for initialization
    void Start ()
    {
        this_transform = transform;

        // Set bullet velocity
        rigid_body.velocity = this_transform.forward * speed;

        // Spawn muzzle flash visual effect
        Instantiate(muzzle_flash, this_transform.position, this_transform.rotation);
    }

    void OnCollisionEnter(Collision collision)
    {
        // A krampus_bullet hitting Krampus is ignored entirely. It spawns no effect and is not
        // destroyed.
        if (tag == "krampus_bullet" && collision.gameObject.tag == "Krampus")
            return;

        // Any krampus_bullet touching the Player kills the player at once.
        if (tag == "krampus_bullet" && collision.gameObject.tag == "Player")
            CharacterControl.itself.Kill();

        // Deatach trail object if was assigned
        if (trail != null && this_transform != null)
        {
            // Reparenting takes the trail out of this object's hierarchy, so it survives the
            // Destroy below.
            trail.transform.parent = this_transform.parent;
            CameraControl.itself.Shake();
        }

        // Spawn bullet impact visual effect
        if (hit_effect != null && this_transform != null)
            Instantiate(hit_effect, this_transform.position, this_transform.rotation);

        // Destroy this object
        Destroy(gameObject);
    }

    void FixedUpdate()
    {
        // Bullets that hit nothing are removed after 5 seconds of physics time.
        life_time -= Time.fixedDeltaTime;

        if(life_time < 0f)
        {
            Destroy(gameObject);
        }
    }
}
