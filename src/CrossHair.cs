using UnityEngine;
using UnityEngine.UI;

public class CrossHair : MonoBehaviour
{
    RectTransform this_transform;

    // Use this for initialization
    void Start ()
    {
        
    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
