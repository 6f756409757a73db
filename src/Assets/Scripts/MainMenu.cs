/*
 * Drives the main menu: starting the gameplay scene behind a loading screen with a progress bar,
 * quitting, and an about panel that fades in and out. Opening the panel hides the menu and sets
 * mainMenuLocked. While it is locked, the about button is ignored and a BasicClick from the Menu
 * input actions fades the panel out. The fade-out coroutine brings back the menu and clears the
 * lock only after the fade ends. All fades run on unscaled time.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;

public class MainMenu : MonoBehaviour
{
    public GameObject menu;
    public GameObject loadingInterface;
    public Image loadingProgressBar;
    /// <summary>
    /// Holds the async operations that LoadingScreen reports on; StartGame appends the Gameplay
    /// load to it.
    /// </summary>
    private List<AsyncOperation> scenesToLoad = new List<AsyncOperation>();
    
    [SerializeField]
    private float fadeDuration = 0.5f;

    [SerializeField]
    private Image aboutImage;

    // podmenu

    [SerializeField]
    private GameObject aboutPanel;

    [SerializeField]
    private CanvasGroup aboutCanvasGroup;

    // lock, aby nešlo navíc klikat v menu při otevřeném podmenu

    private bool mainMenuLocked = false;

    // reference na systém vstupů

    private PlayerInput controls;

    // provedení až na začátku, aby všchno fungovalo naplno od zapnutí
    private void Awake()
    {
        // Created in Awake so it already exists when OnEnable enables it, which runs right after
        // Awake.
        controls = new PlayerInput();

        controls.Menu.BasicClick.performed += ctx =>
        {
            // Clicks while no about panel is open do nothing here; the menu buttons handle those.
            if (mainMenuLocked)
            {
                // když je zamknuto, tak se klidně zavře jen otevřené podmenu
                CloseAbout();
                ShowMenu();
            }

        };
    }

    // PODMENU - EVENTY
    private void Start()
    {
        // Only the menu starts visible, and the about panel starts fully transparent so the first
        // fade-in begins from zero.
        loadingInterface.SetActive(false);
        aboutPanel.SetActive(false);
        aboutCanvasGroup.alpha = 0f;
    }

    public void StartGame()
    {

        ShowLoadingScreen();

        // LoadSceneAsync with only a scene name loads in single mode, which replaces the current
        // scene once it is done.
        scenesToLoad.Add(SceneManager.LoadSceneAsync("Gameplay"));

        StartCoroutine(LoadingScreen());

        AudioManager.Instance.UIClick();
    }

    public void HideMenu()
    {
        menu.SetActive(false);
    }

    public void ShowMenu()
    {
        menu.SetActive(true);
    }

    public void ShowLoadingScreen()
    {
        loadingInterface.SetActive(true);
    }

    /// <summary>
    /// Walks the operations in order, waiting one frame at a time until each isDone, and writes a
    /// fill amount divided by the number of operations to the bar.
    /// </summary>
    private IEnumerator LoadingScreen()
    {
        float totalProgress = 0;

        for (int i = 0; i < scenesToLoad.Count; i++)
        {
            while (!scenesToLoad[i].isDone)
            {
                totalProgress += scenesToLoad[i].progress;

                loadingProgressBar.fillAmount = totalProgress / scenesToLoad.Count;

                yield return null;
            }
        }
    }

    public void ExitGame()
    {
        AudioManager.Instance.UIClick();
        Application.Quit();
    }

    // Podmenu
    public void OnAboutButtonClick()
    {
        if (mainMenuLocked) // pokud je hlavní menu zamknuté, podmenu se neotevře
            return;

        AudioManager.Instance.UIClick();

        HideMenu();
        // The lock is set before the fade starts, so a second about click during the fade-in
        // returns early.
        mainMenuLocked = true;
        aboutPanel.SetActive(true);

        // fade in
        StartCoroutine(FadeCanvasGroup(aboutCanvasGroup, 0f, 1f, fadeDuration));
    }

    private void OnEnable()
    {
        controls.Enable();
    }

    private void OnDisable()
    {
        controls.Disable();
    }

    /// <summary>
    /// Returns at once; the coroutine restores the panel, the menu and the lock after the fade.
    /// </summary>
    private void CloseAbout()
    {
        // fade out panel
        StartCoroutine(FadeOutAndDisable(aboutCanvasGroup, aboutPanel));
    }

    public void OnOptionsBackButtonClick()
    {
        CloseAbout();

    }

    // carotyny fadu
    private IEnumerator FadeOutAndDisable(CanvasGroup group, GameObject panel)
    {
        // Waits for the nested fade to finish before deactivating, so the fade-out is visible.
        yield return FadeCanvasGroup(group, 1f, 0f, fadeDuration);
        panel.SetActive(false);
        ShowMenu();
        mainMenuLocked = false;
    }

    /// <summary>
    /// Linear alpha fade from start to end. If duration is zero or negative the loop is skipped and
    /// alpha jumps straight to end. Example: with a duration of 0.5 and 0.02 s frames, alpha moves
    /// by 0.04 per frame.
    /// </summary>
    private IEnumerator FadeCanvasGroup(CanvasGroup group, float start, float end, float duration)
    {
        float elapsed = 0f;
        group.alpha = start;

        while (elapsed < duration)
        {
            elapsed += Time.unscaledDeltaTime; // aby i při zapauzování hry fungoval fade
            group.alpha = Mathf.Lerp(start, end, elapsed / duration);
            yield return null;
        }

        group.alpha = end;
    }

}
