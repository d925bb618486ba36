/*
 * Plays both boss fights, the king's and Krampus's, and the cinematic camera through the Game
 * helpers. Each test places objects, runs short scripts of counts and mouse clicks, then checks
 * states, health bars and the text the runs return. Health is read from the x scale of the health
 * slide, so one hit shows as 299/300 for the king and 399/400 for Krampus. After Wound sets the
 * private health field to 0, the next hit puts the boss in its dead state.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class BossTests
{
	/// <summary>
	/// Loads scene 1 and goes through its Play button, so the Krampus tests start there and not
	/// through Game.Play.
	/// </summary>
	static void PlayScene1()
	{
		Game.Launch();
		SceneManager.LoadScene(1);
		Game.Run("1");
		Game.Run("click Play");
		Game.Run("1");
		// Out of the way of a long fight: it would appear behind the player and catch up.
		Game.Place("snowman_back", 400f, 45f);
	}

	// Brings a boss to its last hit point.
	static void Wound(MonoBehaviour boss)
	{
		// Private fields of a base class are not found by this lookup, so health must be declared
		// on the boss's own class.
		boss.GetType().GetField("health", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(boss, 0);
	}

	[Fact]
	public void KingWakesTauntsSummonsTurnsAndJumps()
	{
		Game.Play();
		var king = Object.FindObjectsOfType<King>().Single();
		// Standing at x 245 starts the fight within a single run, as the returned text then shows
		// the theme and the camera and health bar appearing.
		Game.Place("player", 245f, 0f);
		var status = Game.Run("1");
		Assert.Contains("boss_theme", status);
		Assert.Contains("shown boss_camera", status);
		Assert.Contains("shown boss_health", status);
		Assert.Equal(CharacterControl.STATE_CINEMATIC, Game.Player.state);
		Assert.True(king.animator.GetCurrentAnimatorStateInfo(0).IsName("Tount"));
		Assert.Contains("hidden boss_camera", Game.Run("200"));
		Assert.Equal(CharacterControl.STATE_IDLE, Game.Player.state);
		Assert.Contains("spell", Game.RunUntil("appeared king_snowman"));
		Object.Destroy(GameObject.Find("king_snowman"));

		Game.Place("player", 300f, -45f);
		Game.Run("160");
		// With the player at x 300 and -45 on the second coordinate, the king ends up turned to
		// 180 degrees about y, checked to whole degrees.
		Assert.Equal(180f, king.transform.rotation.eulerAngles.y, 0);
		Game.Run("1 lmb " + Game.Pixel(300f, 0f));
		Game.Run("30");
		// One bullet takes one point, so the slide's x scale drops from 1 to 299/300, checked to
		// three decimals.
		Assert.Equal(299f / 300f, king.health_slide.localScale.x, 3);

		// Coming within 9 units of the king puts him into his jump, and the landing kills the
		// player.
		Game.Place("player", 300f, -9f);
		Game.Run("1");
		Assert.Equal(King.STATE_JUMP, king.state);
		status = Game.Run("50");
		Assert.Contains("ground_hit", status);
		Assert.Contains("shown dirt", status);
		Assert.Equal(CharacterControl.STATE_DEAD, Game.Player.state);
	}

	[Fact]
	public void KingIgnoresHitsFromOver150AwayAndFallsToNearOnes()
	{
		Game.Play();
		var king = Object.FindObjectsOfType<King>().Single();
		Game.Place("player", 245f, 0f);
		Game.Run("200");
		Game.Place("player", 245f, -30f);
		// With the king moved to x 400 while the player stays at 245, the shot comes from more
		// than 150 away: the bullet is removed but the bar stays at 1.
		Game.Place("king", 400f, 0f);
		Game.Player.fire_mode = CharacterControl.MODE_R;
		Game.Run("100");
		Game.Run("1 lmb " + Game.Pixel(360f, -7.7f));
		Assert.Contains("removed bullet_R", Game.Run("100"));
		Assert.Equal(1f, king.health_slide.localScale.x);
		Game.Place("king", 300f, 0f);
		Wound(king);
		Game.Run("1 lmb " + Game.Pixel(300f, 0f));
		Game.Run("30");
		Assert.Equal(King.STATE_DEAD, king.state);
		Assert.Equal(0f, king.health_slide.localScale.x);
		// Dead, he no longer jumps at a player who comes near.
		Game.Place("player", 300f, -9f);
		Game.Run("1");
		Assert.Equal(King.STATE_DEAD, king.state);
		Game.RunUntil("removed boss_win");
		// The win state shows only in the run after boss_win has been removed.
		Assert.Contains("game STATE_WIN", Game.Run("1"));
	}

	[Fact]
	public void KrampusFightsInItsCycle()
	{
		PlayScene1();
		var krampus = Object.FindObjectsOfType<Krampus>().Single();
		Game.Place("player", 245f, 0f);
		var status = Game.Run("1");
		Assert.Equal(Krampus.STATE_INTRO, krampus.state);
		Assert.Contains("boss_theme", status);
		Assert.Contains("shown boss_camera", status);
		Assert.Contains("shown boss_health", status);
		Assert.Contains("hidden boss_camera", Game.Run("210"));
		Assert.Equal(Krampus.STATE_IDLE, krampus.state);

		Game.RunUntil("krampus STATE_RUN");
		float x = krampus.transform.position.x;
		Game.Run("10");
		// While running, Krampus moves 4 units toward lower x in ten runs, checked to one decimal.
		Assert.Equal(4f, x - krampus.transform.position.x, 1);
		Game.RunUntil("fence_break");
		Assert.Contains("shown dirt", Game.RunUntil("ground_hit"));
		Assert.Equal(CharacterControl.STATE_IDLE, Game.Player.state);
		// The area attack must be removed in the run that shows it or within two more runs, so
		// both texts are searched together.
		Assert.Contains("removed area_attack", Game.RunUntil("appeared area_attack") + Game.Run("2"));

		Game.Place("player", 230f, 0f);
		Game.RunUntil("krampus STATE_JUMP");
		Game.RunUntil("appeared fireball");
		Game.RunUntil("removed fireball");
		Assert.Equal(CharacterControl.STATE_DEAD, Game.Player.state);
	}

	[Fact]
	public void KrampusTakesNoDamageBeforeItsFight()
	{
		PlayScene1();
		var krampus = Object.FindObjectsOfType<Krampus>().Single();
		Game.Place("player", 230f, 0f);
		Game.Player.fire_mode = CharacterControl.MODE_R;
		Game.Run("100");
		Game.Run("1 lmb " + Game.Pixel(300f, 0f));
		Assert.Contains("removed bullet_R", Game.Run("60"));
		// Shot before the player has come near, Krampus stays waiting with a full bar.
		Assert.Equal(Krampus.STATE_WAIT, krampus.state);
		Assert.Equal(1f, krampus.health_slide.localScale.x);
		Game.Place("player", 245f, 0f);
		Game.Run("210");
		Game.Run("1 lmb " + Game.Pixel(300f, 0f));
		Game.Run("60");
		Assert.Equal(399f / 400f, krampus.health_slide.localScale.x, 3);
		Wound(krampus);
		// The player aims at Krampus's current x, since he may have moved since the last shot.
		Game.Run("1 lmb " + Game.Pixel(krampus.transform.position.x, 0f));
		Game.Run("30");
		Assert.Equal(Krampus.STATE_DEAD, krampus.state);
		Game.RunUntil("removed boss_win");
	}

	[Fact]
	public void CinematicCameraFliesInAndBack()
	{
		Game.Play();
		var shot = Game.Find<Snowman>("snowman_leader").cinematic_camera;
		var from = Camera.main.transform.position;
		var to = shot.transform.position;
		// The camera is switched on by hand and the player put into the cinematic state, as the
		// fights do when they start.
		shot.SetActive(true);
		Game.Player.state = CharacterControl.STATE_CINEMATIC;
		Game.Run("1");
		Assert.Null(Camera.main);
		Game.Run("24");
		// The shot flies from the main camera's position toward its own placed one: after 25 runs
		// it is within 1 of the midpoint, and after 56 runs within 0.01 of the end.
		Assert.True(Vector3.Distance((from + to) * 0.5f, shot.transform.position) < 1f);
		Game.Run("31");
		Assert.True(Vector3.Distance(to, shot.transform.position) < 0.01f);
		shot.GetComponent<CinematicCamera>().GoBack();
		// After 55 runs back, the shot hides itself, Camera.main is found again and the player is
		// idle.
		Game.Run("55");
		Assert.False(shot.activeSelf);
		Assert.NotNull(Camera.main);
		Assert.Equal(CharacterControl.STATE_IDLE, Game.Player.state);
	}
}
