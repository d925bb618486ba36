/*
 * Tests snowmen, bombs, the power-up, the gift box, the fence and the Easter egg. Each test places
 * objects, runs short input scripts through Game and reads states, object flags and the text the
 * runs return. Several snowmen share one object name, so Snowmen collects all of them by name.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class EnemyTests
{
	/// <summary>
	/// Only snowmen on active objects are found, as FindObjectsOfType gives no others.
	/// </summary>
	static Snowman[] Snowmen(string name) { return Object.FindObjectsOfType<Snowman>().Where(s => s.gameObject.name == name).ToArray(); }

	[Fact]
	public void SnowmanRisesRunsAndKills()
	{
		Game.Play();
		Game.Place("snowman_leader", 0f, 40f);
		var leader = Game.Find<Snowman>("snowman_leader");
		var status = Game.Run("1");
		Assert.Equal(Snowman.STATE_APPEAR, leader.state);
		Assert.Contains("appear", status);
		Assert.Contains("shown leader_camera", status);
		Assert.Equal(CharacterControl.STATE_CINEMATIC, Game.Player.state);
		Assert.Contains("scream", Game.Run("60"));
		Game.Run("45");
		Assert.Equal(Snowman.STATE_RUN, leader.state);
		var from = leader.transform.position;
		Game.Run("10");
		// Once running, the leader covers about 2 units in ten runs, checked to one decimal.
		Assert.Equal(2f, Vector3.Distance(from, leader.transform.position), 1);
		Game.Run("50");
		Assert.Null(GameObject.Find("leader_camera"));
		Assert.Equal(CharacterControl.STATE_IDLE, Game.Player.state);
		Game.Run("150");
		Assert.Equal(CharacterControl.STATE_DEAD, Game.Player.state);
		Assert.Equal(Snowman.STATE_WIN, leader.state);
		// The followers stay idle while the leader ends in its win state.
		Assert.All(Snowmen("snowman_follower"), s => Assert.Equal(Snowman.STATE_IDLE, s.state));

		// One that is attacking when the player dies otherwise drops to idle and stays there.
		Game.Play();
		Game.Place("snowman_back", -26f, 0f);
		var back = Game.Find<Snowman>("snowman_back");
		Game.RunUntil("snowman_back STATE_ATTACK");
		Game.Player.Kill();
		Game.Run("60");
		Assert.Equal(Snowman.STATE_IDLE, back.state);
	}

	[Fact]
	public void SnowmanAppearsByDistanceFromBehindOnItsObjectOrWithItsLeader()
	{
		Game.Play();
		Assert.Equal(Snowman.STATE_IDLE, Game.Find<Snowman>("snowman_idle").state);
		Game.Place("player", 54f, -20f);
		var back = Game.Find<Snowman>("snowman_back");
		Game.Run("1");
		// At x 54 the back snowman is hidden; five runs with d then bring it up.
		Assert.Equal(Snowman.STATE_HIDE, back.state);
		Game.Run("5 d");
		Assert.Equal(Snowman.STATE_APPEAR, back.state);

		var leader = Game.Find<Snowman>("snowman_leader");
		// At 31 the leader and all followers stay hidden, at 29 they appear, so the distance that
		// wakes them lies between the two.
		Game.Place("snowman_leader", 56f, 31f);
		Game.Run("1");
		Assert.Equal(Snowman.STATE_HIDE, leader.state);
		Assert.All(Snowmen("snowman_follower"), s => Assert.Equal(Snowman.STATE_HIDE, s.state));
		Game.Place("snowman_leader", 56f, 29f);
		Game.Run("2");
		Assert.Equal(Snowman.STATE_APPEAR, leader.state);
		Assert.All(Snowmen("snowman_follower"), s => Assert.Equal(Snowman.STATE_APPEAR, s.state));

		var waiting = Game.Find<Snowman>("snowman_waiting");
		Assert.Equal(Snowman.STATE_HIDE, waiting.state);
		// Destroying the leader lets snowman_waiting appear two runs later.
		Object.Destroy(leader.gameObject);
		Game.Run("2");
		Assert.Equal(Snowman.STATE_APPEAR, waiting.state);
	}

	[Fact]
	public void TwoHitsLeaveASnowmanAliveAndTheThirdKills()
	{
		Game.Play();
		Game.Place("player", 78f, 0f);
		var snowman = Game.Find<Snowman>("snowman_idle");
		// Two shots at the snowman's own x and z, twenty runs apart, are not enough to kill it.
		for (int shot = 0; shot < 2; shot++)
		{
			Game.Run("1 lmb " + Game.Pixel(snowman.transform.position.x, snowman.transform.position.z));
			Game.Run("20");
		}
		Assert.NotEqual(Snowman.STATE_DIE, snowman.state);
		Game.Run("1 lmb " + Game.Pixel(snowman.transform.position.x, snowman.transform.position.z));
		var status = Game.RunUntil("shown snowman_dead");
		Assert.Equal(Snowman.STATE_DIE, snowman.state);
		Assert.Contains("hidden snowman_alive, shown snowman_dead", status);
		Assert.Contains("snow_death", status);
		Assert.True(CameraControl.itself.animator.GetCurrentAnimatorStateInfo(0).IsName("Hit"));
		// The body is removed after more than 220 runs but within the next 40, together with three
		// particle objects.
		Assert.DoesNotContain("removed snowman_idle", Game.Run("220"));
		Assert.Contains("appeared snow_particles x3, removed snowman_idle", Game.Run("40"));
	}

	[Fact]
	public void BombExplodesOnASnowmanAndBlowsItApart()
	{
		Game.Play();
		Game.Place("snowman_follower", 0f, 20f);
		var snowman = Game.Find<Snowman>("snowman_follower");
		Game.Run("1 rmb " + Game.Pixel(0f, 20f));
		Assert.InRange(Regex.Matches(Game.RunUntil("appeared explosion"), "scene 0").Count, 1, 100);
		Game.Run("1");
		Assert.Equal(Snowman.STATE_DIE, snowman.state);
		// At least one part must move sideways with a squared x-z speed above 0.01, that is faster
		// than 0.1, so the blast pushed it outward.
		Assert.Contains(snowman.parts_rigidbodies, p => p.velocity.x * p.velocity.x + p.velocity.z * p.velocity.z > 0.01f);
	}

	[Fact]
	public void PowerUpShowsItsLetterAndGivesItsMode()
	{
		Game.Play();
		var power_up = Game.Find<PowerUp>("power_up_S");
		// Of the four letters, only the last is shown on power_up_S.
		Assert.Equal(new[] { false, false, false, true }, power_up.all_letters.Select(l => l.activeSelf));
		var status = Game.Run("20 d s");
		Assert.Contains("collect", status);
		Assert.Contains("removed power_up_S", status);
		Assert.Equal(CharacterControl.MODE_S, Game.Player.fire_mode);
	}

	[Fact]
	public void BulletBreaksTheGiftBoxAndShowsOneLetter()
	{
		Game.Play();
		Game.Run("1 lmb " + Game.Pixel(20f, 12f));
		Game.RunUntil("shown letters");
		Game.Run("1");
		var gift_box = Game.Find<GiftBox>("gift_box");
		Assert.All(gift_box.parts_rigidbodies, p => Assert.False(p.isKinematic));
		Assert.False(gift_box.box_collider.enabled);
		// After the box breaks, exactly one letter of the power-up is shown.
		Assert.Single(Game.Find<PowerUp>("power_up").all_letters, l => l.activeSelf);
	}

	[Fact]
	public void BoomBlastsTheGiftBoxApart()
	{
		Game.Play();
		Game.Run("1 rmb " + Game.Pixel(20f, 12f));
		Game.RunUntil("appeared explosion");
		Assert.Contains("shown letters", Game.Run("1"));
		Assert.Contains(Game.Find<GiftBox>("gift_box").parts_rigidbodies, p => p.velocity != Vector3.zero);
	}

	[Fact]
	public void FenceBreaksOnABoom()
	{
		Game.Play();
		Game.Place("player", 230f, 0f);
		Game.Run("100");
		Game.Run("1 rmb " + Game.Pixel(270f, 0f));
		Game.RunUntil("fence_break");
		var fence = Game.Find<BlockFence>("fence");
		Assert.False(fence.GetComponent<Collider>().enabled);
		// Every fence part is thrown up at 15 to 45 in y, is spinning, is no longer kinematic and
		// has its own collider on.
		Assert.All(fence.parts_rigidbodies, p => Assert.InRange(p.velocity.y, 15f, 45f));
		Assert.All(fence.parts_rigidbodies, p => Assert.True(!p.isKinematic && p.GetComponent<Collider>().enabled && p.angularVelocity != Vector3.zero));
	}

	[Fact]
	public void BoomTurnsTheEasterEggDead()
	{
		Game.Play();
		Game.Run("1 rmb " + Game.Pixel(15f, 25f));
		// The egg swap may come in the run that shows the explosion or in the next, so both texts
		// are joined.
		Assert.Contains("hidden egg_alive, shown egg_dead", Game.RunUntil("appeared explosion") + Game.Run("1"));
	}

	[Fact]
	public void HitEffectPlaysOneClipOfItsList()
	{
		Game.Play();
		Game.Run("1 lmb " + Game.Pixel(20f, 12f));
		Game.RunUntil("appeared hit_effect");
		// The text must name one of impact1, impact2 or impact3 followed by " |".
		Assert.Matches("clips: impact[123] \\|", Game.Run("1"));
	}
}
