/*
 * Player tests drive movement, firing, bombs, death and checkpoints with frame-stepped input
 * lines, then check positions, rotations, animator states, spawned objects and saved preferences.
 * The status string reports objects that appeared, were removed or shown, and sounds played, and
 * the tests search it for those words. Game.Place sets up a case by moving objects directly.
 * Game.Pixel turns a ground point into the cursor pixel sent with lmb or rmb, so aim depends on
 * the main camera. Once it catches up, the camera is expected to sit at the player's position
 * minus a fixed offset.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class PlayerTests
{
	static void Near(Vector3 expected, Vector3 actual, float tolerance)
	{
		// The message prints both vectors, so a failure shows how far off the value was.
		Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + ", was " + actual);
	}

	[Fact]
	public void MovesFacingTheWayAndTheCameraFollows()
	{
		Game.Play();
		// Fifty frames of w move the player 20 units along z and leave it facing yaw 0; walking
		// plays the four step clips.
		Assert.Contains("clips: step1, step2, step3, step4 |", Game.Run("50 w"));
		Near(new Vector3(0f, 0f, 20f), Game.Player.transform.position, 0.01f);
		Assert.Equal(0f, Game.Player.transform.rotation.eulerAngles.y, 1);
		Game.Run("25 d");
		Near(new Vector3(10f, 0f, 20f), Game.Player.transform.position, 0.01f);
		Assert.Equal(90f, Game.Player.transform.rotation.eulerAngles.y, 1);
		var offset = new Vector3(70.7f, -73.8f, 94.5f);
		// Right after the turn the camera is still more than 1 unit from its resting spot, and 100
		// frames later it is within 0.1, so it follows with a lag.
		Assert.True(Vector3.Distance(Camera.main.transform.position, Game.Player.transform.position - offset) > 1f);
		Game.Run("100");
		Near(Game.Player.transform.position - offset, Camera.main.transform.position, 0.1f);
	}

	[Fact]
	public void FiringFacesTheCursorAtHalfSpeed()
	{
		Game.Play();
		// Aiming at (0, -20), behind the player along -z, turns it to yaw 180.
		var status = Game.Run("1 lmb " + Game.Pixel(0f, -20f));
		Assert.Contains("appeared bullet_P", status);
		Assert.Contains("P_shot", status);
		Assert.Equal(180f, Game.Player.transform.rotation.eulerAngles.y, 0);
		// Firing halves speed: 25 frames of d move 5 units instead of 10. Facing yaw 180, moving
		// +x is -x in the player's own frame, hence x_speed -1.
		Game.Run("25 lmb d");
		Assert.Equal(5f, Game.Player.transform.position.x, 1);
		Assert.True(Game.Player.char_animator.GetBool("fire"));
		Assert.Equal(-1f, Game.Player.char_animator.GetFloat("x_speed"), 1);
		// Five frames after the button is released still move only 1 unit, so half speed lasts a
		// little longer.
		Game.Run("5 d");
		Assert.Equal(6f, Game.Player.transform.position.x, 1);
		Game.Run("50 d");
		Assert.Equal(90f, Game.Player.transform.rotation.eulerAngles.y, 1);
		Assert.False(Game.Player.char_animator.GetBool("fire"));
	}

	[Fact]
	public void EachModeKeepsItsCooldownCountAndSpread()
	{
		// Each tuple holds a mode, the number of bullets alive after 50 frames of holding fire,
		// the largest yaw offset on either side of facing, and the shot sound.
		var modes = new[] { (CharacterControl.MODE_P, 4, 2f, "P_shot"), (CharacterControl.MODE_S, 12, 20f, "mode_shot2"), (CharacterControl.MODE_A, 9, 10f, "A_shot"), (CharacterControl.MODE_R, 1, 0f, "mode_shot4") };
		foreach (var (mode, count, spread, sound) in modes)
		{
			Game.Play();
			Game.Player.fire_mode = mode;
			Assert.Contains(sound, Game.Run("50 lmb " + Game.Pixel(-20f, 0f)));
			var bullets = Object.FindObjectsOfType<Bullet>();
			float facing = Game.Player.transform.rotation.eulerAngles.y;
			Assert.Equal(count, bullets.Length);
			// Aiming at -x gives facing 270, away from the 0/360 wrap, so a plain range check on
			// eulerAngles works.
			Assert.All(bullets, b => Assert.InRange(b.transform.rotation.eulerAngles.y, facing - spread - 0.01f, facing + spread + 0.01f));
		}
	}

	[Fact]
	public void BulletsFlyHitAndLeaveTheirEffects()
	{
		Game.Play();
		Game.Player.fire_mode = CharacterControl.MODE_R;
		Assert.Contains("appeared muzzle_flash", Game.Run("1 lmb " + Game.Pixel(20f, 12f)) + Game.Run("2"));
		// A mode R bullet flies at 100 units per second.
		Assert.Equal(100f, Object.FindObjectsOfType<Bullet>().Single().rigid_body.velocity.magnitude, 1);
		var status = Game.Run("15");
		Assert.Contains("removed bullet_R", status);
		Assert.Contains("appeared hit_effect", status);
		Assert.NotNull(GameObject.Find("trail"));
		Assert.True(CameraControl.itself.animator.GetCurrentAnimatorStateInfo(0).IsName("Shake"));
		Game.Player.fire_mode = CharacterControl.MODE_P;
		Game.Run("50");
		Game.Run("1 lmb " + Game.Pixel(-20f, 0f));
		// A P bullet fired toward -x survives 240 frames and is removed within the next 20, so it
		// expires on a timer.
		Assert.DoesNotContain("removed bullet_P", Game.Run("240"));
		Assert.Contains("removed bullet_P", Game.Run("20"));

		SceneManager.LoadScene(1);
		Game.Run("1");
		Game.Run("click Play");
		// In scene 1 the player stands at x 200, and a Krampus forward attack is spawned 2 units
		// up facing yaw 270; it lasts past 10 frames and kills the player within 140.
		Game.Place("player", 200f, 0f);
		var krampus = Object.FindObjectsOfType<Krampus>().Single();
		Object.Instantiate(krampus.forward_attack, krampus.transform.position + Vector3.up * 2f, Quaternion.Euler(new Vector3(0f, 270f, 0f)));
		Assert.DoesNotContain("removed fireball", Game.Run("10"));
		Assert.Contains("removed fireball", Game.Run("140"));
		Assert.Equal(CharacterControl.STATE_DEAD, Game.Player.state);
	}

	[Fact]
	public void BombLandsAtTheCursorAndExplodes()
	{
		Game.Play();
		Assert.Contains("throw", Game.Run("1 rmb " + Game.Pixel(20f, 0f)));
		Game.Run("60");
		var bomb = Object.FindObjectsOfType<Bomb>().Single();
		// The bomb comes to rest within 1.5 units of the cursor point, at height 0.25.
		Near(new Vector3(20f, 0.25f, 0f), bomb.transform.position, 1.5f);
		var status = Game.Run("100");
		Assert.Contains("appeared explosion, removed bomb", status);
		Assert.Equal("boom", GameObject.Find("explosion").tag);
		Assert.True(CameraControl.itself.animator.GetCurrentAnimatorStateInfo(0).IsName("Shake"));
	}

	[Fact]
	public void OnlyOneBombIsLiveAtATime()
	{
		Game.Play();
		Game.Run("1 rmb " + Game.Pixel(20f, 0f));
		// While a bomb is live, rmb throws nothing; after it explodes, rmb throws again.
		Assert.DoesNotContain("throw", Game.Run("1 rmb"));
		Assert.Single(Object.FindObjectsOfType<Bomb>());
		Game.Run("150");
		Assert.Contains("appeared bomb", Game.Run("1 rmb"));
	}

	[Fact]
	public void FallingOffTheEdgeKillsAndTheSceneReloads()
	{
		Game.Play();
		Game.Place("player", 0f, 48f);
		// Starting at z 48, walking +z takes the player off the edge, and it dies within 70
		// frames.
		Game.Run("20 w");
		Assert.Contains("dead", Game.Run("70"));
		Assert.Equal(CharacterControl.STATE_DEAD, Game.Player.state);
		Assert.True(Game.Player.char_animator.GetCurrentAnimatorStateInfo(0).IsName("Dead"));
		float x = Game.Player.transform.position.x;
		Game.Run("10 d");
		// Input is ignored while dead, so x stays the same; with no checkpoint, the reload puts
		// the player back at the origin.
		Assert.Equal(x, Game.Player.transform.position.x);
		Assert.Contains("scene 0 | game STATE_PLAY | player STATE_IDLE at (0.0, 0.0, 0.0) mode P | buttons  |", Game.Run("150"));
	}

	[Fact]
	public void CheckpointSavesAndRespawnsThere()
	{
		Game.Play();
		Game.Place("player", 55f, 20f);
		// From (55, 20), 8 frames of d move 3.2 units and pass the checkpoint, which shows its
		// flame and saves about (57, 0, 20).
		Assert.Contains("shown flame", Game.Run("8 d"));
		var saved = new Vector3(PlayerPrefs.GetFloat("player_x", 0f), PlayerPrefs.GetFloat("player_y", 0f), PlayerPrefs.GetFloat("player_z", 0f));
		Near(new Vector3(57f, 0f, 20f), saved, 0.5f);
		Game.Player.Kill();
		// Within 200 frames of being killed, the player respawns at the saved point and the camera
		// settles at that point minus the follow offset.
		Assert.Contains("removed fire_enemies", Game.Run("200"));
		Near(saved, Game.Player.transform.position, 0.5f);
		Near(saved - new Vector3(70.7f, -73.8f, 94.5f), Camera.main.transform.position, 0.5f);
		// The save outlives a reboot, so Continue is offered.
		Program.Boot();
		Assert.Contains("buttons Play Continue Restart Credits Exit |", Game.Run("0"));
	}

	[Fact]
	public void CheckpointInAnotherSceneLoadsIt()
	{
		Game.Launch();
		PlayerPrefs.SetFloat("player_x", 57f);
		PlayerPrefs.SetInt("current_scene", 1);
		Program.Boot();
		Game.Run("click Continue");
		// Continue loads the scene stored with the checkpoint.
		Assert.Contains("scene 1", Game.Run("1"));
	}

	[Fact]
	public void CameraHitPlaysOnlyWhileIdle()
	{
		Game.Play();
		Game.Run("1");
		var camera = CameraControl.itself;
		camera.Shake();
		Game.Run("1");
		// Hit is ignored while Shake is playing; once the shake ends 20 frames later, Hit plays.
		camera.Hit();
		Game.Run("1");
		Assert.True(camera.animator.GetCurrentAnimatorStateInfo(0).IsName("Shake"));
		Game.Run("20");
		camera.Hit();
		Game.Run("1");
		Assert.True(camera.animator.GetCurrentAnimatorStateInfo(0).IsName("Hit"));
	}
}
