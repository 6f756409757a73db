/*
 * Scene controller for pause, resume, restart, return to menu and game over. The Pause action
 * toggles the pause state. Pausing and game over set timeScale to 0, free and show the cursor,
 * disable the Gameplay action map, show the matching panel and tell AudioManager to lower the
 * music; resume and restart undo these steps. A coroutine checks every 2 seconds and moves
 * playerTrans back to safePosition if it has fallen below y = -50.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance;
    [Header("UI References")]
    public GameObject pauseMenu;

    public bool isPaused = false;
    /// <summary>
    /// Input actions object created in Awake; OnEnable enables it and hooks the Pause action.
    /// </summary>
    private PlayerInput controls;
    public Player player;
    [SerializeField] TextMeshProUGUI resumeText, restartText, menuText;

    public GameObject gameLost;
    [SerializeField] private Transform playerTrans;
    private bool gameIsLost = false;
    /// <summary>
    /// Where the fall check puts the player back.
    /// </summary>
    [SerializeField] private Vector3 safePosition = new Vector3(-39f,1f,12f);

    private void Awake()
    {
        if (Instance == null) { Instance = this; }
        else { Destroy(gameObject); }
        controls = new PlayerInput();
    }

    private void OnEnable()
    {
        controls.Enable();
        // OnDisable removes this handler before disabling, so a disabled manager no longer reacts
        // to the pause key.
        controls.Pause.Pause.performed += OnPause;
    }

    private void OnDisable()
    {
        controls.Pause.Pause.performed -= OnPause;
        controls.Disable();
    }

    private void Start()
    {
        gameLost.SetActive(false);
        StartCoroutine(CheckPlayerPositionRoutine());
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        isPaused = false;
        // timeScale is global and carries across scene loads, so it is reset here after a pause or
        // game over left it at 0.
        Time.timeScale = 1f;
        controls.Gameplay.Enable();
    }

    IEnumerator CheckPlayerPositionRoutine()
    {
        while (true)
        {
            // Checks the player reference but moves playerTrans, so both serialized fields must be
            // assigned.
            if(player != null)
            {
                if(playerTrans.position.y < -50f)
                {
                    playerTrans.position = safePosition;
                }
            }
            // Scaled WaitForSeconds, so the fall check is suspended while the game is paused or
            // over.
            yield return new WaitForSeconds(2f);
        }

    }


    private void OnPause(InputAction.CallbackContext ctx)
    {
        // Once the game is lost, the pause key is ignored so the pause menu cannot replace the
        // game-over screen.
        if (gameIsLost) return;
        AudioManager.Instance.UIClick();
        if (isPaused) ResumeGame();
        else PauseGame();
    }

    public void PauseGame()
    {
        isPaused = true;
        if (AudioManager.Instance != null)
            AudioManager.Instance.SetPausedOrGameOver(true);
        AudioManager.Instance.UIClick();
        // Freezes everything that depends on scaled time, including AudioManager's ambience timer
        // and fades.
        Time.timeScale = 0f;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        controls.Gameplay.Disable();

            if (pauseMenu)
            pauseMenu.SetActive(true);

        player.ResetLook();
    }

    public void ResumeGame()
    {
        AudioManager.Instance.UIClick();
        if (AudioManager.Instance != null)
            AudioManager.Instance.SetPausedOrGameOver(false);
        isPaused = false;
        Time.timeScale = 1f;
        controls.Gameplay.Enable();
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        if (pauseMenu)
            pauseMenu.SetActive(false);
    }
    public void GoMenu()
    {
        AudioManager.Instance.UIClick();
        AudioManager.Instance.SetPausedOrGameOver(false);
        Time.timeScale = 1f;
        isPaused = false;
        controls.Gameplay.Enable();
        // The cursor is left free and visible for the menu scene.
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        pauseMenu.SetActive(false);
        // Loads by name, so the scene must be called "MainMenu" and be in the build list.
        SceneManager.LoadScene("MainMenu");
    }

    public void RestartLevel()
    {
        // AudioManager survives scene loads, so its sounds have to be stopped by hand before the
        // reload.
        AudioManager.Instance.StopAllSounds();
        AudioManager.Instance.UIClick();
        AudioManager.Instance.SetPausedOrGameOver(false);
        Time.timeScale = 1f;
        isPaused = false;
        controls.Gameplay.Enable();
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        // Reloads the active scene by build index, which creates a fresh GameManager with
        // gameIsLost false.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void GameOver()
    {
        // Only the first call has any effect; later calls return at once.
        if (gameIsLost) return;
        if (AudioManager.Instance != null)
            AudioManager.Instance.SetPausedOrGameOver(true);
        AudioManager.Instance.PlayGameOverSound();
        gameLost.SetActive(true);
        // Stays true for the life of this object, which also blocks the pause toggle.
        gameIsLost = true;
        Time.timeScale = 0f;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        controls.Gameplay.Disable();
        player.ResetLook();    
    }
}
