// Level mechanics played through the scene the example builds (LevelScene) on the small levels of tests/Levels,
// each a row of tiles 0.5 apart from (0,0,0) where the player starts:
// - Mechanics_Door: the trigger (0.5,0,0) with mask "ID_1, ID_2", the door's tile (1,0,0), off, then (1.5,0,0).
// - Mechanics_Platform: the trigger (0.5,0,0) with ID_3 where the platform rests, and its other end, the trigger
//   (2,0,0) with ID_3, off, beside (2.5,0,0).
// - Mechanics_Beam: the prism's trigger (0.5,0,0) with ID_4, the bridge's tile (1,0,0), off, (1.5,0,0) and the
//   trigger (2,0,0) with ID_6.
// - Mechanics_Moves: the teleporter (0.5,0,0) linked to (0.5,0,2), then (1,0,2) and the jump (1.5,0,2) over a
//   gap to (3.5,0,2), then the boost (3.5,0,2.5) along +z and, three tiles on, the boost (3.5,0,4) along -x to
//   the row's end (2.5,0,4).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;
using ID = ActionableBehavior.ID;
using LeverType = ActionableBehavior.LeverType;
using State = Agent.AgentActionState;

public class MechanicsTests : EngineTest
{
    static Vector3 Tile(float x, float z) { return new Vector3(x, 0f, z); }

    static bool Enabled(Vector3 tile) { return LevelManager.INSTANCE.LevelDictionary[tile].Enabled; }

    // loads the level, places the scene's actionables and plays until play starts; records the actions the
    // player finishes (PlayerAgent.OnActionDone) until the test ends
    LevelScene Play(string level, Action<LevelScene> place)
    {
        LevelScene scene = LevelScene.Load(level);
        place(scene);
        PlayerAgent.OnActionDone += Record;
        Assert.True(Host.RunUntil(() => scene.Game.Playing, 300));
        return scene;
    }

    readonly List<State> _done = new List<State>();

    void Record(Vector3 position, bool samePlace, State state)
    {
        _done.Add(state);
    }

    public override void Dispose()
    {
        PlayerAgent.OnActionDone -= Record;
        base.Dispose();
    }

    [Theory]
    [InlineData(LeverType.SwitchDisabled, false)]
    [InlineData(LeverType.SingleUse, true)]
    public void StepsOnALeversTriggerSwitchItAndToggleItsDoorSoThatThePathThroughIsFoundOnlyWhenOpen(LeverType type, bool openAfterTwoSteps)
    {
        ActionableBehavior lever = null, door = null;
        LevelScene scene = Play("Mechanics_Door", s =>
        {
            lever = s.AddLever(Tile(0.5f, 0f), ID.ID_1, type);
            door = s.AddDoor(Tile(1f, 0f), ID.ID_1);
        });
        Assert.Equal(new[] { Tile(0f, 0f) }, scene.Tap(Tile(1.5f, 0f)));

        scene.Tap(Tile(0.5f, 0f));
        Assert.True(lever.State && door.State && Enabled(Tile(1f, 0f)));
        Assert.Equal(State.Lever, _done.Last());
        Assert.Equal(State.Idle, scene.PlayerAgent.ActionState);
        Assert.Equal(new[] { Tile(0.5f, 0f), Tile(1f, 0f), Tile(1.5f, 0f) }, scene.Tap(Tile(1.5f, 0f)));

        // back on the trigger: a switch lever turns off and closes the door, a single-use one stays as it is
        scene.Tap(Tile(0.5f, 0f));
        Assert.Equal(openAfterTwoSteps, lever.State);
        Assert.Equal(openAfterTwoSteps, door.State);
        Assert.Equal(openAfterTwoSteps, Enabled(Tile(1f, 0f)));
        Assert.Equal(openAfterTwoSteps ? 3 : 1, scene.Tap(Tile(1.5f, 0f)).Count);
    }

    [Fact]
    public void ALeverOnAPlatformCarriesThePlayerToItsOtherEndWithPlayStoppedDuringTheRide()
    {
        ActionableBehavior platform = null;
        LevelScene scene = Play("Mechanics_Platform", s =>
        {
            s.AddLever(Tile(0.5f, 0f), ID.ID_3, LeverType.SwitchDisabled);
            s.AddLever(Tile(2f, 0f), ID.ID_3, LeverType.SwitchDisabled);
            platform = s.AddPlatforms(Tile(0.5f, 0f), Tile(2f, 0f), ID.ID_3, true);
        });
        Assert.Equal(new[] { Tile(0f, 0f) }, scene.Tap(Tile(2.5f, 0f)));

        scene.Tap(Tile(0.5f, 0f));
        Assert.True(platform.InTransition);
        Assert.False(scene.Game.Playing);
        Assert.False(Enabled(Tile(0.5f, 0f)));
        Assert.True(Enabled(Tile(2f, 0f)));
        float x = scene.PlayerTile.x;
        Assert.True(x > 0.5f && x < 2f);

        Assert.True(Host.RunUntil(() => scene.Game.Playing, 150));
        Assert.False(platform.InTransition);
        Assert.Equal(Tile(2f, 0f), scene.PlayerTile);

        // a tap on the platform's tile the player stands on rides it back, and the player walks on from there
        scene.Tap(Tile(2f, 0f));
        Assert.True(Host.RunUntil(() => !scene.Game.Playing, 30));
        Assert.True(Host.RunUntil(() => scene.Game.Playing, 150));
        Assert.True(Enabled(Tile(0.5f, 0f)));
        Assert.Equal(Tile(0f, 0f), scene.Tap(Tile(0f, 0f)).Last());
    }

    [Fact]
    public void APrismTurnedByItsTriggerPassesTheBeamToTheReceiverWhoseBridgeOpensAndABlockInTheBeamClosesIt()
    {
        ActionableBehavior bridge = null;
        RayCaster prism = null, receiver = null;
        LevelScene scene = Play("Mechanics_Beam", s =>
        {
            s.AddCaster(new Vector3(3f, 1f, 1f));
            prism = s.AddPrism(new Vector3(3f, 1f, 3f), Tile(0.5f, 0f), ID.ID_4);
            receiver = s.AddReceiver(new Vector3(1f, 1f, 3f), ID.ID_5);
            bridge = s.AddBridge(Tile(1f, 0f), ID.ID_5);
            s.AddLever(Tile(2f, 0f), ID.ID_6, LeverType.SwitchDisabled);
            s.AddBeamBlock(s.AddPlatforms(new Vector3(4f, 1f, 2f), new Vector3(3f, 1f, 2f), ID.ID_6, false));
        });
        // the caster lights the prism, whose own glass stops the beam until it turns
        Assert.True(Host.RunUntil(() => prism.Active, 150));
        Host.RunSeconds(4f);
        Assert.False(receiver.Active);

        // a light caster's trigger leaves the player at its walk's end (not idle), so the tap waits for the beam
        Host.PointerDown(scene.Camera.WorldToScreenPoint(scene.Level.transform.TransformPoint(Tile(0.5f, 0f))));
        Host.Frame();
        Host.PointerUp();
        Assert.True(Host.RunUntil(() => receiver.Active, 150));
        Assert.Equal(Tile(0.5f, 0f), scene.PlayerTile);
        Assert.True(bridge.State && Enabled(Tile(1f, 0f)));

        // over the bridge to the lever, whose platform carries the block into the caster's beam
        Assert.Equal(new[] { Tile(0.5f, 0f), Tile(1f, 0f), Tile(1.5f, 0f), Tile(2f, 0f) }, scene.Tap(Tile(2f, 0f)));
        Assert.True(Host.RunUntil(() => !receiver.Active, 150));
        Assert.False(prism.Active);
        Assert.False(bridge.State || Enabled(Tile(1f, 0f)));
        Assert.Equal(new[] { Tile(2f, 0f) }, scene.Tap(Tile(0f, 0f)));
    }

    [Fact]
    public void TeleporterJumpAndBoostsCarryThePlayerToTheirLinkedPointsEachOnlyWithItsCapability()
    {
        LevelScene scene = Play("Mechanics_Moves", s => { });
        Agent.AgentParameters parameters = scene.PlayerAgent.Parameters;

        // without the capability the player stays on the point; then it steps back
        void Refused(Agent.Capabilities capability, Vector3 point, Vector3 back)
        {
            parameters.CapabilitiesMask &= ~capability;
            Assert.Equal(point, scene.Tap(point).Last());
            parameters.CapabilitiesMask |= capability;
            scene.Tap(back);
        }

        Refused(Agent.Capabilities.Teleport, Tile(0.5f, 0f), Tile(0f, 0f));
        Assert.Equal(new[] { Tile(0f, 0f), Tile(0.5f, 0f), Tile(0.5f, 2f) }, scene.Tap(Tile(0.5f, 0f)));

        Refused(Agent.Capabilities.Jump, Tile(1.5f, 2f), Tile(1f, 2f));
        List<Vector3> jump = scene.Tap(Tile(1.5f, 2f));
        Assert.Equal(Tile(3.5f, 2f), jump.Last());
        Assert.True(jump.Max(p => p.y) >= 0.5f);

        Refused(Agent.Capabilities.Boost, Tile(3.5f, 2.5f), Tile(3.5f, 2f));
        Assert.Equal(new[] { Tile(3.5f, 2f), Tile(3.5f, 2.5f), Tile(3.5f, 3f), Tile(3.5f, 3.5f), Tile(3.5f, 4f), Tile(3f, 4f), Tile(2.5f, 4f) },
            scene.Tap(Tile(3.5f, 2.5f)));
        Assert.Equal(new[] { State.TeleportDown, State.JumpEnd, State.BoostEnd }, _done.Where(s => s != State.MoveEnd));
    }

    [Fact]
    public void ATriggersMaskWorksEachOfItsIDsAndAnActionableIsRegisteredUnderEachIDOfItsMask()
    {
        ActionableBehavior lever = null, door = null;
        LevelScene scene = Play("Mechanics_Door", s =>
        {
            lever = s.AddLever(Tile(0.5f, 0f), ID.ID_1, LeverType.SwitchDisabled);
            door = s.AddDoor(Tile(1f, 0f), ID.ID_1 | ID.ID_10);
        });
        Dictionary<ID, List<ActionableBehavior>> dictionary = LevelManager.INSTANCE.ActionableBehaviorDictionary;
        Assert.Equal(new[] { lever, door }, dictionary[ID.ID_1]);
        Assert.Equal(new[] { door }, dictionary[ID.ID_10]);
        Assert.Equal(2, dictionary.Count);

        // the trigger's ID_2 has no actionable: the player is idle there and only ID_1's lever and door work
        scene.Tap(Tile(0.5f, 0f));
        Assert.True(lever.State && door.State && Enabled(Tile(1f, 0f)));
        Assert.False(scene.PlayerAgent.TriggerActionable(ID.ID_2));
        Assert.Equal(State.Idle, scene.PlayerAgent.ActionState);
    }

    [Fact]
    public void TheLevelFileGivesEachPointItsKindMaskLinkNeighboursAndEnabledFlag()
    {
        string xml = "<Level><GridPoints>"
            + "<GridPoint Class=\"GridLever\"><Type Name=\"trigger\" Enabled=\"false\" ID=\"ID_1, ID_10\" /><Position X=\"0\" Y=\"0\" Z=\"0\" />"
            + "<Neighbours><Neighbour X=\"0.5\" Y=\"0\" Z=\"0\" /></Neighbours></GridPoint>"
            + "<GridPoint Class=\"GridTrigger\"><Type Name=\"trigger\" /><Position X=\"0.5\" Y=\"0\" Z=\"0\" /><Trigger ID=\"ID_EndLevel\" /></GridPoint>"
            + "<GridPoint Class=\"GridMovement\"><Type Name=\"jump\" Enabled=\"true\" /><Position X=\"1\" Y=\"0.5\" Z=\"0\" /><Linked X=\"2\" Y=\"0\" Z=\"0\" />"
            + "<Neighbours><Neighbour X=\"0.5\" Y=\"0\" Z=\"0\" /></Neighbours></GridPoint>"
            + "<GridPoint Class=\"GridWalkable\"><Type Name=\"\" Enabled=\"false\" /><Position X=\"2\" Y=\"0\" Z=\"0\" /><Neighbours /></GridPoint>"
            + "<GridPoint><Type Name=\"stairs\" Enabled=\"false\" /><Position X=\"2\" Y=\"0.5\" Z=\"0\" />"
            + "<Neighbours><Neighbour X=\"2\" Y=\"0\" Z=\"0\" /></Neighbours></GridPoint>"
            + "<GridPoint Class=\"GridWalkable\"><Type Name=\"walkable\" /><Position X=\"2.5\" Y=\"0\" Z=\"0\" /></GridPoint>"
            + "</GridPoints></Level>";
        // read the same on a machine whose culture writes decimals with a comma
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("nl-NL");
        List<GridPoint> points;
        try
        {
            points = new LevelContainerRuntime().LoadCustom(xml);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }

        GridTrigger lever = Assert.IsType<GridTrigger>(points[0]);
        Assert.Equal(ID.ID_1 | ID.ID_10, lever.IdMask);
        Assert.False(lever.Enabled);
        Assert.Equal(new[] { Tile(0.5f, 0f) }, lever.NeighbourPosList);
        GridTrigger end = Assert.IsType<GridTrigger>(points[1]);
        Assert.Equal(ID.ID_EndLevel, end.IdMask);
        Assert.True(end.Enabled);
        GridMovement jump = Assert.IsType<GridMovement>(points[2]);
        Assert.Equal(GridPoint.PointTypeName.jump, jump.PointType);
        Assert.Equal(new Vector3(1f, 0.5f, 0f), jump.Position);
        Assert.Equal(Tile(2f, 0f), jump.LinkedGridPoint);
        Assert.Equal(new[] { Tile(0.5f, 0f) }, jump.NeighbourPosList);
        GridWalkable walkable = Assert.IsType<GridWalkable>(points[3]);
        Assert.Equal(GridPoint.PointTypeName.walkable, walkable.PointType);
        Assert.False(walkable.Enabled);
        Assert.Equal(GridPoint.PointTypeName.stairs, points[4].PointType);
        Assert.True(points[4].Enabled);
        Assert.Equal(new[] { Tile(2f, 0f) }, points[4].NeighbourPosList);
        GridWalkable bare = Assert.IsType<GridWalkable>(points[5]);
        Assert.Equal(Tile(2.5f, 0f), bare.Position);
        Assert.True(bare.Enabled);
    }
}
