/*
 * Drives clips through typed commands: touches spawn, move and release them, fur commands mark
 * contact, and waits advance time so handovers and timeouts play out. Touch coordinates are screen
 * pixels with the centre at 540, 960, so a pixel offset divided by 192 gives the world x the
 * assertions check. Heads gathers every ClipHead in the scene, so its count shows what a command
 * created or removed. Mode switches go through set and call commands on ClipControl before the
 * touches that should see them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ClipTests : GameTest
{
    // 1 world unit is 192 pixels on the scene's 1920-pixel-high screen.
    [Fact]
    public void AFingerSpawnsMovesAndReleasesAClip()
    {
        Do("touch 1 began 540 960");
        var clip = Clips.ClipHeads.Single();
        Assert.Equal(1, clip.LinkedTouchId);
        Assert.Equal(0f, clip.transform.position.x);

        Do("touch 1 moved 732 960");
        // Moving 192 pixels right of centre, 732 - 540, is one world unit.
        Assert.Equal(1f, clip.transform.position.x, 3);

        Do("touch 1 ended 732 960");
        Assert.Empty(Heads);
    }

    [Fact]
    public void TheClipScaleFollowsTheScreenSizeInInches()
    {
        // 1080 x 1920 at 440 dpi: 6.82 inches together.
        Do("touch 1 began 540 960");
        // The inches add up as 1080 / 440 + 1920 / 440 ≈ 6.82, giving 1.25 - 0.5 × √(1.14 / 5.68)
        // ≈ 1.03.
        Assert.Equal(1.25f - 0.5f * Mathf.Sqrt((6.8182f - 5.68f) / 5.68f), Heads[0].transform.localScale.x, 3);

        // At 60 dpi the sum is 18 + 32 = 50 inches, which takes the formula below zero, so 0.25 is
        // the smallest scale the test expects.
        Screen.dpi = 60f;
        Do("touch 2 began 540 960");
        Assert.Equal(0.25f, Heads.Last().transform.localScale.x, 3);
    }

    [Fact]
    public void AClipReleasedOnTheFurHandsOverToTheNearestClipInReach()
    {
        Do("touch 1 began 540 960");
        Do("fur 1 on");
        // Clip 2 sits at (780 - 540) / 192 = 1.25 units and clip 3 at 2.4 units, both to the right
        // of clip 1.
        Do("touch 2 began 780 960");
        Do("fur 2 on");
        Do("touch 3 began 1000 960");
        Do("fur 3 on");

        // 1.25 units from clip 2, within 1.3 collider widths of about 1.03.
        Do("touch 1 ended 540 960");
        var first = Clips.ClipHeads.First(h => h.LinkedTouchId == 1);
        Assert.True(first.StartedDestroy);
        // Moving the receiver right lets the wait show the released clip drifting off its starting
        // x of 0 toward it.
        Do("touch 2 moved 800 960");
        Do("wait 0.1");
        Assert.True(first.transform.position.x > 0.05f);

        // A new finger within 1.1 widths takes it back.
        Do("touch 4 began 560 960");
        Assert.False(first.StartedDestroy);
        // The finger at 560 is about 0.1 units away, so it takes the clip back instead of spawning
        // one, leaving three heads.
        Assert.Equal(4, first.LinkedTouchId);
        Assert.Equal(3, Heads.Length);
    }

    [Fact]
    public void HandoverReachRules()
    {
        // Out of 1.3 widths: destroyed.
        Do("touch 1 began 540 960");
        Do("fur 1 on");
        // At 810 the gap is 1.41 units, past 1.3 × 1.03 ≈ 1.34.
        Do("touch 2 began 810 960");
        Do("fur 2 on");
        Do("touch 1 ended 540 960");
        Assert.Single(Heads);

        // A clip off the fur is destroyed, with a candidate in reach.
        Do("touch 3 began 700 960");
        // Finger 3 at 700 is 0.57 units from clip 2 but never touched the fur.
        Do("touch 3 ended 700 960");
        Assert.Single(Heads);

        // Between 1.1 and 1.3 widths a new finger spawns a new clip and cancels the handover.
        Do("touch 4 began 600 960");
        Do("fur 4 on");
        Do("touch 4 ended 600 960");
        Assert.True(Heads.First(h => h.LinkedTouchId == 4).StartedDestroy);
        // Clip 4 at 0.31 is 1.09 units from clip 2, so it hands over; finger 5 at about -0.89
        // lands roughly 1.2 units, some 1.17 widths, from it, so clip 4 goes and only clips 2 and
        // 5 stay.
        Do("touch 5 began 370 960");
        Do("wait 0.1");
        Assert.Equal(new[] { 2, 5 }, Heads.Select(h => h.LinkedTouchId).OrderBy(i => i));
    }

    [Fact]
    public void AHandoverEndsWhenTheReceiverGoesOrAfterTenSeconds()
    {
        Do("touch 1 began 540 960");
        Do("fur 1 on");
        Do("touch 2 began 700 960");
        Do("fur 2 on");
        Do("touch 1 ended 540 960");
        // The handover to clip 2, 0.83 units away, is still running at 9.9 seconds and over by
        // 10.1.
        Do("wait 9.9");
        Assert.Equal(2, Heads.Length);
        Do("wait 0.2");
        Assert.Single(Heads);

        Do("touch 3 began 540 960");
        Do("fur 3 on");
        Do("touch 3 ended 540 960");
        // Taking clip 2 off the fur ends clip 3's handover, so clip 3 is gone within 0.1 seconds
        // rather than after ten.
        Do("fur 2 off");
        Do("wait 0.1");
        Assert.Single(Heads);
    }

    [Fact]
    public void AClipCountsFurContactsPinsItsTailAndTracksItsVelocity()
    {
        Do("touch 1 began 540 960");
        var clip = Heads[0];
        Do("fur 1 on");
        // Contacts are counted: two ons and one off still leave the clip on the fur.
        Do("fur 1 on");
        Do("fur 1 off");
        Assert.True(clip.IsTouchingFur);
        Do("fur 1 off");
        Assert.False(clip.IsTouchingFur);

        var tail = clip.FollowTransforms[0];
        Assert.NotSame(Clips.ClipHeadPrefab.FollowTransforms[0], tail);
        var pinned = tail.position;
        tail.position = new Vector3(5f, 5f, 0f);
        // The tail is the instance's own copy, and one frame puts it back at its pinned position.
        Engine.Frame();
        Assert.Equal(pinned.x, tail.position.x);

        Do("touch 1 moved 732 960");
        Engine.Frame();
        // One unit moved within one frame reads as 60 units per second, so a frame here lasts 1/60
        // second.
        Assert.Equal(60f, clip.Veloctiy.x, 0);
    }

    [Fact]
    public void ShaverModeSpawnsTheShaverThenItsPlug()
    {
        Do("set ClipControl ShaverMode true");
        // With shaver mode on, the first finger spawns the shaver, the second its plug, and a
        // third adds nothing.
        Do("touch 1 began 540 960");
        Do("touch 2 began 700 960");
        Do("touch 3 began 100 960");
        var shaver = Object.FindObjectOfType<ShaverLogic>();
        var plug = Object.FindObjectOfType<ShaverPlug>();
        Assert.Same(plug, shaver.ShaverPlug);
        Assert.Equal(2, Heads.Length);

        Do("touch 2 moved 892 960");
        // (892 - 540) / 192 ≈ 1.83; once charging, the plug stays put when its finger moves.
        Assert.Equal(1.83f, plug.transform.position.x, 2);
        Do("set ShaverPlug Charging true");
        Do("touch 2 moved 540 960");
        Assert.Equal(1.83f, plug.transform.position.x, 2);
    }

    [Fact]
    public void StressModeSpawnsOnePumpHoldingTheAnger()
    {
        Do("call ClipControl StartStressed AngerLogic");
        Do("touch 1 began 540 960");
        // While stressed the second finger spawns nothing: one pump, which also carries the
        // ClipHead.
        Do("touch 2 began 700 960");
        var pump = Object.FindObjectOfType<StressPumpParent>();
        Assert.Same(Object.FindObjectOfType<AngerLogic>(), pump.StressedPump.AngerLogic);
        Assert.Same(pump.GetComponent<ClipHead>(), pump.Cliphead);
        Assert.Single(Heads);

        Do("call ClipControl EndStressed");
        Do("touch 3 began 100 960");
        Assert.Equal("ClipHead(Clone)", Heads.Last().name);
    }

    [Fact]
    public void ControllerButtonsSpawnBigClipsThatTouchesRemove()
    {
        Do("touch 1 began 540 960");
        // Activating the left controller replaces the touch clip with a three-times-scaled
        // NSLeftHead after a frame.
        Do("call ClipControl OnLeftJoyconActivated");
        Engine.Frame();
        var left = Heads.Single();
        Assert.Equal("NSLeftHead(Clone)", left.name);
        Assert.Equal(3f, left.transform.localScale.x);

        Do("set ClipControl LeftJoyconButtonPressedCount 1");
        Assert.True(left.IsNSJoyconPressed);
        Do("call ClipControl OnNSLeftJoyconButtonReleased");
        Assert.False(left.IsNSJoyconPressed);
        Do("call NSLeftHead(Clone) OnNSJoyconMoved 60,0,0");
        Assert.Equal(-9f, left.transform.position.x, 3);

        Do("call ClipControl OnRightJoyconActivated");
        Engine.Frame();
        Assert.Equal(new[] { "NSLeftHead(Clone)", "NSRightHead(Clone)" }, Heads.Select(h => h.name));

        Do("touch 2 began 540 960");
        // A new touch removes both controller clips and spawns an ordinary one.
        Assert.Equal("ClipHead(Clone)", Heads.Single().name);

        Clips.EnableControl = false;
        Do("call ClipControl OnLeftJoyconActivated");
        Engine.Frame();
        // With control off the activation still clears the touch clip but spawns nothing.
        Assert.Empty(Heads);

        Clips.EnableControl = true;
        Do("set ClipControl ShaverMode true");
        Do("call ClipControl OnLeftJoyconActivated");
        Do("call ClipControl OnRightJoyconActivated");
        Engine.Frame();
        // In shaver mode the two controllers spawn the shaver and its linked plug.
        Assert.Same(Object.FindObjectOfType<ShaverPlug>(), Object.FindObjectOfType<ShaverLogic>().ShaverPlug);
    }

    [Fact]
    public void DisablingTheControllersRemovesTheirClips()
    {
        Do("call ClipControl OnLeftJoyconActivated");
        Do("call ClipControl DisableNSControls 0");
        Engine.Frame();
        Assert.Empty(Heads);
    }
}
