/*
 * Checks the rider's movement in the Gameplay scene: walk speed, mouse turning and the look limit,
 * jumps and landing tilt, air stunts and hand switches with their score, the speed bar and game
 * over when too slow, an obstacle, and post-processing that follows speed. Most tests type
 * commands and step frames through PlayTest. They then read the Player singleton, its horse
 * transform and its camera roots directly.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Xunit;
using Object = UnityEngine.Object;

public class RunTests : PlayTest
{
    private static Transform Horse => Rider.horseTransform;
    /// <summary>
    /// Maps the tilt root's x angle from Unity's 0..360 into -180..180, so that (350 + 180) % 360 -
    /// 180 = -10 and small tilts around level never read as near 360.
    /// </summary>
    private static float Tilt() => (Rider.cameraTiltRoot.cameraTiltRoot.localEulerAngles.x + 180f) % 360f - 180f;

    [Fact]
    public void WRunsTowardWalkSpeedAndTheMouseTurnsAndTiltsTheView()
    {
        Run("click Start", "wait 0.5");
        var start = Rider.transform.position;
        Run("press w 1");
        // After w is held for 1 s the speed is about 2 and the rider has moved about 1 unit
        // straight along z. 0.4 s after release the speed has dropped to about 1.
        Assert.InRange(Rider.currentSpeed, 1.95f, 2.05f);
        Assert.InRange(Rider.transform.position.z - start.z, 0.9f, 1.1f);
        Assert.Equal(start.x, Rider.transform.position.x, 3);
        Run("wait 0.4");
        Assert.InRange(Rider.currentSpeed, 0.95f, 1.05f);
        Assert.NotEqual(0f, Camera.main.transform.parent.localPosition.y);

        // The first look leaves the rider facing about +x. The second, a large vertical move,
        // stops the pitch at maxLookAngle, which reads as 360 minus it because Unity reports
        // angles in 0..360.
        Run("look 60 0 0.25", "wait 0.5");
        Assert.InRange(Rider.transform.forward.x, 0.95f, 1.01f);
        Run("look 0 200 1", "wait 0.5");
        Assert.Equal(360f - Rider.maxLookAngle, Rider.cameraRoot.localEulerAngles.x, 2);
        Assert.True(Horse.localPosition.y > 0f);
    }

    [Fact]
    public void SpaceJumpsFromTheGroundAndDoubleJumpsComeAfterTheNextLanding()
    {
        // A jump from the ground lifts the rider above y 1.5 and tilts the camera, and the rider
        // is grounded again 1 s after the next press.
        Run("click Start", "wait 0.5", "press space", "wait 0.2");
        Assert.True(Rider.transform.position.y > 1.5f);
        Assert.NotEqual(0f, Rider.cameraTiltRoot.cameraTiltRoot.localEulerAngles.x);
        Run("press space", "wait 1");
        Assert.True(Rider.isGrounded);

        // a landing tilts the view down from the held jump tilt, without a jump back to level first (at 240 frames a second)
        Run("press space", "wait 0.2");
        float tilt = Tilt(), largestStep = 0f;
        // Tracks the largest change of Tilt between consecutive 1/240 s frames over 1.5 s. It must
        // stay between 1 and 15, so the view moves on landing without snapping.
        for (float waited = 0f; waited < 1.5f; waited += 1f / 240f)
        {
            StandIn.Step(1f / 240f);
            largestStep = Mathf.Max(largestStep, Mathf.Abs(Tilt() - tilt));
            tilt = Tilt();
        }
        Assert.True(Rider.isGrounded);
        Assert.InRange(largestStep, 1f, 15f);

        // With DoubleJumps active, a press in the air after a fresh jump keeps the rider airborne
        // 0.8 s later.
        PlayerStatus.Instance.ApplyBuffFromItem(Item(EffectType.DoubleJumps));
        Run("press space", "wait 1.3", "press space", "wait 0.5", "press space", "wait 0.8");
        Assert.False(Rider.isGrounded);
    }

    [Fact]
    public void AStuntInTheAirScoresAndOneCutShortByLandingCosts()
    {
        RunOnOpenFloor();
        float startY = Horse.localEulerAngles.y;
        // RunOnOpenFloor leaves the rider at walk speed on open ground. A short jump with a left
        // click scores 25, and the horse turns back to its starting yaw.
        Run("press space 0.05", "press lmb", "wait 1.2");
        Assert.Equal(25, Score);
        Assert.Equal(startY, Horse.localEulerAngles.y, 1);

        // A click 0.5 s into a jump is cut short by the landing and costs 10, taking 25 to 15. The
        // speed stays near 2 and the horse keeps turning until it reaches its start yaw within 0.5
        // s.
        Run("press space 0.05", "wait 0.5", "press lmb");
        Until(() => Score == 15, 1f);
        Assert.InRange(Rider.currentSpeed, 1.95f, 2.1f);
        Assert.NotEqual(startY, Horse.localEulerAngles.y, 1);
        // Gives the signed yaw gap in -180..180, so 359.95 against 0 reads as -0.05 rather than
        // 359.95.
        Until(() => Mathf.Abs((Horse.localEulerAngles.y - startY + 540f) % 360f - 180f) < 0.1f, 0.5f);
    }

    [Fact]
    public void SwitchingHandsInTheAirScoresAndOneCutShortByLandingGoesBack()
    {
        RunOnOpenFloor();
        // A right click in a jump scores 10 and leaves the horse at x -0.25.
        Run("press space 0.05", "press rmb", "wait 1.2");
        Assert.Equal(10, Score);
        Assert.Equal(-0.25f, Horse.localPosition.x, 2);

        // A switch 0.6 s into the jump, cut short by landing, scores nothing and drops the speed
        // to about 3. The horse starts toward the other side and then settles back at x -0.25.
        Run("press space 0.05", "wait 0.6", "press rmb");
        Until(() => Rider.currentSpeed < 3.5f, 1f);
        Assert.InRange(Rider.currentSpeed, 2.95f, 3.1f);
        Assert.Equal(10, Score);
        Assert.True(Horse.localPosition.x < 0.2f);
        Until(() => Mathf.Abs(Horse.localPosition.x + 0.25f) < 0.001f, 0.5f);
        Run("wait 1");
        Assert.Equal(-0.25f, Horse.localPosition.x, 2);
    }

    [Fact]
    public void SlowingDownWarnsThenEndsTheRunOnceAndEscapeDoesNotResumeIt()
    {
        var heard = Run("click Start", "press w 2.5");
        var bar = Object.FindObjectsOfType<SpeedBarUI>().Single();
        Assert.Equal(1f, bar.fillImage.fillAmount);
        Assert.Equal(Color.green, bar.fillImage.color);

        // After w is released, the fill tracks currentSpeed / currentWalk. The text changes from
        // "KEEP UP THE PACE" to "SPEED UP!" and the bar turns red, but game over is not shown yet.
        heard += Run("wait 1");
        Assert.Equal(Rider.currentSpeed / Rider.currentWalk, bar.fillImage.fillAmount, 3);
        Assert.Equal("KEEP UP THE PACE", bar.warningText.text);
        Assert.NotEqual(bar.colorOrange, bar.fillImage.color);
        heard += Run("wait 0.45");
        Assert.Equal("SPEED UP!", bar.warningText.text);
        Assert.Equal(bar.colorRed, bar.fillImage.color);
        Assert.True(GameManager.Instance.gameLost.activeSelf == false);

        // Game over comes after further slowing. Escape then leaves the pause menu hidden, time
        // stopped, the cursor shown and the music at half, and the game-over sound plays once
        // across the whole run.
        heard += Run("wait 0.6", "wait 1", "press escape");
        Assert.True(GameManager.Instance.gameLost.activeSelf);
        Assert.False(GameManager.Instance.pauseMenu.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Cursor.visible);
        Assert.Equal(0.5f, Source("Music").volume);
        Assert.Equal(1, Count(heard, "♪ SFX: game over"));
    }

    [Fact]
    public void RunningIntoTheObstacleSlowsThePlayer()
    {
        Run("click Start");
        Hold("w");
        // Even with w held, the rider stops between z 42.9 and 43.11, and its speed stays more
        // than 0.8 below walk speed.
        Until(() => Rider.transform.position.z > 42.9f, 15f);
        Run("wait 1");
        Assert.InRange(Rider.transform.position.z, 42.9f, 43.11f);
        Assert.True(Rider.currentSpeed < Rider.currentWalk - 0.8f);
    }

    [Fact]
    public void AberrationFieldOfViewAndMotionBlurFollowTheSpeed()
    {
        Run("click Start", "wait 1");
        var volume = Object.FindObjectsOfType<PostProcessingController>().Single().postProcessVolume.profile;
        volume.TryGet(out ChromaticAberration aberration);
        volume.TryGet(out MotionBlur blur);
        // Standing after 1 s, the field of view is about 50, aberration is near 0 and blur is
        // 0.05. After w is held for 3 s they reach about 80, 0.75 and 0.5.
        Assert.InRange(Camera.main.fieldOfView, 50f, 50.5f);
        Assert.InRange(aberration.intensity.value, 0f, 0.01f);
        Assert.Equal(0.05f, blur.intensity.value, 3);
        Run("press w 3");
        Assert.InRange(Camera.main.fieldOfView, 79.5f, 80f);
        Assert.InRange(aberration.intensity.value, 0.74f, 0.75f);
        Assert.Equal(0.5f, blur.intensity.value, 3);
    }
}
