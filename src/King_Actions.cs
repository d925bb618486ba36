/*
 * Receives animation events and forwards them to King; TountEnd sends the cinematic camera back
 * and clears it, which enables King's idle logic.
 */
using UnityEngine;

public class King_Actions : MonoBehaviour {

	public King king;

	public void GroundHit()
	{
		king.GroundHit ();
	}

	public void SpawnEnd()
	{
		king.state = King.STATE_IDLE;
	}

	public void SpawnSnowman()
	{
		king.Spawn ();
	}

	public void TountEnd()
	{
		king.cinematic_camera.GetComponent<CinematicCamera> ().GoBack ();
		king.cinematic_camera = null;
	}
}
