/*
 * Checks the MainMenu buttons through typed click commands. Start loads the Gameplay scene behind
 * a loading bar and keeps the same AudioManager. About fades a panel in even while time is stopped
 * and closes it again. Exit quits. The screen and sound lines returned by Run are searched for
 * expected text.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class MenuTests : PlayTest
{
    [Fact]
    public void StartShowsTheLoadingBarAndLoadsGameplayWithTheMenusAudio()
    {
        var menuAudio = AudioManager.Instance;
        var shown = Run("click Start");

        Assert.Contains("♪ SFX: click", shown);
        Assert.Contains("loading panel (bar 0.30)", shown);
        Assert.Contains("loading panel (bar 0.90)", shown);
        Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);
        Assert.Same(menuAudio, Object.FindObjectsOfType<AudioManager>().Single());
    }

    [Fact]
    public void AboutFadesInOnUnscaledTimeAndClosesOnBackOrAnyClick()
    {
        var mainMenu = Object.FindObjectsOfType<MainMenu>().Single();
        // With timeScale at 0 the panel still reaches an alpha between 0.4 and 0.5 within 0.2 s,
        // so its fade must use unscaled time.
        Time.timeScale = 0f;
        Run("click About", "wait 0.2");
        var about = Object.FindObjectsOfType<CanvasGroup>().Single();
        Assert.False(mainMenu.menu.activeSelf);
        Assert.InRange(about.alpha, 0.4f, 0.5f);

        // About again while the panel is open does nothing
        Assert.Equal(0, Count(Run("wait 0.4"), "♪"));
        mainMenu.OnAboutButtonClick();
        Assert.Equal(1f, about.alpha);
        Assert.Equal(0, Count(Run("wait 0.1"), "♪"));

        // Back fades the panel out the same way, then hides it and shows the menu again.
        Run("click Back", "wait 0.2");
        Assert.InRange(about.alpha, 0.5f, 0.6f);
        Run("wait 0.4");
        Assert.False(about.gameObject.activeSelf);
        Assert.True(mainMenu.menu.activeSelf);

        // A left mouse press while the panel is open closes it, just as Back does.
        Run("click About", "wait 0.6", "press lmb", "wait 0.6");
        Assert.False(about.gameObject.activeSelf);
        Assert.True(mainMenu.menu.activeSelf);
    }

    [Fact]
    public void ExitClicksAndQuits()
    {
        Assert.Contains("♪ SFX: click", Run("click Exit"));
        Assert.True(StandIn.Quit);
    }
}
