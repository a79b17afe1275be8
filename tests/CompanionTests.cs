// Enemies, the drone and the level's help steps, played through the scene the example builds (LevelScene).
// EnemyCorridor: tiles 0.5 apart from (0,0,0) to (4,0,0), and a nook at (1,0,0.5) beside (1,0,0).
// DroneField: 5 x 3 tiles from (0,0,0) to (2,0,1); help triggers ID_1 at (2,0,0) and ID_3 at (0,0,1), which no
// actionable uses. The player starts at (0,0,0); its first free neighbour is (0.5,0,0).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CompanionTests : EngineTest
{
    static Vector3 Tile(float x, float z) { return new Vector3(x, 0f, z); }

    static LevelScene Play(string level, Action<LevelScene> place)
    {
        LevelScene scene = LevelScene.Load(level);
        place(scene);
        Assert.True(Host.RunUntil(() => scene.Game.Playing, 300));
        return scene;
    }

    // an enemy in the corridor, with the drone that sounds the alarm standing by near its end
    static LevelScene Corridor(out EnemyAI enemy, Vector3 tile, EnemyAI.EnemyBehaviours start, Vector3 facing, Vector3 patrolEnd = default(Vector3))
    {
        EnemyAI placed = null;
        LevelScene scene = Play("EnemyCorridor", s =>
        {
            s.AddDrone(Tile(3.5f, 0f), DroneAI.DroneMoveStyle.Free);
            placed = s.AddEnemy(tile, start, facing, patrolEnd);
        });
        enemy = placed;
        return scene;
    }

    // the drone field with three help steps; the second one sends no help
    static LevelScene Field(Action<LevelScene> place)
    {
        return Play("DroneField", s =>
        {
            place(s);
            s.SetHelpSteps(
                new HelpStep { Name = "First", Step = 1, Id = ActionableBehavior.ID.ID_1, Position = Tile(2f, 0f), SendHelp = true },
                new HelpStep { Name = "Second", Step = 2, Id = ActionableBehavior.ID.ID_2, Position = Tile(1f, 1f) },
                new HelpStep { Name = "Third", Step = 3, Id = ActionableBehavior.ID.ID_3, Position = Tile(0.5f, 1f), SendHelp = true });
        });
    }

    // a touch on the tile, as LevelScene.Tap makes, without waiting for the player
    static void Touch(LevelScene scene, Vector3 tile)
    {
        Host.PointerDown(Camera.main.WorldToScreenPoint(scene.Level.transform.TransformPoint(tile)));
        Host.Frame();
        Host.PointerUp();
    }

    // the tiles an object passes, one after the other, over that many seconds
    static List<Vector3> Walk(Transform walker, float seconds)
    {
        List<Vector3> tiles = new List<Vector3> { Helper.RoundToHalf(walker.localPosition) };
        float end = Time.time + seconds;
        while (Time.time < end)
        {
            Host.Frame();
            Vector3 on = Helper.RoundToHalf(walker.localPosition);
            if (on != tiles[tiles.Count - 1]) tiles.Add(on);
        }
        return tiles;
    }

    static string Beep(DroneAI drone) { return drone.GetComponent<AudioSource>().clip?.name; }

    #region Enemies

    [Fact]
    public void APatrollingEnemyWalksToItsEndPointAndBackAtItsPatrolSpeedOncePlayStarts()
    {
        LevelScene scene = Corridor(out EnemyAI enemy, Tile(3f, 0f), EnemyAI.EnemyBehaviours.Patrol, Vector3.forward, Tile(4f, 0f));

        Assert.Equal(new[] { Tile(3f, 0f), Tile(3.5f, 0f), Tile(4f, 0f), Tile(3.5f, 0f), Tile(3f, 0f), Tile(3.5f, 0f), Tile(4f, 0f) },
            Walk(enemy.transform, 4.9f));
        Assert.Equal(EnemyAI.EnemyBehaviours.Patrol, enemy.Behaviours);
        Assert.Equal(2f, enemy.GetComponent<EnemyAgent>().Parameters.MoveSpeed);
    }

    [Fact]
    public void ASleepingEnemyWakesAsThePlayerPassesChasesAndCatchesItAndTheCheckpointPutsBothBack()
    {
        LevelScene scene = Corridor(out EnemyAI enemy, Tile(1f, 0.5f), EnemyAI.EnemyBehaviours.Sleeping, Vector3.forward);
        Host.RunSeconds(1f);
        Assert.Equal(EnemyAI.EnemyBehaviours.Sleeping, enemy.Behaviours);

        // the player passes within reach and stops two tiles on, before the enemy is up
        scene.Tap(Tile(2f, 0f));
        Assert.Equal(EnemyAI.EnemyBehaviours.WakeUp, enemy.Behaviours);
        Assert.Equal(Tile(1f, 0.5f), enemy.transform.localPosition);
        Assert.True(Host.RunUntil(() => enemy.Behaviours == EnemyAI.EnemyBehaviours.Chasing, 30));
        Assert.True(Host.RunUntil(() => scene.PlayerAgent.ActionState == Agent.AgentActionState.Dead, 30));
        Assert.Equal(EnemyAI.EnemyBehaviours.CatchPlayer, enemy.Behaviours);
        Assert.True(scene.Menu.CheckpointCanvas.activeSelf);
        Assert.False(scene.Game.Playing);

        scene.CheckpointButton.onClick.Invoke();
        Host.Frames(30);
        Assert.Equal(Tile(0f, 0f), scene.PlayerTile);
        Assert.Equal(Tile(1f, 0.5f), enemy.transform.localPosition);
        Assert.Equal(EnemyAI.EnemyBehaviours.Sleeping, enemy.Behaviours);

        // now the player stops within its reach: it chases once its delay is over, and again only after its
        // whole delay when the player comes back from the checkpoint
        enemy.DelayBeforChasing = 3f;
        scene.Tap(Tile(1f, 0f));
        Assert.True(Host.RunUntil(() => scene.PlayerAgent.ActionState == Agent.AgentActionState.Dead, 120));
        scene.CheckpointButton.onClick.Invoke();
        scene.Tap(Tile(1f, 0f));
        Host.RunSeconds(1.5f);
        Assert.Equal(EnemyAI.EnemyBehaviours.Sleeping, enemy.Behaviours);
        Assert.True(Host.RunUntil(() => scene.PlayerAgent.ActionState == Agent.AgentActionState.Dead, 90));
    }

    [Fact]
    public void AnEnemyThatLosesThePlayerLooksForItThenGoesBackToItsPlace()
    {
        LevelScene scene = Corridor(out EnemyAI enemy, Tile(1f, 0.5f), EnemyAI.EnemyBehaviours.Sleeping, Vector3.forward);
        enemy.ViewRange = 1.2f;

        // the player runs on to the corridor's end: the enemy reaches where it saw it last, out of sight of it
        scene.Tap(Tile(4f, 0f));
        Assert.True(Host.RunUntil(() => enemy.Behaviours == EnemyAI.EnemyBehaviours.LookingFor, 90));
        Assert.True(enemy.transform.localPosition.x > 1f);
        Assert.True(Host.RunUntil(() => enemy.transform.localPosition == Tile(1f, 0.5f), 150));
        Assert.Equal(EnemyAI.EnemyBehaviours.Idle, enemy.Behaviours);
        Assert.Equal(Agent.AgentActionState.Idle, scene.PlayerAgent.ActionState);
        Assert.False(scene.Menu.CheckpointCanvas.activeSelf);
    }

    [Fact]
    public void APatrollingEnemyThatSeesThePlayerChasesItAtItsNormalSpeed()
    {
        LevelScene scene = Corridor(out EnemyAI enemy, Tile(3f, 0f), EnemyAI.EnemyBehaviours.Patrol, Vector3.left, Tile(4f, 0f));
        EnemyAgent agent = enemy.GetComponent<EnemyAgent>();
        Host.RunSeconds(0.5f);
        Assert.Equal(2f, agent.Parameters.MoveSpeed);

        scene.Tap(Tile(1f, 0f));
        Assert.True(Host.RunUntil(() => enemy.Behaviours == EnemyAI.EnemyBehaviours.Chasing, 60));
        Assert.Equal(4.5f, agent.Parameters.MoveSpeed);
        Assert.True(Host.RunUntil(() => scene.PlayerAgent.ActionState == Agent.AgentActionState.Dead, 60));
        Assert.True(scene.Menu.CheckpointCanvas.activeSelf);
    }

    [Fact]
    public void AnIdleEnemyThatSeesThePlayerChasesItOnlyAfterItsDelayAgainAfterTheCheckpoint()
    {
        EnemyAI enemy = null;
        LevelScene scene = Play("EnemyCorridor", s =>
        {
            s.AddDrone(Tile(3.5f, 0f), DroneAI.DroneMoveStyle.Free);
            enemy = s.AddEnemy(Tile(2f, 0f), EnemyAI.EnemyBehaviours.Idle, Vector3.left);
            enemy.DelayBeforChasing = 3f;
        });

        // the player stands in its view from the start: it chases once its delay is over and catches it
        Host.RunSeconds(2.5f);
        Assert.Equal(EnemyAI.EnemyBehaviours.Idle, enemy.Behaviours);
        Assert.True(Host.RunUntil(() => scene.PlayerAgent.ActionState == Agent.AgentActionState.Dead, 60));

        // back at the checkpoint, still in its view: it waits its whole delay again
        scene.CheckpointButton.onClick.Invoke();
        Host.RunSeconds(2.5f);
        Assert.Equal(EnemyAI.EnemyBehaviours.Idle, enemy.Behaviours);
        Assert.True(Host.RunUntil(() => enemy.Behaviours == EnemyAI.EnemyBehaviours.Chasing, 30));
    }

    #endregion

    #region Drone

    [Fact]
    public void TheDroneFollowsThePlayersPathAndWhenTappedBeepsAndShowsTheWayToTheNextHelpStep()
    {
        DroneAI drone = null;
        LevelScene scene = Field(s => drone = s.AddDrone(Tile(0f, 0.5f), DroneAI.DroneMoveStyle.FollowPlayer));
        Assert.Same(drone.gameObject, scene.Game.Drone);

        // one tile behind the player, then beside it when it stops
        Touch(scene, Tile(1.5f, 0f));
        Assert.Equal(new[] { Tile(0f, 0.5f), Tile(0f, 0f), Tile(0.5f, 0f), Tile(1f, 0f) }, Walk(drone.transform, 1.5f));

        scene.Tap(Tile(1f, 0f));
        Assert.Equal("Idle", Beep(drone));
        Assert.Equal(new[] { Tile(1f, 0f), Tile(1.5f, 0f), Tile(2f, 0f) }, Walk(drone.transform, 1.5f));
        Assert.Equal(Tile(1.5f, 0f), scene.PlayerTile);
        // the way shown, it turns to look around again
        Assert.True(drone.GetComponent<DroneAnimationController>().CanTurn);
    }

    [Fact]
    public void AnInstanciatedDroneComesDownBesideThePlayerAndASpawnDroneGoesUpWhileThePlayerWalks()
    {
        LevelScene scene = Field(s => s.SetDronePrefab(DroneAI.DroneMoveStyle.Spawn));
        Assert.Null(scene.Game.Drone);

        scene.Game.InstanciateDrone();
        Host.RunSeconds(1f);
        DroneAgent drone = scene.Game.Drone.GetComponent<DroneAgent>();
        Assert.Same(drone, DroneAgent.INSTANCE);
        Assert.Equal(Tile(0.5f, 0f), drone.transform.localPosition);
        Assert.Equal(4.5f, drone.Parameters.MoveSpeed);

        float highest = 0f;
        Touch(scene, Tile(1.5f, 0f));
        Host.RunUntil(() =>
        {
            highest = Mathf.Max(highest, drone.transform.localPosition.y);
            return scene.PlayerTile == Tile(1.5f, 0f);
        }, 120);
        Assert.True(highest >= 10f);
        Assert.True(Host.RunUntil(() => drone.transform.localPosition == Tile(1f, 0f), 60));

        // a spot off the grid has no tile beside it: the spot itself is given back
        Assert.Equal(Tile(5f, 5f), NavManager.INSTANCE.GetWalkableNeighbour(Tile(5f, 5f)));
        Assert.Contains("No gridpoint available", Log);
    }

    [Fact]
    public void HelpStepsTellTheDroneRightFromWrongAndItShowsTheNextStepWithHelpWhenIdle()
    {
        DroneAI drone = null;
        LevelScene scene = Field(s =>
        {
            drone = s.AddDrone(Tile(0f, 0.5f), DroneAI.DroneMoveStyle.FollowPlayer);
            drone.TimeBeforeIdleSound = 8f;
        });
        List<bool> actions = new List<bool>();
        Action<bool> told = actions.Add;
        GameController.OnPlayerDoAction += told;
        try
        {
            // the first step's trigger, done in order: the drone is pleased
            scene.Tap(Tile(2f, 0f));
            Assert.Equal(new[] { true }, actions);
            Host.RunSeconds(4f);
            Assert.Equal("Positive", Beep(drone));

            // idle, it goes to the third step: the second sends no help
            Assert.True(Host.RunUntil(() => drone.transform.localPosition == Tile(0.5f, 1f), 180));
            Assert.Equal("Idle", Beep(drone));

            // the third step before the second: the drone is not pleased
            scene.Tap(Tile(0f, 1f));
            Assert.Equal(new[] { true, false }, actions);
            Host.RunSeconds(3.5f);
            Assert.Equal("Negative", Beep(drone));

            // a done step's trigger is walked over as a tile
            Assert.Equal(Tile(2f, 0f), scene.Tap(Tile(2f, 0f))[^1]);
            Assert.Equal(new[] { true, false }, actions);
            Assert.Equal(2, Log.Count(line => line == "Enabling help step"));
        }
        finally
        {
            GameController.OnPlayerDoAction -= told;
        }
    }

    #endregion
}
