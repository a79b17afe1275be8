// The start of a level, played through the scene the example builds (LevelScene) on 01_Orion_01: a 4 x 3
// grid of tiles 0.5 apart starting at (0,0,0), with (0.5,0,0.5) disabled, the ID_EndLevel trigger at (2,0,1)
// and an island at (2.5,0,0); a pickup at (0.5,0,0), a checkpoint at (1.5,0,0), trophy 1 at (1.5,0,0.5).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Each fact starts level 01_Orion_01 through Play and drives it with taps. A tap returns the
/// positions the player passed, so a refused move shows as a list holding only the current tile.
/// </summary>
public class LevelTests : EngineTest
{
    /// <summary>
    /// Y is always 0, so every compared position lies on the level's plane, in the same 0.5 steps
    /// as its tiles.
    /// </summary>
    static Vector3 Tile(float x, float z) { return new Vector3(x, 0f, z); }

    /// <summary>
    /// The save callback runs after the scene loads but before the host advances, so what it writes
    /// to DataManager.INSTANCE is in place when the level starts. The assert fails the test if play
    /// has not begun within RunUntil's bound of 300.
    /// </summary>
    static LevelScene Play(Action<DataManager> save = null)
    {
        LevelScene scene = LevelScene.Load("01_Orion_01");
        save?.Invoke(DataManager.INSTANCE);
        Assert.True(Host.RunUntil(() => scene.Game.Playing, 300));
        return scene;
    }

    [Fact]
    public void TapWalksTheAStarPathTileByTileAndADisabledOrUnreachableTileLeavesThePlayer()
    {
        LevelScene scene = Play();

        // the way through (0.5,0,0.5) is shorter, but that tile is disabled
        Assert.Equal(new[] { Tile(0f, 0f), Tile(0.5f, 0f), Tile(1f, 0f), Tile(1f, 0.5f) }, scene.Tap(Tile(1f, 0.5f)));
        // (0.5,0,0.5) is disabled, so the player stays on (1,0,0.5).
        Assert.Equal(new[] { Tile(1f, 0.5f) }, scene.Tap(Tile(0.5f, 0.5f)));
        // The island has no neighbour on the grid, so no path reaches it.
        Assert.Equal(new[] { Tile(1f, 0.5f) }, scene.Tap(Tile(2.5f, 0f)));
        Assert.Equal(Tile(1f, 0.5f), scene.PlayerTile);
        // From (1,0,0.5) the route climbs to (1,0,1) and turns left: two steps of 0.5.
        Assert.Equal(new[] { Tile(1f, 0.5f), Tile(1f, 1f), Tile(0.5f, 1f) }, scene.Tap(Tile(0.5f, 1f)));
    }

    [Fact]
    public void TheEndTriggerEndsTheLevelScoresAndSavesItAndButtonNextLoadsTheNextLevel()
    {
        LevelScene scene = Play();
        // This walk passes the pickup at (0.5,0,0) and stops on the checkpoint.
        scene.Tap(Tile(1.5f, 0f));
        // Going from (1.5,0,0) to (1.5,0,1) crosses trophy 1 at (1.5,0,0.5), so the trophy's
        // points enter the score.
        scene.Tap(Tile(1.5f, 1f));
        Assert.True(Host.RunUntil(() => scene.Score.PickupCollected == 1, 300));
        scene.Tap(Tile(2f, 1f));

        Assert.False(scene.Game.Playing);
        Assert.True(scene.Victory.CanvasGroupVictory.gameObject.activeSelf);
        Assert.False(scene.Victory.ButtonNext.interactable);
        scene.Victory.SkipButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        // After the skip, both buttons become usable within the bound of 600. The two frames that
        // follow come before the save is read.
        Assert.True(Host.RunUntil(() => scene.Victory.ButtonNext.interactable && scene.Victory.ButtonMenu.interactable, 600));
        Host.Frames(2);

        // 500 for an Orion level, 250 for the trophy, 50 for the pickup; 800 passes the first rank's 600
        DataManager data = DataManager.INSTANCE;
        Assert.Equal(800, data.GetLevelScore("01_Orion_01"));
        Assert.Equal(800, data.GetScore());
        Assert.Equal(PlayerDataSerializable.PlayerRank.AspirantLuitenant, data.GetPlayerRank());
        Assert.Equal(2, data.GetUnlockLevel(PlayerDataSerializable.WorldsName.Orion));
        Assert.True(JalmetiaExample.INSTANCE.ScoreError);
        Assert.Equal(1f, Time.timeScale);

        // Each raise of OnLeaveLevel adds its flag. The handler is removed in finally so this
        // static event holds no handler from this test, even if the click throws.
        List<bool> left = new List<bool>();
        Action<bool> leave = left.Add;
        GameController.OnLeaveLevel += leave;
        try
        {
            scene.Victory.ButtonNext.onClick.Invoke();
            Host.Frame();
        }
        finally
        {
            GameController.OnLeaveLevel -= leave;
        }
        Assert.Equal(new[] { true }, left);
        Assert.Equal("01_Orion_02", SceneManager.GetActiveScene().name);
        // Unity's overloaded == treats a destroyed object as null, so this checks that the level's
        // GameController went with the old scene.
        Assert.True(scene.Game == null);
        // 01_Orion_02 is not the world's last level, so FinishWorld stays false (compare the last
        // fact).
        Assert.False(GameController.FinishWorld);
    }

    [Fact]
    public void PickupTrophyAndCheckpointFeedTheLevelAndTheCheckpointCanvasPutsThePlayerBack()
    {
        // the trophy is already owned in the save: it counts for the level but is not collected again
        LevelScene scene = Play(save => save.AddCollectible(new CollectibleSerializable("Orion totem", 1, true)));
        // FindGameObjectsWithTag returns only active objects. The handles are taken before any
        // tap, because the checkpoint and pickup are destroyed later.
        GameObject checkpoint = GameObject.FindGameObjectsWithTag("Checkpoint")[0];
        GameObject trophy = GameObject.FindGameObjectsWithTag("Collectible")[0];
        GameObject pickup = GameObject.FindGameObjectsWithTag("Pickup")[0];

        scene.Tap(Tile(1.5f, 0f));
        Assert.Equal(Tile(1.5f, 0f), scene.Game.Checkpoint);
        Assert.True(checkpoint == null);
        // the pickup flies towards the score in the screen's top left corner before it counts
        Vector2 seen = Vector2.zero;
        // The pickup's screen position is recorded on each step while it exists, so seen ends as
        // its last place before it goes.
        Assert.True(Host.RunUntil(() =>
        {
            if (pickup != null) seen = Camera.main.WorldToScreenPoint(pickup.transform.position);
            return scene.Score.PickupCollected == 1;
        }, 300));
        // The target is 100 pixels from the left and 20 from the top. The tolerance is 300 pixels,
        // and seen is printed if the assert fails.
        Assert.True((seen - new Vector2(100f, Screen.height - 20)).magnitude < 300f, seen.ToString());
        Assert.Empty(GameObject.FindGameObjectsWithTag("Pickup"));

        scene.Tap(Tile(1.5f, 1f));
        Assert.True(scene.Score.HasCatchTrophy);
        Assert.Contains("[Score] Trophy already collected", Log);
        Assert.DoesNotContain("Collectible activated !", Log);
        // Six seconds on, the owned trophy object still exists.
        Host.RunSeconds(6f);
        Assert.True(trophy != null);

        scene.Menu.ShowCheckpointCanvas();
        Assert.False(scene.Game.Playing);
        // While the canvas has play stopped, a tap leaves the player where it stands.
        Assert.Equal(new[] { Tile(1.5f, 1f) }, scene.Tap(Tile(1f, 1f)));
        scene.CheckpointButton.onClick.Invoke();
        Assert.False(scene.Menu.CheckpointCanvas.activeSelf);
        Assert.True(scene.Game.Playing);
        // The checkpoint button puts the player back on the checkpoint (1.5,0,0), away from
        // (1.5,0,1).
        Assert.Equal(Tile(1.5f, 0f), scene.PlayerTile);
        Assert.Equal(new[] { Tile(1.5f, 0f), Tile(1f, 0f) }, scene.Tap(Tile(1f, 0f)));
    }

    [Fact]
    public void SavedAxesAreAppliedAtTheStartAndTheMenuButtonAfterAWorldsLastLevelOpensTheWorldSelection()
    {
        LevelScene scene = Play(save => save.SetInvertedYControls(true));
        PlayerInput input = scene.Player.GetComponent<PlayerInput>();
        // Only Y was saved as inverted, so only the y sensitivity is negative.
        Assert.True(input._dragSensitivity.x > 0f && input._dragSensitivity.y < 0f);
        // InvertXAxis writes the save and flips the live x sensitivity in the same call.
        scene.Menu.InvertXAxis(true);
        Assert.True(DataManager.INSTANCE.GetInvertedXControls());
        Assert.True(input._dragSensitivity.x < 0f && input._dragSensitivity.y < 0f);

        // 01_Orion_06 is the world's last level, so going to the next level opens the main menu
        // with FinishWorld set. The finally resets that static flag for later tests.
        scene.Game.CurrentLevel = "01_Orion_06";
        try
        {
            scene.Game.GoToNextLevel();
            Host.Frame();
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.True(GameController.FinishWorld);
        }
        finally
        {
            GameController.FinishWorld = false;
        }
    }
}
