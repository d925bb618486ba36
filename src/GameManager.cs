/*
 * Runs the game-level state machine: start screen, play, pause, scene transitions and the win
 * sequence. Awake publishes the instance through itself and hides the continue button when no
 * checkpoint is saved. Update pauses on Escape, watches boss_enemies for a win, and in
 * STATE_LOAD_SCENE waits for the transition animation before loading. Every load through Update
 * sets skip_menu, so the next scene's Start goes straight to play. PlayerPrefs carry the
 * checkpoint and this flag across scene loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public static GameManager itself;

    public const int STATE_START = 1;
    public const int STATE_PLAY = 2;
    public const int STATE_PAUSE = 3;
    public const int STATE_LOAD_SCENE = 4;
    public const int STATE_WIN = 5;
    public const int STATE_CREDITS = 6;

    public GameObject ui;
    public GameObject main_buttons;
    public GameObject credits;

    public GameObject start_screen;
    public Animator transition_animator;

    /// <summary>
    /// Play is won once every entry has become null, that is, been destroyed.
    /// </summary>
    public GameObject[] boss_enemies;

    public GameObject continue_btn;

    public int state;
    int next_scene;

    void Awake()
    {
        ui.SetActive(true);

        itself = this;

        state = STATE_START;

        transition_animator.gameObject.SetActive(true);

        float px = PlayerPrefs.GetFloat("player_x", 0f);
        // An x of exactly 0 is read as no saved checkpoint.
        if(px == 0f)
        {
            continue_btn.SetActive(false);
        }
    }

    void Start()
    {
        int skip = PlayerPrefs.GetInt("skip_menu", 0);
        if(skip == 1)
        {
            // Go straight to play after a transition load, then clear the flag so a later load
            // that doesn't set it shows the start screen.
            PlayGame();
            PlayerPrefs.SetInt("skip_menu", 0);
        }
    }

    public void PlayGame()
    {
        start_screen.SetActive(false);
        // Undoes the zero time scale set by PauseGame.
        Time.timeScale = 1f;
        state = STATE_PLAY;
    }

    public void Restart()
    {
        // With a saved checkpoint, Restart wipes all PlayerPrefs and reloads scene 0 with the menu
        // shown; with none, it just starts play.
        float px = PlayerPrefs.GetFloat("player_x", 0f);
        if (px != 0f)
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.SetInt("skip_menu", 0);
            Time.timeScale = 1f;
            SceneManager.LoadScene(0);
        }
        else
        {
            start_screen.SetActive(false);
            Time.timeScale = 1f;
            state = STATE_PLAY;
        }
    }

    public void ShowCredits()
    {
        main_buttons.SetActive(false);
        credits.SetActive(true);
    }

    public void HideCredits()
    {
        main_buttons.SetActive(true);
        credits.SetActive(false);
    }

    public void PauseGame()
    {
        state = STATE_PAUSE;
        start_screen.SetActive(true);
        // A time scale of 0 halts physics steps and deltaTime-based timers while paused.
        Time.timeScale = 0f;
        // Shown here because Awake may have hidden it when no checkpoint existed.
        continue_btn.SetActive(true);
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    public void LoadScene(int _next)
    {
        next_scene = _next;
        state = STATE_LOAD_SCENE;
        // The scene isn't loaded yet; Update loads next_scene once the transition animator reaches
        // trans_on.
        transition_animator.SetTrigger("play");
    }

    public void WinGame()
    {
        CharacterControl.itself.state = CharacterControl.STATE_CINEMATIC;
        CharacterControl.itself.char_animator.SetTrigger("win");
        state = STATE_WIN;
    }

    /// <summary>
    /// Seconds the win animation plays before the next scene loads.
    /// </summary>
    float win_timer = 4f;

    // Update is called once per frame
    void Update ()
    {
		switch(state)
        {
            // Wait for start
            case STATE_START:
                
                break;

            // Game playing mode
            case STATE_PLAY:

                if(Input.GetKeyDown(KeyCode.Escape))
                {
                    PauseGame();
                }

                // Check boss enemies destroyed
                if (boss_enemies != null && boss_enemies.Length > 0)
                {
                    // Destroyed Unity objects compare equal to null, so this stays true only when
                    // all bosses are gone.
                    bool destroyed = true;
                    for (int i = 0; i < boss_enemies.Length; i++)
                    {
                        if (boss_enemies[i] != null)
                            destroyed = false;
                    }

                    if (destroyed == true)
                    {
                        // WinGame leaves STATE_PLAY, so this runs once.
                        WinGame();
                    }
                }

                break;

            // Pause mode
            case STATE_PAUSE:

                if(Input.GetKeyDown(KeyCode.Escape))
                {
                    PlayGame();
                }

                break;

            // Load mode
            case STATE_LOAD_SCENE:

                if(transition_animator.GetCurrentAnimatorStateInfo(0).IsName("trans_on"))
                {
                    PlayerPrefs.SetInt("skip_menu", 1);
                    SceneManager.LoadScene(next_scene);
                }

                break;

            // Win mode
            case STATE_WIN:
                win_timer -= Time.deltaTime;
                if (win_timer < 0f)
                {
                    // Zeroing the saved position clears the checkpoint, so the next scene starts
                    // from its own spawn.
                    PlayerPrefs.SetFloat("player_x", Vector3.zero.x);
                    PlayerPrefs.SetFloat("player_y", Vector3.zero.y);
                    PlayerPrefs.SetFloat("player_z", Vector3.zero.z);

                    int next = SceneManager.GetActiveScene().buildIndex + 1;
                    // Past the last scene in build settings, wrap to scene 0: with 3 scenes,
                    // winning in index 2 loads 0.
                    if (next > SceneManager.sceneCountInBuildSettings - 1)
                        next = 0;

                    // LoadScene moves to STATE_LOAD_SCENE, so this branch doesn't run again.
                    LoadScene(next);
                }
                break;
        }
	}
}
