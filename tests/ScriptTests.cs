/*
 * Tests single scripts on bare GameObjects, away from the scenes. Fresh resets the engine and
 * creates one object. Each test then adds a script, steps frames and checks transforms or static
 * fields.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Each script on the few objects it needs, stepped as the engine would.</summary>
public class ScriptTests
{
    static GameObject Fresh(string name)
    {
        Engine.Reset();
        return new GameObject(name);
    }

    [Fact]
    public void PulseScalesThroughItsPointsAgainAndAgain()
    {
        GameObject logo = Fresh("Logo");
        Pulse pulse = logo.AddComponent<Pulse>();
        pulse.pulsePoints = new[] { new Vector3(1, 1, 1), new Vector3(2, 2, 2), new Vector3(1, 1, 1), new Vector3(3, 3, 3) };
        // The first interval is 0, and two rounds of rising to 2, falling to 1 and rising to 3
        // show that the cycle wraps from the last point back to the first.
        pulse.pulseInterval = new[] { 0f, 0.2f, 0.2f, 0.2f };
        for (int round = 0; round < 2; round++)
        {
            Host.StepUntil(() => logo.transform.localScale.x > 1.9f, 1);
            Host.StepUntil(() => logo.transform.localScale.x < 1.05f, 1);
            Host.StepUntil(() => logo.transform.localScale.x > 2.95f, 1);
        }
    }

    [Fact]
    public void ActionsMoveToTheirDestinationOneAfterAnother()
    {
        GameObject box = Fresh("Box");
        Vector3 first = new Vector3(2, 0, 0), second = new Vector3(2, 3, 0);
        // The second move starts only after the first one ends, so y stays 0 for the first 0.5 s.
        ActionManager.Inst().AddAction(new SequenceAction(new MoveToAction(box, first, 0.5f, false), new MoveToAction(box, second, 0.5f)));
        Engine.Run(0.3f);
        Assert.Equal(0, box.transform.localPosition.y);
        // At 0.3 s of a 0.5 s move to x 2, x is between 1 and 1.5.
        Assert.InRange(box.transform.localPosition.x, 1f, 1.5f);
        Engine.Run(0.2f);
        Assert.Equal(first.x, box.transform.localPosition.x, 2);
        Assert.Equal(0, box.transform.localPosition.y);
        // The extra 0.6 s covers the second 0.5 s move with a frame to spare.
        Engine.Run(0.6f);
        Assert.True((box.transform.localPosition - second).sqrMagnitude < 0.001f);
    }

    [Fact]
    public void NewPlayerTipsOverItsCornerAndStretches()
    {
        GameObject block = Fresh("Block");
        block.transform.localScale = new Vector3(1.5f, 1, 1);
        NewPlayer p = block.AddComponent<NewPlayer>();
        Engine.Step();
        Transform pivot = block.transform.parent;
        // The pivot sits at the block's bottom-right corner: for a 1.5 by 1 block, that is about x
        // 0.75 and exactly y −0.5.
        Assert.InRange(pivot.position.x, 0.7f, 0.75f);
        Assert.Equal(-0.5f, pivot.position.y, 4);
        // While turning the pivot drifts left; at the tip it jumps right by the side that lands.
        float last = pivot.position.x;
        // Stores x on every frame until one frame's x is greater than the stored value, so last
        // holds the x from just before the jump.
        Host.StepUntil(() => { bool tipped = pivot.position.x > last; if (!tipped) { last = pivot.position.x; } return tipped; }, 2);
        // For example, last = 0.70 gives 0.70 − 0.02 + 1 = 1.68, where 1 is the block's height.
        Assert.Equal(last - 0.02f + 1f, pivot.position.x, 3);
        Assert.InRange(block.transform.eulerAngles.z, 260f, 290f);
        Engine.SetMouseButton(0, true);
        Engine.Run(0.5f);
        Assert.True(block.transform.localScale.x > 1.9f);
        Engine.SetMouseButton(0, false);
        // Holding button 1 after releasing button 0 brings the width back below 1.1 within a
        // second.
        Engine.SetMouseButton(1, true);
        Engine.Run(1);
        Assert.True(block.transform.localScale.x < 1.1f);
    }

    [Fact]
    public void FakePlayerLiftsOnSpaceAndSinksBack()
    {
        GameObject fake = Fresh("Fake");
        FakePlayer first = fake.AddComponent<FakePlayer>();
        Engine.Step();
        new GameObject("Copy").AddComponent<FakePlayer>();
        Engine.Step();
        // The copy added later must not take over Instance.
        Assert.Same(first, FakePlayer.Instance);
        Engine.PressKey(KeyCode.Space);
        Engine.Run(1);
        float lifted = fake.transform.position.y;
        Assert.True(lifted > 0.2f);
        // After lifting above 0.2, the object comes back down and settles between −0.03 and 0.
        Host.StepUntil(() => fake.transform.position.y <= 0, 10);
        Engine.Run(1);
        Assert.InRange(fake.transform.position.y, -0.03f, 0f);
    }

    [Fact]
    public void MainLaysTwelveTerrainCopiesInARow()
    {
        GameObject host = Fresh("Main");
        Main main = host.AddComponent<Main>();
        main.oneTerrain = new GameObject("Terrain");
        Engine.Step();
        // Twelve copies are laid out at x 0 through 11, one unit apart.
        Assert.Equal(Enumerable.Range(0, 12).Select(i => (float)i), main.theTerrain.Cast<GameObject>().Select(t => t.transform.position.x));
    }

    [Fact]
    public void RunnerFollowsTheObjectsX()
    {
        GameObject runner = Fresh("Runner");
        runner.AddComponent<Runner>();
        runner.transform.position = new Vector3(3.5f, 1, 0);
        Engine.Step();
        // The static distance equals the object's x after a single frame.
        Assert.Equal(3.5f, Runner.distanceTraveled);
    }
}
