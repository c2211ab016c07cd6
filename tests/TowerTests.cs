/*
 * Drives the tower game through its events and the LastBlockWin and BGHeight Model values, then
 * checks the claw, the dropped blocks, the floor count and the background pools, each test on a
 * fresh scene from SceneTest.
 */
using System.Linq;
using org.RvnTools.Core;
using SolreTec.Tower;
using UnityEngine;
using Xunit;
using static SolreTec.Examples.Scene;

public class TowerTests : SceneTest
{
    private Transform Tower => scene.Logic.HousePartsParent;

    /// <summary>
    /// Counts active children across all pools, which are the background objects currently shown.
    /// </summary>
    private int ActiveBackground() => scene.Background.Pools.Sum(p => Enumerable.Range(0, p.transform.childCount).Count(i => p.transform.GetChild(i).gameObject.activeSelf));

    // A round up to the drop, with the claw held at that angle and swinging to that side when the block leaves it.
    // The rows choose the side so that, by every branch, the block ends on the side the claw swings to.
    private HouseBlock Drop(float angle, bool toRight)
    {
        Send("AwaitingBet");
        Frames(0.5f);
        var block = scene.Claw.Block;
        Send("TowerDrop");
        // Angle and side are set after TowerDrop, overriding wherever the swing had carried the
        // claw.
        scene.Claw.transform.rotation = Quaternion.Euler(0, 0, angle);
        scene.Claw.ToRight = toRight;
        return block;
    }

    [Fact]
    public void AwaitingBetHangsABlockAndSwingsTheClawAndNearTheTopTheGoldRoof()
    {
        Send("AwaitingBet");
        var block = scene.Claw.Block;
        Assert.Same(scene.Claw.WireObj, block.transform.parent);
        // Assert.False on a Unity object uses its bool conversion, which is false when the object
        // is missing or destroyed.
        Assert.False(block.RoofObj);
        var angle = scene.Claw.transform.eulerAngles.z;
        Frames(0.5f);
        Assert.NotEqual(angle, scene.Claw.transform.eulerAngles.z);
        Assert.Equal(scene.Claw.DownPos, scene.Claw.rectTransform.anchoredPosition);

        Send("RestartGame");
        Assert.False(block);
        // At floor 8 the hung block carries the gold roof on the roof wire, and the plain wire
        // shrinks to nothing.
        Model.Set("CurrentFloor", 8);
        Send("AwaitingBet");
        Assert.True(scene.Claw.Block.RoofObj);
        Assert.Same(scene.Claw.RoofWireObj, scene.Claw.Block.transform.parent);
        Assert.Equal(Vector3.zero, scene.Claw.WireObj.localScale);
    }

    [Theory]
    [InlineData(5f, true, true, true)]
    [InlineData(5f, true, true, false)]
    [InlineData(5f, true, false, true)]
    [InlineData(5f, true, false, false)]
    [InlineData(30f, true, true, true)]
    [InlineData(30f, true, true, false)]
    [InlineData(30f, true, false, true)]
    [InlineData(30f, true, false, false)]
    [InlineData(-30f, true, true, true)]
    [InlineData(-30f, true, true, false)]
    [InlineData(-30f, true, false, true)]
    [InlineData(-30f, true, false, false)]
    [InlineData(-44f, false, true, true)]
    [InlineData(-44f, false, true, false)]
    [InlineData(-44f, false, false, true)]
    [InlineData(-44f, false, false, false)]
    public void DropEndsByTheVerdictWhetherItCameBeforeTheDropOrDuringIt(float angle, bool toRight, bool verdictFirst, bool win)
    {
        Send("RestartGame");
        var block = Drop(angle, toRight);
        if (verdictFirst) Model.Set("LastBlockWin", win);
        Frames(0.4f);
        // After 0.4 seconds the block has not landed, so a verdict sent next still arrives during
        // the drop.
        Assert.False(Model.GetBool("LastBlockLanded"));
        if (!verdictFirst) Model.Set("LastBlockWin", win);
        Frames(3);
        // The cast is true only if the block still exists: it survives a win and is destroyed on a
        // loss.
        Assert.Equal(win, (bool)block);
        Assert.Equal(toRight, block.transform.position.x > 0);
        Assert.Equal(win ? 1 : 0, Model.GetInt("CurrentFloor"));
    }

    [Fact]
    public void AVerdictAfterLandingSettlesAFloorOrCrumblesTheTower()
    {
        Send("RestartGame");
        Drop(0, true);
        Model.Set("LastBlockWin", true);
        Frames(2);
        Drop(0, true);
        Frames(1);
        Assert.True(Model.GetBool("LastBlockLanded"));
        Model.Set("LastBlockWin", false);
        Frames(2);
        Assert.Equal(0, Tower.childCount);

        Drop(0, true);
        Frames(1);
        Model.Set("LastBlockWin", true);
        Frames(0.1f);
        // The floor counts up to 2 here despite the crumble, and BGHeight reads 200.
        Assert.Equal(2, Model.GetInt("CurrentFloor"));
        Assert.Equal(200f, Model.GetFloat("BGHeight"));
    }

    [Fact]
    public void TakeMoneyRaisesTheClaw()
    {
        Send("RestartGame");
        Send("AwaitingBet");
        Frames(0.5f);
        Send("TakeMoney");
        Frames(0.3f);
        // Within 0.3 seconds of TakeMoney the claw reaches its raised position.
        Assert.Equal(scene.Claw.UpPos, scene.Claw.rectTransform.anchoredPosition);
    }

    [Fact]
    public void BackgroundSpawnsBetweenItsHeightsAndReusesPooledObjects()
    {
        // Keeping a single pool lets its childCount below measure reuse.
        scene.Background.Pools = scene.Background.Pools.Take(1).ToArray();
        var pool = scene.Background.Pools[0].transform;
        Model.Set("BGHeight", 100f);
        Frames(0.5f);
        // Right after the scene is built, setting BGHeight spawns nothing; after RestartGame the
        // same value does.
        Assert.Equal(0, ActiveBackground());

        Send("RestartGame");
        Model.Set("BGHeight", 100f);
        Frames(0.5f);
        var spawned = ActiveBackground();
        Assert.True(spawned > 0);
        Send("RestartGame");
        Assert.Equal(0, ActiveBackground());
        Model.Set("BGHeight", 100f);
        Frames(0.5f);
        // The same number of children after respawning shows the pool reused its objects rather
        // than adding new ones.
        Assert.Equal(spawned, pool.childCount);

        var drifting = pool.GetChild(0).GetComponent<BGScrollObjectT>();
        // An object pushed at 5000 units a second is deactivated within 0.5 seconds.
        drifting.SelfSpeed = new Vector2(5000, 0);
        Frames(0.5f);
        Assert.False(drifting.gameObject.activeSelf);

        Send("RestartGame");
        // At a height of 2000 no background objects are shown.
        Model.Set("BGHeight", 2000f);
        Frames(0.5f);
        Assert.Equal(0, ActiveBackground());
    }
}
