/*
 * Swaps a live object for its dead version the first time something tagged "boom" enters the
 * trigger. Start hides the dead object, and the dead flag ignores later explosions.
 */
using UnityEngine;

public class EasterEgg : MonoBehaviour
{
    public GameObject alive_object;
    public GameObject dead_object;

    private bool dead;

	// Use this for initialization
	void Start ()
    {
        dead_object.SetActive(false);
    }
	
	void OnTriggerEnter(Collider other)
    {
        if (dead)
            return;

        if(other.gameObject.tag == "boom")
        {
            alive_object.SetActive(false);
            dead_object.SetActive(true);
            dead = true;
        }
    }

	// Update is called once per frame
	void Update ()
    {
		
	}
}
