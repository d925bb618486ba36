/*
 * Explodes a thrown bomb when it touches an object tagged "Enemy" or "Krampus" or when its
 * three-second fuse runs out. Both paths go through Boom, which shakes the camera, spawns the
 * explotion prefab at the bomb's pose and destroys the bomb.
 */
using UnityEngine;

public class Bomb : MonoBehaviour
{
    public GameObject explotion;
    private float timer = 3f;

    // Use this for initialization
    void Start ()
    {
		
	}
	
    void OnCollisionEnter(Collision collision)
    {
        string tag = collision.gameObject.tag;

        if (tag == "Enemy" || tag == "Krampus")
        {
            Boom();
        }
    }

    void Boom()
    {
        CameraControl.itself.Shake();
        Instantiate(explotion, transform.position, transform.rotation);
        Destroy(gameObject);
    }

	// Update is called once per frame
	void Update ()
    {
        timer -= Time.deltaTime;
        if (timer < 0f)
        {
            Boom();
        }
    }
}
