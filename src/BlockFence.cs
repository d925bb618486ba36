/*
 * Turns an intact fence into flying debris the first time something tagged "boom" or "Krampus"
 * enters its trigger. Start turns off the part colliders while the fence stands. OnTriggerEnter
 * runs once, guarded by the destroyed flag: it plays the sound, turns off the fence's own collider
 * and hands each part to physics with a random launch and spin.
 */
using UnityEngine;

public class BlockFence : MonoBehaviour
{
    public Rigidbody[] parts_rigidbodies;
    public AudioSource audio_source;

    private bool destroyed;

	// Use this for initialization
	void Start ()
    {
		for(int i = 0; i < parts_rigidbodies.Length; i++)
        {
            if (parts_rigidbodies[i] != null)
                parts_rigidbodies[i].GetComponent<Collider>().enabled = false;
        }
	}
	
    void OnTriggerEnter(Collider other)
    {
        if (destroyed)
            return;

        string tag = other.gameObject.tag;
        if (tag == "boom" || tag == "Krampus")
        {
            destroyed = true;

            if (audio_source != null)
                audio_source.Play();

            GetComponent<Collider>().enabled = false;

            for (int i = 0; i < parts_rigidbodies.Length; i++)
            {
                if (parts_rigidbodies[i] != null)
                {
                    parts_rigidbodies[i].GetComponent<Collider>().enabled = true;
                    parts_rigidbodies[i].isKinematic = false;
                    // Upward speed is 15 plus up to 30, so each part leaves at between 15 and 45
                    // units per second.
                    parts_rigidbodies[i].velocity = Vector3.up * (15f + Random.value * 30f);
                    // Torque ranges from -100 to 100 about the part's own forward axis, so parts
                    // spin either way.
                    parts_rigidbodies[i].AddTorque(parts_rigidbodies[i].transform.forward * (-100f + Random.value * 200f));
                }
            }
        }
    }
}
