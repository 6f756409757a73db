/*
 * Covers the escape pause menu and how it affects time scale, cursor lock and music volume, then
 * falling off the floor, then AudioManager's music, ambience, fades and sound effects. The pause
 * and fall checks drive the game with typed commands. The audio test calls AudioManager directly
 * and reads sources by name or the "♪" lines printed when a sound starts.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class PauseAndAudioTests : PlayTest
{
    [Fact]
    public void EscapePausesAndResumesAndRestartAndMenuBringTheMusicBack()
    {
        Run("click Start", "press w 2.5");
        Assert.True(Score > 0);

        Assert.Contains("pause menu shown", Run("press escape"));
        // Pausing stops time, frees the cursor and halves the music volume. Escaping again
        // restores all three.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.Equal(0.5f, Source("Music").volume);
        Assert.Contains("pause menu hidden", Run("press escape"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.Equal(1f, Source("Music").volume);

        Run("press escape", "click Restart");
        Assert.Equal(0, Score);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(1f, Source("Music").volume);
        // 26 s after Restart a new music track must start, so music keeps cycling after a restart
        // and after a return to the menu.
        Assert.Contains("♪ Music:", Run("wait 26"));

        Run("press escape", "click Menu");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(1f, Source("Music").volume);
        Assert.Contains("♪ Music:", Run("wait 26"));
    }

    [Fact]
    public void FallingOffTheFloorPutsThePlayerBackAtTheSafePosition()
    {
        Run("click Start", "wait 0.5", "look 60 0 0.25");
        Hold("w");
        // The rider runs off the open floor and drops below y -50. Within 2.1 s it must be back
        // within 1 unit of (-39, 1, 12).
        Until(() => Rider.transform.position.y < -50f, 10f);
        Until(() => Vector3.Distance(Rider.transform.position, new Vector3(-39f, 1f, 12f)) < 1f, 2.1f);
    }

    [Fact]
    public void MusicAmbienceFadesAndEffectsPlayAsAudioManagerIsCalled()
    {
        var audio = AudioManager.Instance;
        Assert.True(Source("Music").isPlaying);

        // no new track while paused or lost; ambience comes every 15-40 s
        audio.SetPausedOrGameOver(true);
        var heard = Run("wait 40");
        Assert.DoesNotContain("♪ Music:", heard);
        Assert.Contains("♪ Ambience:", heard);
        audio.SetPausedOrGameOver(false);
        // Clearing the flag starts a track again within 0.1 s.
        Assert.Contains("♪ Music:", Run("wait 0.1"));

        var wind = new AudioClip { name = "storm", length = 3f };
        // FadeIn plays the clip on the source named "Ambience 2", which is near half volume
        // halfway through the 1 s fade and full after it.
        audio.FadeIn(wind, 1f);
        var ambienceTwo = Source("Ambience 2");
        Run("wait 0.5");
        Assert.InRange(ambienceTwo.volume, 0.4f, 0.6f);
        Run("wait 5");
        Assert.True(ambienceTwo.isPlaying);
        Assert.Equal(1f, ambienceTwo.volume);
        // A 0.5 s FadeOut ends with the source stopped.
        audio.FadeOut(0.5f);
        Run("wait 0.6");
        Assert.False(ambienceTwo.isPlaying);

        // These are the sources on the AudioManager's own object. After SlowWalk and then
        // FastWalk, only the second one plays, and StopAllSounds silences them and SFX.
        var walk = Object.FindObjectsOfType<AudioSource>().Where(s => s.gameObject == audio.gameObject).ToArray();
        audio.SlowWalk(true);
        audio.FastWalk(true);
        Assert.False(walk[0].isPlaying);
        Assert.True(walk[1].isPlaying);
        audio.UIWarning();
        audio.StopAllSounds();
        Assert.False(walk.Any(s => s.isPlaying) || Source("SFX").isPlaying);

        // During captures only what these calls print: four SFX lines in call order, and nothing
        // from the empty click list or the null start clip.
        var heardNow = During(() =>
        {
            audio.UIStartMenu();
            audio.GameLost();
            audio.PlayGameOverSound();
            audio.SlowWalk();

            // an empty clip list and a missing clip play nothing
            audio.uiClickClips = new List<AudioClip>();
            audio.UIClick();
            audio.uiStartClip = null;
            audio.UIStartMenu();
        });
        Assert.Equal("♪ SFX: start menu\n♪ SFX: game lost\n♪ SFX: game over\n♪ SFX: slow step\n", heardNow);
    }
}
