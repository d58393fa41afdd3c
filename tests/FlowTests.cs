/*
 * Drives the host through start-up, scene changes, key choice, starting and pausing with text
 * commands, then checks the printed log, the scene objects and PlayerPrefs. Each test uses the
 * HostTest helpers. OpenLevel loads a level and waits two frames, ChooseKeys drags key objects
 * onto binding slots, and Play does both and then starts the level. Restart begins a new host run
 * that reads what earlier runs saved, which is how the tests check that keys and prefs persist.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Intro, editor commands, scene flow, key choice, start, clear, saved keys, pause.</summary>
public class FlowTests : HostTest
{
    [Fact]
    public void IntroCreatesKeptSingletonsAndAKeyOrClickLoadsMenuOnce()
    {
        // Starting the host opens the intro and its video at once, before any command runs.
        Assert.Contains("Intro video IntroVideo starts", Printed);

        // A key press and a click together must still load the menu only once.
        Run("press <Keyboard>/space", "press <Mouse>/leftButton", "frames 2");

        Assert.Equal(1, Count("Scene Menu loaded"));
        Assert.Null(Find("Intro"));
        // These objects outlive the intro scene, while the Intro object itself is gone.
        foreach (string kept in new[] { "SceneController", "InputHandler", "SoundsController", "MusicController", "ParticlesController", "BindingSaveManager" })
            Assert.NotNull(Find(kept));
    }

    [Fact]
    public void IntroVideoEndLoadsMenu()
    {
        // The video ends on the 150th frame; one frame earlier the menu is not yet loaded.
        Run("frames 149");
        Assert.DoesNotContain("Scene Menu loaded", Printed);

        Run("frames 1");

        Assert.Contains("Intro video IntroVideo ends", Printed);
        Assert.Equal(1, Count("Scene Menu loaded"));
    }

    [Fact]
    public void EditorCommandsLogTheSavedJumpKeyAndClearPlayerPrefs()
    {
        Play();
        Run("call BindingSaveManager DeleteBinding");
        // The saved jump path must be printed as a whole line: (?m) anchors each line and \r?
        // allows Windows line ends.
        Assert.Matches("(?m)^<Keyboard>/space\r?$", Printed);

        Restart();
        // Run in a new host run, so it acts on prefs written by the earlier one and leaves the
        // prefs file empty.
        Run("call Intro ClearPlayerPrefs");

        Assert.False(BindingSaveManager.Instance.HasSavedBindings(1));
        Assert.Equal("", System.IO.File.ReadAllText(PlayerPrefs.path));
    }

    [Fact]
    public void LoadSceneTracksNamesClearsOverridesAndIgnoresTheCurrentScene()
    {
        OpenLevel();
        ChooseKeys("KeyD SlotMoveRight");
        // Level1 is already open, so this load is ignored and the loaded count stays at one.
        Run("call SceneController LoadScene Level1", "frames 1");
        Assert.Equal(1, Count("Scene Level1 loaded"));

        // Leaving the level clears the binding overrides, so d no longer moves anything.
        Run("call SceneController LoadScene Menu", "frames 1", "press <Keyboard>/d");

        Assert.Equal("Menu", SceneController.Instance.CurrentSceneName);
        Assert.Equal("Level1", SceneController.Instance.PreviousSceneName);
        Assert.Equal(0f, InputHandler.Instance.MoveInput.x);
    }

    [Fact]
    public void DroppedKeyBindsTheSlotAndEasesBack()
    {
        OpenLevel();
        // The key's starting place, used to check that it eases back after the drop.
        Vector3 place = Find("KeyD").transform.position;

        ChooseKeys("KeyD SlotMoveRight");

        Assert.Equal("KeyDIcon", Get<Image>("SlotMoveRight").sprite.name);
        Assert.Equal("<Keyboard>/d", Get<BindingSlot>("SlotMoveRight").BindingPath);
        Assert.Matches("SoundsController plays BindingApply\\d", Printed);
        Assert.Contains("Applied binding <Keyboard>/d", Printed);
        Assert.Contains("ApplyBinding", Get<Animator>("SlotMoveRight").Triggers);
        // Right after the drop the key is away from its place; ten frames later it is back
        // exactly.
        Assert.NotEqual(place, Find("KeyD").transform.position);
        Run("frames 10");
        Assert.Equal(place, Find("KeyD").transform.position);
        Run("press <Keyboard>/d");
        Assert.Equal(1f, InputHandler.Instance.MoveInput.x);
    }

    [Fact]
    public void DroppingAnythingButAKeyIsIgnored()
    {
        OpenLevel();

        // A slot dragged onto another slot binds nothing.
        ChooseKeys("SlotJump SlotMoveLeft");

        Assert.Null(Get<BindingSlot>("SlotMoveLeft").BindingPath);
        Assert.DoesNotContain("Applied binding", Printed);
    }

    [Fact]
    public void StartingWithEveryKeySavesThemSpawnsThePlayerAndTurnsTheCamera()
    {
        Play();

        Assert.False(Find("StartPanel").activeSelf);
        Assert.False(Find("ForceStartPopup").activeSelf);
        Assert.Equal(new Vector3(0f, 0.5f, 0f), Player.transform.position);
        var camera = Get<Unity.Cinemachine.CinemachineCamera>("CinemachineCamera");
        Assert.True(camera.enabled);
        Assert.Equal("CameraTarget", camera.Target.TrackingTarget.name);
        // Starting saves each slot under LevelBindings_<level>_<binding>, here level 1 and Sneak.
        Assert.Equal("<Keyboard>/leftShift", PlayerPrefs.GetString("LevelBindings_1_Sneak"));
    }

    [Fact]
    public void AnUnboundSlotAsksBeforeStarting()
    {
        OpenLevel();
        // Sneak is left unbound, so starting asks for confirmation first.
        ChooseKeys("KeyA SlotMoveLeft", "KeyD SlotMoveRight", "KeySpace SlotJump", "KeyE SlotInteract");

        Run("call Orchestrator TryStart");
        Assert.True(Find("ForceStartPopup").activeSelf);
        Run("call Orchestrator CancelGameStart");
        Assert.False(Find("ForceStartPopup").activeSelf);
        // Cancelling closes the popup without spawning a player.
        Assert.Null(Player);

        ChooseKeys("KeyShift SlotSneak");
        // Clearing after Sneak is bound empties every slot again, so the popup returns.
        Run("call Orchestrator ClearBindings", "call Orchestrator TryStart");
        Assert.True(Find("ForceStartPopup").activeSelf);

        Run("call Orchestrator ForceGameStart");
        Assert.NotNull(Player);
        Assert.False(Find("ForceStartPopup").activeSelf);
    }

    [Fact]
    public void ClearBindingsEmptiesSlotsRemovesOverridesAndSavesTheEmptyChoice()
    {
        OpenLevel();
        ChooseKeys();

        Run("call Orchestrator ClearBindings", "press <Keyboard>/d");

        Assert.Null(Get<BindingSlot>("SlotMoveRight").BindingPath);
        Assert.Equal("EmptySlotIcon", Get<Image>("SlotMoveRight").sprite.name);
        Assert.Equal(0f, InputHandler.Instance.MoveInput.x);
        Assert.True(BindingSaveManager.Instance.HasSavedBindings(1));
        // The empty choice is saved as an empty path, so level 1 still counts as having saved
        // bindings.
        Assert.Equal("", BindingSaveManager.Instance.LoadBinding(1, Binding.MoveRight));
    }

    [Fact]
    public void RestartKeepingKeysRestoresSlotsAndStartsAtOnce()
    {
        Play();

        // The saved keys are kept, so the level loads a second time and starts without key
        // selection.
        Run("call PauseController RestartSkipBindings", "frames 2");

        Assert.Equal(2, Count("Scene Level1 loaded"));
        Assert.Equal("KeySpaceIcon", Get<Image>("SlotJump").sprite.name);
        Assert.NotNull(Player);
        Assert.False(Find("StartPanel").activeSelf);
        Run("press <Keyboard>/d", "frames 5");
        // Holding d for five frames shows that the restored binding drives the player.
        Assert.True(Player.transform.position.x > 0.4f);
    }

    [Fact]
    public void SavedPathsThatNoKeyHoldsStayUnboundAndOtherLoadsOpenKeySelection()
    {
        // No key object holds q, so this saved Jump path is dropped, while a still binds MoveLeft.
        PlayerPrefs.SetString("LevelBindings_2_Jump", "<Keyboard>/q");
        PlayerPrefs.SetString("LevelBindings_2_MoveLeft", "<Keyboard>/a");
        PlayerPrefs.SetInt("LevelBindings_2_Saved", 1);

        OpenLevel(2);

        Assert.Null(Get<BindingSlot>("SlotJump").BindingPath);
        Assert.Equal("<Keyboard>/a", Get<BindingSlot>("SlotMoveLeft").BindingPath);
        // With a slot left unbound, key selection opens instead of the level starting.
        Assert.True(Find("StartPanel").activeSelf);
        Assert.Null(Player);
    }

    [Fact]
    public void AfterRestartKeepingKeysTheNextLevelOpensKeySelection()
    {
        Play();
        Run("call PauseController RestartSkipBindings", "frames 2");
        // Placing the player at x = 55, where the level ends, completes Level1 within the next 60
        // frames.
        Place(55f, 0.5f);

        Run("frames 60");

        Assert.Contains("Scene Level2 loaded", Printed);
        // Skipping key selection applies only to the restarted level, so Level2 opens its key
        // selection.
        Assert.True(Find("StartPanel").activeSelf);
        Assert.Null(Player);
    }

    [Fact]
    public void EscapePausesAndThePanelsButtonsResumeRestartOrLeave()
    {
        Play();
        // Escape is released before its next press. While the game is paused, holding d for ten
        // frames leaves the player at x = 0.
        Run("press <Keyboard>/escape", "release <Keyboard>/escape", "press <Keyboard>/d", "frames 10");
        Assert.True(Find("PausePanel").activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(0f, Player.transform.position.x);

        Run("press <Keyboard>/escape", "frames 10");
        Assert.False(Find("PausePanel").activeSelf);
        // Ten frames after resuming with d still held, the player has moved close to 1.
        Assert.True(Player.transform.position.x > 0.9f);

        Run("call PauseController Pause", "call PauseController Resume");
        Assert.Equal(1f, Time.timeScale);

        Run("call PauseController Pause", "call PauseController Restart", "frames 2");
        // Restarting from pause sets the time scale back to 1 and reopens key selection.
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Find("StartPanel").activeSelf);
        Assert.Null(Player);

        Run("call PauseController RestartSkipBindings", "frames 2");
        Assert.NotNull(Player);

        Run("call PauseController GoToMenu", "frames 1");
        Assert.Equal("Menu", SceneController.Instance.CurrentSceneName);
        Assert.Contains("Scene Menu loaded", Printed);
    }
}
