/*
 * Acts as a checkpoint: the first time the player enters its trigger it saves the player's
 * position and scene index to PlayerPrefs, where CharacterControl and GameManager read them on
 * start, and lights the flame. After that the initted flag ignores all entries.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FirePlace : MonoBehaviour
{
    public GameObject flame;
    public GameObject enemies_nearby;
    private bool initted;
    private float timer;

    // Use this for initialization
    void Start ()
    {
		
	}
	
    void OnTriggerEnter(Collider other)
    {
        if (initted)
            return;

        if(other.tag == "Player")
        {
            // timer counts only the scene's first two seconds; if the player enters within the
            // first second, enemies_nearby is destroyed.
            if (timer < 1f )
            {
                if(enemies_nearby != null)
                    Destroy(enemies_nearby);
            }

            int scene_index = SceneManager.GetActiveScene().buildIndex;
            Vector3 player_pos = CharacterControl.itself.rigid_body.position;

            PlayerPrefs.SetFloat("player_x", player_pos.x);
            PlayerPrefs.SetFloat("player_y", player_pos.y);
            PlayerPrefs.SetFloat("player_z", player_pos.z);
            PlayerPrefs.SetInt("current_scene", scene_index);

            flame.SetActive(true);
            initted = true;
        }
    }

	// Update is called once per frame
	void Update ()
    {
        if(timer < 2f)
            timer += Time.deltaTime;
	}
}
