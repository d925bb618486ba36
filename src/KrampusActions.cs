/*
 * Forwards Krampus animation events. JumpHit also sets stop_moving so the leap stops drifting, and
 * JumpEnd returns Krampus to idle.
 */
using UnityEngine;

public class KrampusActions : MonoBehaviour {

	public Krampus krampus;

	void Start () 
	{
		
	}
	
	public void AreaHit()
	{
		krampus.AreaHit ();
	}

	public void ForwardHit()
	{
		krampus.ForwardHit ();
	}

	public void JumpEnd()
	{
		krampus.state = Krampus.STATE_IDLE;
	}

	public void JumpHit()
	{
		krampus.JumpHit ();
		krampus.stop_moving = true;
	}

	void Update () 
	{
		
	}
}
