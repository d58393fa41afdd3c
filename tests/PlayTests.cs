/*
 * Checks play inside a started level: movement and jumping under the chosen keys, the level's
 * devices and hazards, death, completion and the camera. Positions and timings are asserted after
 * a counted number of frames, so each expected number follows from per-frame speeds; for example,
 * 20 frames at 0.1 units a frame give x = 2. Place puts the player, standing still, right beside
 * the object a test checks.
 */
using Unity.Cinemachine;
using UnityEngine;
using Xunit;

/// <summary>Playing with the chosen keys, death, completion, hints, lever, platforms, camera.</summary>
public class PlayTests : HostTest
{
    [Fact]
    public void BoundKeysMoveAndFaceTheWaySneakIsSlowerAndUnboundKeysDoNothing()
    {
        Play();

        Run("press <Keyboard>/d", "frames 20");
        // Twenty frames at 0.1 units a frame bring x to 2, with the player facing right.
        Assert.Equal(2f, Player.transform.position.x, 2);
        Assert.True(Player.transform.localScale.x > 0f);

        Run("press <Keyboard>/leftShift", "frames 20", "release <Keyboard>/leftShift", "release <Keyboard>/d");
        // Sneaking adds 0.8 over twenty frames, 0.04 a frame.
        Assert.Equal(2.8f, Player.transform.position.x, 2);

        Run("press <Keyboard>/a", "frames 10", "release <Keyboard>/a");
        // Ten frames to the left take 1 unit off, leaving 1.8, and flip the scale to face left.
        Assert.Equal(1.8f, Player.transform.position.x, 2);
        Assert.True(Player.transform.localScale.x < 0f);

        Run("press <Keyboard>/w", "press <Keyboard>/s", "frames 10");
        // w and s are not bound here, so x and the ground height of 0.5 stay the same.
        Assert.Equal(1.8f, Player.transform.position.x, 2);
        Assert.Equal(0.5f, Player.transform.position.y, 2);
    }

    [Fact]
    public void JumpsOnlyFromTheGroundAndHigherWhileHeld()
    {
        Play();
        // Holds jump for the given number of frames, then tracks the highest y over 150 frames. At
        // frame 10 the player is in the air and jump is tapped again, which must not start another
        // jump.
        float Apex(int heldFrames)
        {
            float top = 0f;
            Run("press <Keyboard>/space", $"frames {heldFrames}", "release <Keyboard>/space");
            for (int i = 0; i < 150; i++)
            {
                Run("frames 1");
                top = System.Math.Max(Player.transform.position.y, top);
                if (i == 10) Run("press <Keyboard>/space", "release <Keyboard>/space");
            }
            return top;
        }

        float held = Apex(40);
        float tapped = Apex(2);

        // One jump particle per Apex call shows that the mid-air taps spawned none; the first
        // appears at the origin.
        Assert.Equal(2, Count("Instantiated Jump"));
        Assert.Contains("Instantiated Jump(Clone) at (0.00, 0.00, 0.00)", Printed);
        Assert.True(held > 5f, $"held {held}");
        // Holding for 40 frames must reach above 5, and a 2-frame tap must stay below 3.
        Assert.True(tapped < 3f, $"tapped {tapped}");
    }

    [Fact]
    public void RidesTheMovingPlatform()
    {
        Play();
        Transform platform = Find("MovingPlatform").transform;
        float start = platform.position.x;
        // The player starts above the platform's x and falls onto it.
        Place(start, 2.5f);

        Run("frames 50");

        Assert.True(platform.position.x - start > 1.9f);
        // Carried by the platform, the player ends at most 0.05 behind its x.
        Assert.InRange(Player.transform.position.x - platform.position.x, -0.05f, 0f);
    }

    [Fact]
    public void ActionsRaiseTheirEvents()
    {
        Play();
        int interact = 0, pickup = 0, drop = 0;
        InputHandler input = InputHandler.Instance;
        input.InteractTriggered += () => interact++;
        input.PickupTriggered += () => pickup++;
        input.DropTriggered += () => drop++;
        // These bindings are set directly on the InputHandler, not through slots.
        input.SetBinding(Binding.Pickup, "<Keyboard>/q");
        input.SetBinding(Binding.Drop, "<Keyboard>/r");
        input.SetBinding(Binding.MoveUp, "<Keyboard>/w");

        Run("press <Keyboard>/e", "press <Keyboard>/q", "press <Keyboard>/r", "press <Keyboard>/w");
        // Each press raises its event once, and w gives upward input.
        Assert.Equal((1, 1, 1), (interact, pickup, drop));
        Assert.Equal(1f, input.MoveInput.y);

        input.SetBinding(Binding.MoveDown, "<Keyboard>/s");
        Run("release <Keyboard>/w", "press <Keyboard>/s");
        // Releasing w and pressing s gives downward input.
        Assert.Equal(-1f, input.MoveInput.y);
    }

    [Fact]
    public void TheDeathZoneKillsCentresTheCameraAndRestartsWithKeySelection()
    {
        Play();
        var camera = Get<CinemachineCamera>("CinemachineCamera");

        // Walking left for 25 frames reaches the death zone, which spawns one death particle.
        Run("press <Keyboard>/a", "frames 25");
        Assert.Equal(1, Count("Instantiated Death\\(Clone\\)"));

        // A second Die while the player is dead spawns no further particle.
        Run("call Orchestrator Die", "frames 40");

        Assert.Equal(1, Count("Instantiated Death\\(Clone\\)"));
        Assert.Same(Player.transform, camera.Target.TrackingTarget);
        Assert.Equal(Vector3.zero, Get<CinemachinePositionComposer>("CinemachineCamera").TargetOffset);
        // On death the camera tracks the player itself, with no offset and an orthographic size of
        // 1.5.
        Assert.Equal(1.5f, camera.Lens.OrthographicSize, 2);
        float x = Player.transform.position.x;
        Assert.True(x < -2f);
        Run("frames 10");
        // The dead player no longer moves, and the level has not reloaded yet.
        Assert.Equal(x, Player.transform.position.x);
        Assert.Equal(1, Count("Scene Level1 loaded"));

        Run("frames 26");

        // The reload comes within the next 26 frames and opens key selection with no player.
        Assert.Equal(2, Count("Scene Level1 loaded"));
        Assert.True(Find("StartPanel").activeSelf);
        Assert.Null(Player);
    }

    [Fact]
    public void FinishingSavesProgressStopsThePlayerAndLoadsTheNextLevel()
    {
        Play();
        // Starting 1.5 units before the finish, 10 frames of walking right reach it, and the
        // particle appears at (55, 1).
        Place(53.5f, 0.5f);
        Run("press <Keyboard>/d", "frames 10");

        Assert.Equal(1, Count("Instantiated LevelComplete\\(Clone\\) at \\(55.00, 1.00"));
        Assert.Equal(1, Count("SoundsController plays LevelComplete\\d"));
        Assert.Equal(1, PlayerPrefs.GetInt("CompletedLevel_1"));
        // Completion stops the player even though d is still held.
        Assert.Equal(0f, Player.GetComponent<Rigidbody2D>().linearVelocity.x);

        Run("frames 50");

        Assert.Equal("Level2", SceneController.Instance.CurrentSceneName);
        // Fifty frames later Level2 is loaded and saved as the current level.
        Assert.Equal(2, PlayerPrefs.GetInt("CurrentLevel"));
    }

    [Fact]
    public void FinishingTheLastLevelShowsTheCompleteScreen()
    {
        Play(13);
        Place(55f, 0.5f);

        Run("frames 60");

        Assert.Equal("GameCompleteScreen", SceneController.Instance.CurrentSceneName);
        // Level 13 is the last, so completing it loads the complete screen and resets the current
        // level to 1.
        Assert.Equal(1, PlayerPrefs.GetInt("CurrentLevel"));
    }

    [Fact]
    public void HintsHideWhenTheirConditionHoldsAndStayHiddenInLaterRuns()
    {
        OpenLevel();
        ChooseKeys();
        // Choosing keys fires the drag hint's Hide trigger; calling Hide then deactivates it.
        Assert.Contains("Hide", Get<Animator>("HintDrag").Triggers);
        Run("call HintDrag Hide");
        Assert.False(Find("HintDrag").activeSelf);

        Run("call Orchestrator TryStart", "press <Keyboard>/d", "frames 15");
        // Moving for 15 frames hides the area hint; 25 more frames bring up the lever hint, which
        // interacting then hides.
        Assert.False(Find("HintArea").activeSelf);
        Run("frames 25", "release <Keyboard>/d");
        Assert.True(Find("HintLever").activeSelf);
        Run("press <Keyboard>/e", "frames 1");
        Assert.False(Find("HintLever").activeSelf);

        // A new host run with the same prefs keeps all three hints hidden and fires no Hide
        // trigger.
        Restart();
        OpenLevel();

        foreach (string hint in new[] { "HintDrag", "HintLever", "HintArea" })
            Assert.False(Find(hint).activeSelf);
        Assert.Empty(Get<Animator>("HintDrag").Triggers);
    }

    [Fact]
    public void LeverTogglesItsTransformsOnceTheyAndTheClipAreDone()
    {
        Play();
        Place(4f, 0.5f);
        Run("frames 1");
        // Standing next to the lever at x = 4 shows its highlight.
        Assert.True(Find("LeverHighlight").activeSelf);

        Run("press <Keyboard>/e", "release <Keyboard>/e", "frames 60");
        Assert.Equal(1, Count("SoundsController plays Lever\\d"));
        Assert.True(Get<Animator>("Lever").Bools["Active"]);
        // After 60 frames the door is raised to 4.5, the gate is turned 90 degrees and the block
        // is scaled to 2 on x.
        Assert.Equal(4.5f, Find("Door").transform.position.y, 3);
        Assert.Equal(90f, Find("Gate").transform.eulerAngles.z, 1);
        Assert.Equal(2f, Find("Block").transform.localScale.x, 3);

        Run("press <Keyboard>/e", "release <Keyboard>/e");
        // A second press before the clip is done leaves the lever on.
        Assert.True(Get<LeverController>("Lever").IsOn);

        // AnimationFinished marks the clip as done, so the next press turns the lever off and the
        // transforms return.
        Run("call Lever AnimationFinished", "press <Keyboard>/e", "release <Keyboard>/e", "frames 60");
        Assert.False(Get<LeverController>("Lever").IsOn);
        Assert.Equal(1.5f, Find("Door").transform.position.y, 3);
        // DeltaAngle maps the gate's angle into -180 to 180, so both 0 and 360 read as 0.
        Assert.Equal(0f, Mathf.DeltaAngle(0f, Find("Gate").transform.eulerAngles.z), 1);
        Assert.Equal(1f, Find("Block").transform.localScale.x, 3);

        Place(0f, 0.5f);
        Run("frames 1");
        // At x = 0 the player is out of reach and the highlight hides.
        Assert.False(Find("LeverHighlight").activeSelf);
    }

    [Fact]
    public void JumpPadDissolvingPlatformFallingRockAndPendulum()
    {
        Play();
        Place(9f, 0.5f);
        Run("frames 1");
        // Landing on the pad at x = 9 gives an upward velocity above 11 within one frame.
        Assert.True(Player.GetComponent<Rigidbody2D>().linearVelocity.y > 11f);
        Assert.Contains("Activate", Get<Animator>("JumpPad").Triggers);

        Place(16f, 2.75f);
        Run("frames 5");
        // Standing on the platform at x = 16 for 5 frames triggers Dissolve once.
        Assert.Equal(1, Count("DissolvingPlatform animator: trigger Dissolve"));
        Run("call DissolvingPlatform DisableCollider", "frames 30");
        // With the collider off, the player falls below 2 within 30 frames.
        Assert.True(Player.transform.position.y < 2f);
        Run("call DissolvingPlatform EnableCollider");
        // Enabling the collider again leaves no trigger pending.
        Assert.Empty(Get<Animator>("DissolvingPlatform").Triggers);

        Place(30f, 0.5f);
        Run("frames 10");
        float y = Find("Rock").transform.position.y;
        // Placing the player at x = 30 sets the rock falling from y = 8, as the next check's 8 - y
        // shows; after 10 frames it is between 7 and 7.9.
        Assert.InRange(y, 7f, 7.9f);
        Run("frames 10");
        // It falls further in the next 10 frames than in the first 10, so it is speeding up.
        Assert.True(y - Find("Rock").transform.position.y > 8f - y);
        Run("frames 30");
        Assert.Equal(1.5f, Find("Rock").transform.position.y);
        // The rock comes to rest at 1.5, and the trigger that dropped it no longer exists.
        Assert.Null(Find("FallingTrigger"));
    }

    [Fact]
    public void MovingPlatformStartsFromItsOffsetAndWaitsAtEachEndAndThePendulumSwings()
    {
        OpenLevel();
        Transform platform = Find("MovingPlatform").transform;
        Transform pendulum = Find("Pendulum").transform;
        // Before play starts, the platform already sits at its start offset of 37.
        Assert.Equal(37f, platform.position.x, 1);

        Run("frames 125");
        // After 125 frames the platform has reached 42 and the pendulum is at +25 degrees.
        Assert.Equal(42f, platform.position.x);
        Assert.Equal(25f, Mathf.DeltaAngle(0f, pendulum.eulerAngles.z), 0);
        Run("frames 20");
        // The platform waits 20 frames at the end, then heads back.
        Assert.Equal(42f, platform.position.x);
        Run("frames 30");
        Assert.True(platform.position.x < 42f);
        Run("frames 100");
        // By frame 275 the pendulum has swung to -25 degrees.
        Assert.Equal(-25f, Mathf.DeltaAngle(0f, pendulum.eulerAngles.z), 0);
    }

    [Fact]
    public void CameraLeadsThePlayerShakesAndTheBackgroundFollows()
    {
        Play();
        Transform target = Find("CameraTarget").transform;
        Run("frames 20");
        // While the player stands still facing right, the camera target leads the player's x of 0
        // by 1.3.
        Assert.Equal(1.3f, target.position.x, 2);

        Run("press <Keyboard>/d", "frames 20");
        // While the player moves right, the target leads by 2.4.
        Assert.InRange(target.position.x - Player.transform.position.x, 2.39f, 2.41f);

        Run("release <Keyboard>/d", "press <Keyboard>/a", "frames 2", "release <Keyboard>/a", "frames 30");
        // A short tap left turns the player, and after 30 frames the target sits 1.3 behind, on
        // the left.
        Assert.Equal(Player.transform.position.x - 1.3f, target.position.x, 2);

        Vector3 camera = Find("MainCamera").transform.position;
        Assert.Equal(target.position.x, camera.x, 2);
        // The background moves at half the camera's x and y.
        Assert.Equal(camera.x * 0.5f, Find("Background").transform.position.x, 2);
        Assert.Equal(camera.y * 0.5f, Find("Background").transform.position.y, 2);

        var noise = Get<CinemachineBasicMultiChannelPerlin>("CinemachineCamera");
        CameraShakeController.Instance.Shake(2f, 1f);
        Run("frames 25");
        // The amplitude is still 1 after 25 frames and has dropped to 0 by frame 52.
        Assert.Equal(1f, noise.AmplitudeGain, 1);
        Run("frames 27");
        Assert.Equal(0f, noise.AmplitudeGain);
        CameraShakeController.Instance.Shake(2f, 1f);
        Run("frames 5");
        CameraShakeController.Instance.Stop();
        // Stop ends a running shake at once.
        Assert.Equal(0f, noise.AmplitudeGain);
    }
}
