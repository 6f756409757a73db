/*
 * Drives the Gameplay scene through PlayTest's typed commands and frame stepping to check
 * checkpoint laps, the score combo, world pickups and buffs. Each test starts from the fresh boot
 * that the PlayTest constructor does. It clicks Start, then either holds w and steps frames with
 * Until, or calls ScoreManager and PlayerStatus directly. Checkpoint state is read from the single
 * CheckpointManager in the scene and from the material name on each checkpoint's first mesh part,
 * which the tests expect to be "glow" or "disabled".
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class LapAndPickupTests : PlayTest
{
    /// <summary>
    /// Single() fails the test if the scene holds no CheckpointManager or more than one, so every
    /// read also checks that exactly one exists.
    /// </summary>
    private static CheckpointManager Checkpoints => Object.FindObjectsOfType<CheckpointManager>().Single();
    /// <summary>
    /// Gives one name per checkpoint, in list order, taken from the first mesh part's material.
    /// </summary>
    private static string[] Glow => Checkpoints.checkpoints.Select(c => c.meshParts[0].material.name).ToArray();

    [Fact]
    public void CheckpointsInOrderCountGlowAndFinishALapThenAWrongOneWarns()
    {
        Run("click Start", "wait 0.1");
        Assert.Equal(new[] { "glow", "disabled", "disabled" }, Glow);
        Hold("w");
        // A score of 1 marks the first checkpoint as passed. Until fails the test if that does not
        // happen within 3 s of running.
        Until(() => Score == 1, 3f);
        Assert.Equal("Checkpoint 2 / 3", Checkpoints.checkpointCounterText.text);
        Assert.Equal(new[] { "disabled", "glow", "disabled" }, Glow);

        // With looping laps, ending the lap shows the warning, puts the counter back to 1 / 3 and
        // makes the first checkpoint glow again.
        Until(() => Checkpoints.checkpointWarningText.gameObject.activeSelf, 4f);
        Assert.Equal("ROUND FINISHED, NEXT ROUND BEGINS", Checkpoints.checkpointWarningText.text);
        Assert.Equal("Checkpoint 1 / 3", Checkpoints.checkpointCounterText.text);
        Assert.Equal(new[] { "glow", "disabled", "disabled" }, Glow);
        Assert.True(Score > 50);

        // back through the last one, which is not the next
        Run("look 60 0 0.5", "wait 1.5");
        // Passing the last checkpoint out of order shows the warning naming checkpoint 1 and sets
        // the rider's walk speed to 4.5.
        Assert.Equal("WRONG CHECKPOINT, GO BACK TO 1!", Checkpoints.checkpointWarningText.text);
        Assert.Equal(4.5f, Rider.currentWalk);
    }

    [Fact]
    public void WithoutLoopLapsTheLapEndsAndCountingStops()
    {
        Run("click Start");
        // This is set after Start, once the scene's CheckpointManager exists. With loopLaps off,
        // the lap ends with no checkpoint left glowing.
        Checkpoints.loopLaps = false;
        Hold("w");
        Until(() => Checkpoints.checkpointWarningText.gameObject.activeSelf, 6f);
        Assert.Equal("YAY", Checkpoints.checkpointWarningText.text);
        Assert.Equal(new[] { "disabled", "disabled", "disabled" }, Glow);

        // The score is kept so the test can show that later passes add nothing and leave the
        // counter at 3 / 3.
        int score = Score;
        Run("look 60 0 0.5", "wait 3");
        Assert.Equal(score, Score);
        Assert.Equal("Checkpoint 3 / 3", Checkpoints.checkpointCounterText.text);
    }

    [Fact]
    public void ScoresInsideTheComboWindowMultiplyAndLossesFloorAtZero()
    {
        Run("click Start", "wait 0.5");
        var score = ScoreManager.Instance;
        score.AddScore(10);
        Assert.Equal(score.flashColor, score.scoreText.color);
        // The second add comes 1.9 s after the first and the third 0.25 s after that, both inside
        // the combo window. They count 10 × 2 and 10 × 3, so the total is 10 + 20 + 30 = 60.
        Run("wait 1.9");
        score.AddScore(10);
        Run("wait 0.25");
        score.AddScore(10);
        Assert.Equal(10 + 20 + 30, Score);
        Assert.Equal("60", score.scoreText.text);

        // After 2.5 s with no score the flash colour is gone and the multiplier is back to 1:
        // adding 10 gives 70. Adding 0 and -5 leaves the score at 70.
        Run("wait 2.5");
        Assert.NotEqual(score.flashColor, score.scoreText.color);
        score.AddScore(10);
        score.AddScore(0);
        score.AddScore(-5);
        Assert.Equal(70, Score);

        // Subtracting more than the score gives 0, not a negative value, and turns the text red.
        // ResetScore then shows "0" again after the extra 10.
        score.SubtractScore(100);
        Assert.Equal(0, Score);
        Assert.Equal(Color.red, score.scoreText.color);
        score.AddScore(10);
        score.ResetScore();
        Assert.Equal("0", score.scoreText.text);
    }

    [Fact]
    public void APickupAppliesItsItemDisappearsAndRespawnsButOneWithoutAnItemStays()
    {
        Run("click Start", "wait 0.1");
        var waypoints = Object.FindObjectsOfType<WaypointManager>().Single();
        // A respawn delay of 1 s lets the respawn be timed below. Clearing the second item's
        // itemData checks that such an item is never picked up.
        waypoints.respawnDelay = 1f;
        var first = waypoints.waypoints[0].currentItem;
        var second = waypoints.waypoints[1].currentItem;
        second.itemData = null;
        Assert.True(first.transform.forward.x > 0.01f);

        Hold("w");
        Until(() => waypoints.waypoints[0].currentItem == null, 10f);
        // A score item adds 20. Any other item must leave exactly one active buff whose id is the
        // item's itemID.
        if (first.isScore) Assert.Equal(20, Score);
        else Assert.Equal(first.itemData.itemID, PlayerStatus.Instance.GetActiveBuffs().Single().id);
        Run("wait 0.1");
        // A destroyed UnityEngine.Object converts to false, so this asserts the picked-up item is
        // gone 0.1 s later.
        Assert.False(first);

        // Until returns the seconds it stepped, so the new item must appear between 0.8 s and 1 s
        // after the pickup.
        Assert.InRange(Until(() => waypoints.waypoints[0].currentItem != null, 1f), 0.8f, 1f);
        // After running on past z 39, the item without itemData must still exist and still be the
        // second waypoint's current item.
        Until(() => Rider.transform.position.z > 39f, 2f);
        Assert.True(second);
        Assert.Same(second, waypoints.waypoints[1].currentItem);
    }

    [Fact]
    public void BuffsStackOrRefreshChangeTheStatsShowInTheHudAndExpire()
    {
        Run("click Start", "wait 0.5");
        var status = PlayerStatus.Instance;
        var speedUp = Item(EffectType.SpeedUp);
        // Four SpeedUp pickups merge into one buff with stackCount 4, whose time is set to
        // maxBuffDuration.
        for (int i = 0; i < 4; i++) status.ApplyBuffFromItem(speedUp);
        var buff = status.GetActiveBuffs().Single();
        Assert.Equal(4, buff.stackCount);
        Assert.Equal(speedUp.maxBuffDuration, buff.timeLeft);
        Run("wait 0.1");
        // After one step, the stacked speed buff raises the rider's walk speed to 8.
        Assert.Equal(8f, Rider.currentWalk);
        // The HUD shows one slot per active buff, with "x" and the stack count and the item's buff
        // icon.
        var slot = Object.FindObjectsOfType<BuffSlot>().Single();
        Assert.Equal("x4", slot.buffStack.text);
        Assert.Same(speedUp.buffIcon, slot.buff_Icon.sprite);

        var shield = Item(EffectType.Shield);
        status.ApplyBuffFromItem(shield);
        Run("wait 3");
        // A second Shield 3 s later resets timeLeft to buffDuration and keeps stackCount at 1,
        // unlike SpeedUp, which stacks.
        status.ApplyBuffFromItem(shield);
        Assert.Equal(shield.buffDuration, status.GetActiveBuffs()[1].timeLeft);
        Assert.Equal(1, status.GetActiveBuffs()[1].stackCount);
        Assert.True(status.hasShield);
        Assert.Equal(2, Object.FindObjectsOfType<BuffSlot>().Length);

        // An item whose effect is None adds no buff.
        status.ApplyBuffFromItem(Item(EffectType.None));
        Assert.Equal(2, status.GetActiveBuffs().Count);
        // The refreshed shield runs out within these 8.1 s. The speed buff remains, and its slot
        // is the only one left.
        Run("wait 8.1");
        Assert.False(status.hasShield);
        Assert.Equal(speedUp.itemID, status.GetActiveBuffs().Single().id);
        Assert.Equal("x4", Object.FindObjectsOfType<BuffSlot>().Single().buffStack.text);

        // 4 s more and the speed buff expires too, which removes its slot.
        Run("wait 4");
        Assert.Empty(status.GetActiveBuffs());
        Assert.Empty(Object.FindObjectsOfType<BuffSlot>());
        // Five SpeedDown pickups bring currentSpeed to exactly 0, so the test expects it not to go
        // negative.
        for (int i = 0; i < 5; i++) status.ApplyBuffFromItem(Item(EffectType.SpeedDown));
        Assert.Equal(0f, status.currentSpeed);
    }
}
