/*
 * Forwards the attack animation event to Snowman.HitCharacter, which checks range.
 */
using UnityEngine;

public class Snowman_Actions : MonoBehaviour {

	public Snowman snowman;

	public void Attack()
	{
		snowman.HitCharacter ();
	}
}
