/*
 * Fades three audio sources each frame according to GameManager's state: the menu track rises on
 * the start screen, music follows a countdown during play, and music and ambient are muted on a
 * win. Awake publishes the instance as itself for enemies that call PlayMusic, StopMusic and
 * PlayBoss.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {

	static public SoundManager itself;

	public AudioSource ambient_source;
	public AudioSource music_source;
	public AudioSource menu_source;

	public AudioClip boss_music;

	GameManager game_manager;

	/// <summary>
	/// Volume change per second, so a full fade between 0 and 1 takes two seconds.
	/// </summary>
	const float INCREASE_SPEED = 0.5f;
	const float MUSIC_COOLDOWN_TIME = 5f;
	/// <summary>
	/// PlayMusic sets this to 5 and it stays there. Only StopMusic drops it just below 5, which
	/// starts the countdown, so music fades about 5 seconds after StopMusic unless PlayMusic resets
	/// it.
	/// </summary>
	float music_timer;

	bool play_boss_theme;

	void Awake()
	{
		itself = this;
	}

	void Start()
	{
		game_manager = GameManager.itself;
		music_source.volume = 0f;
		menu_source.volume = 0f;
	}

	public void PlayMusic()
	{
		music_timer = MUSIC_COOLDOWN_TIME;
	}

	public void StopMusic()
	{
		if (play_boss_theme) {
			return;
		}
		music_timer = MUSIC_COOLDOWN_TIME - Time.deltaTime;
	}

	public void PlayBoss()
	{ 
		music_source.clip = boss_music;
		music_source.volume = 1f;
		music_source.Play ();
		play_boss_theme = true;
	}

	void Update () 
	{
		switch (game_manager.state) {
		case GameManager.STATE_START:

			music_source.mute = true;

			if (menu_source.volume < 1f) {
				menu_source.volume += Time.deltaTime * INCREASE_SPEED;
			}
			break;

		case GameManager.STATE_WIN:

			music_source.mute = true;
			ambient_source.mute = true;

			if (menu_source.volume < 1f) {
				menu_source.volume = 1f;
			}
			break;

		case GameManager.STATE_PLAY:

			// Once the boss theme starts, it stays at full volume and the countdown is skipped;
			// StopMusic returns early from then on.
			if (play_boss_theme) {
				
				music_source.mute = false;
				ambient_source.mute = false;
				
				if (menu_source.volume > 0f) {
					menu_source.volume -= Time.deltaTime * INCREASE_SPEED;
				}
				break;
			}

			if (music_timer > 0f) {
				if (music_timer < MUSIC_COOLDOWN_TIME) {
					music_timer -= Time.deltaTime;
				}
				if (music_source.volume < 1f) {
					music_source.volume += Time.deltaTime * INCREASE_SPEED;
				}

			} else if(music_source.volume > 0f) {
				music_source.volume -= Time.deltaTime * INCREASE_SPEED;
			}

			music_source.mute = false;
			ambient_source.mute = false;

			if (menu_source.volume > 0f) {
				menu_source.volume -= Time.deltaTime * INCREASE_SPEED;
			}

			break;
		}
			
	}
}
