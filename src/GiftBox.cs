/*
 * Keeps a gift box whole until something hits it, then breaks it into parts. EnableParts switches
 * between two setups: intact, the box collider is on and the parts are kinematic with their
 * colliders off; broken, the main body turns kinematic with its collider off, the parts go to
 * physics with their colliders on, and the letters object appears. A collision with a "bullet"
 * object breaks it, and a "boom" trigger also pushes each part away from the explosion.
 */
using UnityEngine;

public class GiftBox : MonoBehaviour
{
    public Rigidbody[] parts_rigidbodies;
    public BoxCollider[] parts_colliders;

    public Rigidbody rigid_body;
    public BoxCollider box_collider;

    public GameObject letters;

	// Use this for initialization
	void Start ()
    {
        EnableParts(false);
	}
	
	void OnCollisionEnter(Collision collision)
    {
        if(collision.gameObject.tag == "bullet")
        {
            EnableParts(true);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.tag == "boom")
        {
            EnableParts(true);
            for(int i = 0; i < parts_rigidbodies.Length; i++)
            {
                // Force 100 from the explosion's position, reaching parts within a radius of 3.
                parts_rigidbodies[i].AddExplosionForce(100f, other.transform.position, 3f);
            }
        }
    }

    void EnableParts(bool _val)
    {
        letters.SetActive(_val);

        rigid_body.isKinematic = _val;
        box_collider.enabled = !_val;

        for (int i = 0; i < parts_rigidbodies.Length; i++)
        {
            parts_rigidbodies[i].isKinematic = !_val;
        }
        for (int i = 0; i < parts_colliders.Length; i++)
        {
            parts_colliders[i].enabled = _val;
        }
    }

    // Update is called once per frame
    void Update ()
    {
		
	}
}
