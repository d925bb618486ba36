/*
 * Menu and scene-flow tests start from a fresh launch, press buttons and step frames, then check
 * the one-line status the program returns (scene, game state, player state and position, fire
 * mode, buttons shown) and the saved preferences. A saved player_x is what makes Continue appear,
 * and Restart and level end either clear that save or move it on. The music checks follow how the
 * sources mute and fade over many frames.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class MenuTests
{
	[Fact]
	public void PlayStartsPlay()
	{
		Game.Launch();
		// With nothing saved, Continue is not offered, so clicking it is refused.
		Assert.StartsWith("refused", Game.Run("click Continue"));
		Game.Run("click Play");
		// Fifty frames with d held carry the player from x 0 to 20, which is only possible at full
		// time scale.
		Assert.Contains("game STATE_PLAY | player STATE_IDLE at (20.0, 0.0, 0.0)", Game.Run("50 d"));
		Assert.False(GameManager.itself.start_screen.activeSelf);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void StartScreenShowsCreditsAndExits()
	{
		Game.Launch();
		Assert.Contains("buttons Play Restart Credits Exit |", Game.Run("0"));
		Assert.Contains("buttons Back |", Game.Run("click Credits"));
		Assert.Contains("buttons Play Restart Credits Exit |", Game.Run("click Back"));
		PlayerPrefs.SetFloat("player_x", 5f);
		// Booting again after writing player_x makes the start screen list Continue, so the menu
		// is built from the save at boot.
		Program.Boot();
		Assert.Contains("buttons Play Continue Restart Credits Exit |", Game.Run("0"));
		bool quit = false;
		System.Action on_quit = () => quit = true;
		Application.quitting += on_quit;
		Game.Run("click Exit");
		// The handler is detached at once so it does not fire in later tests.
		Application.quitting -= on_quit;
		Assert.True(quit);
	}

	[Fact]
	public void EscapePausesAndResumes()
	{
		Game.Play();
		// After esc, 25 frames of d leave the player at x 0 because time is stopped.
		Assert.Contains("game STATE_PAUSE | player STATE_IDLE at (0.0, 0.0, 0.0) mode P | buttons Play Continue Restart Credits Exit |", Game.Run("1 esc") + Game.Run("25 d"));
		Assert.Equal(0f, Time.timeScale);
		// A second esc resumes, and the same 25 frames now move the player 10 units.
		Assert.Contains("game STATE_PLAY | player STATE_IDLE at (10.0, 0.0, 0.0)", Game.Run("1 esc") + Game.Run("25 d"));
		Game.Run("1 esc");
		Assert.Contains("game STATE_PLAY | player STATE_IDLE at (20.0, 0.0, 0.0) mode P | buttons  |", Game.Run("click Continue") + Game.Run("25 d"));
	}

	[Fact]
	public void RestartWithACheckpointWipesItAndLoadsSceneZero()
	{
		Game.Launch();
		PlayerPrefs.SetFloat("player_x", 5f);
		// A checkpoint in scene 1 must be wiped by Restart, which then lands on the start screen
		// of scene 0.
		PlayerPrefs.SetInt("current_scene", 1);
		Program.Boot();
		Game.Run("click Restart");
		Assert.Contains("scene 0 | game STATE_START | player STATE_IDLE at (0.0, 0.0, 0.0) mode P | buttons Play Restart Credits Exit |", Game.Run("1"));
		Assert.Equal(0f, PlayerPrefs.GetFloat("player_x", 0f));
		Assert.Equal(0, PlayerPrefs.GetInt("current_scene", 0));
	}

	[Fact]
	public void RestartWithoutACheckpointStartsPlay()
	{
		Game.Launch();
		Assert.Contains("scene 0 | game STATE_PLAY | player STATE_IDLE at (0.0, 0.0, 0.0) mode P | buttons  |", Game.Run("click Restart"));
	}

	[Fact]
	public void LevelEndMovesToTheNextSceneAndPlays()
	{
		Game.Play();
		// Removing the boss_win object is enough for the win state to show two frames later.
		Object.Destroy(Game.Find("boss_win"));
		Assert.Contains("game STATE_WIN | player STATE_CINEMATIC", Game.Run("2"));
		Assert.True(Game.Player.char_animator.GetCurrentAnimatorStateInfo(0).IsName("Win"));
		Game.Run("1");
		Assert.All(Object.FindObjectsOfType<Snowman>(), s => Assert.Equal(Snowman.STATE_DIE, s.state));
		Game.Run("200");
		// With a default of 1, this passes only if player_x was written as 0 rather than deleted;
		// the skip_menu check below works the same way.
		Assert.Equal(0f, PlayerPrefs.GetFloat("player_x", 1f));
		Assert.True(GameManager.itself.transition_animator.GetCurrentAnimatorStateInfo(0).IsName("trans_in"));
		Assert.Contains("scene 1 | game STATE_PLAY | player STATE_IDLE at (0.0, 0.0, 0.0) mode P | buttons  |", Game.Run("30"));
		Assert.Equal(0, PlayerPrefs.GetInt("skip_menu", 1));
	}

	[Fact]
	public void LevelEndAfterTheLastSceneGoesBackToSceneZero()
	{
		Game.Launch();
		// Starting in scene 1, the level end wraps back to scene 0 within 240 frames.
		SceneManager.LoadScene(1);
		Game.Run("1");
		Game.Run("click Play");
		Object.Destroy(Game.Find("boss_win"));
		Assert.Contains("scene 0 | game STATE_PLAY", Game.Run("240"));
	}

	[Fact]
	public void MusicFollowsTheGame()
	{
		Game.Launch();
		var sound = SoundManager.itself;
		Game.Run("50");
		Assert.True(sound.music_source.mute);
		Assert.InRange(sound.menu_source.volume, 0.45f, 0.55f);
		Game.Run("click Play");
		sound.PlayMusic();
		Game.Run("100");
		Assert.False(sound.music_source.mute);
		Assert.InRange(sound.music_source.volume, 0.95f, 1.05f);
		// After StopMusic the volume is still about 1 after 240 frames and about half after 60
		// more, so the fade starts late.
		sound.StopMusic();
		Game.Run("240");
		Assert.InRange(sound.music_source.volume, 0.95f, 1.05f);
		Game.Run("60");
		Assert.InRange(sound.music_source.volume, 0.4f, 0.6f);
		sound.PlayBoss();
		sound.StopMusic();
		// Boss music started by PlayBoss keeps full volume even after StopMusic.
		Assert.Contains("boss_theme", Game.Run("300"));
		Assert.Equal(1f, sound.music_source.volume);
		GameManager.itself.WinGame();
		Game.Run("1");
		Assert.True(sound.music_source.mute && sound.ambient_source.mute);
		Assert.Equal(1f, sound.menu_source.volume);
	}
}
