// The actionables of a level's scene: levers, doors, moving platforms, bridges and the light beam's casters,
// prisms and receivers, each an object under the level root with its ActionableBehavior (and RayCaster), the
// inspector values a scene would hold and an Animator carrying the StateMachineBehaviours its controller
// would. They register themselves with LevelManager in their own Start.
using UnityEngine;

public partial class LevelScene
{
    /// <summary>Layer of the beam's colliders (a RayCaster casts on layers 0, 11 and 14).</summary>
    public const int BeamLayer = 14;

    #region Levers, doors, platforms, bridges

    /// <summary>A lever the player works from the trigger tile it stands on (its Position).</summary>
    public ActionableBehavior AddLever(Vector3 tile, ActionableBehavior.ID id, ActionableBehavior.LeverType leverType)
    {
        ActionableBehavior lever = Actionable(Level, "Lever", tile, ActionableBehavior.ActionableType.Lever, id);
        lever.leverType = leverType;
        return lever;
    }

    /// <summary>A closed door standing on the tile, which is its child grid point.</summary>
    public ActionableBehavior AddDoor(Vector3 tile, ActionableBehavior.ID id)
    {
        ActionableBehavior door = Actionable(Level, "Door", tile, ActionableBehavior.ActionableType.Door, id);
        door.ChildGridpoints.Add(tile);
        return door;
    }

    /// <summary>A bridge, off, over the tile, which is its child grid point.</summary>
    public ActionableBehavior AddBridge(Vector3 tile, ActionableBehavior.ID id)
    {
        ActionableBehavior bridge = Actionable(Level, "Bridge", tile, ActionableBehavior.ActionableType.Bridge, id);
        bridge.ChildGridpoints.Add(tile);
        return bridge;
    }

    /// <summary>A platform pair: the platform (its model, the first child) rests at <paramref name="from"/> and its
    /// linked end is at <paramref name="to"/>, both under one parent placed at <paramref name="from"/>, as Move
    /// expects. With <paramref name="onTiles"/>, each end's tile is its child grid point. Gives the moving one.</summary>
    public ActionableBehavior AddPlatforms(Vector3 from, Vector3 to, ActionableBehavior.ID id, bool onTiles)
    {
        GameObject pair = Child(Level, "Platforms", from, 1f);
        ActionableBehavior platform = Actionable(pair, "Platform", Vector3.zero, ActionableBehavior.ActionableType.Platform, id);
        ActionableBehavior linked = Actionable(pair, "PlatformEnd", to - from, ActionableBehavior.ActionableType.Platform, id);
        Child(platform.gameObject, "Model", Vector3.zero, 1f);
        platform.DefaultState = true;
        platform.LinkedActionable = linked;
        linked.LinkedActionable = platform;
        platform.MovementCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
        platform.HeightCurve = new AnimationCurve(new Keyframe(0f, 0.5f), new Keyframe(0.5f, 0.8f), new Keyframe(1f, 0.5f));
        if (onTiles)
        {
            platform.ChildGridpoints.Add(from);
            linked.ChildGridpoints.Add(to);
        }
        return platform;
    }

    #endregion

    #region Light beams

    /// <summary>A light caster whose beam leaves along +z.</summary>
    public RayCaster AddCaster(Vector3 position)
    {
        return Caster("RayCaster", position, ActionableBehavior.CasterType.Caster, 0);
    }

    /// <summary>A prism worked from the trigger tile: its model holds Collider1, facing the beam that comes
    /// along +z, and Collider0 behind it. A beam on Collider1 leaves towards -x, one on Collider0 goes on along
    /// +z into the prism's own glass. The model turns half a turn in each state the prism's controller plays,
    /// its start state included, so the prism starts with Collider0 facing the beam.</summary>
    public RayCaster AddPrism(Vector3 position, Vector3 triggerTile, ActionableBehavior.ID id)
    {
        RayCaster prism = Caster("RayPrism", position, ActionableBehavior.CasterType.Prism, id);
        prism.GetComponent<ActionableBehavior>().Position = triggerTile;
        Animator animator = prism.GetComponent<Animator>();
        animator.Behaviours.Insert(0, ScriptableObject.CreateInstance<PrismTurn>());
        GameObject model = Child(prism.gameObject, "Model", Vector3.zero, 1f);
        Child(model, "Collider1", new Vector3(0f, 0f, -0.3f), 0.3f).AddComponent<Collider>().gameObject.layer = BeamLayer;
        Child(model, "Collider0", new Vector3(0f, 0f, 0.3f), 0.3f).AddComponent<Collider>().gameObject.layer = BeamLayer;
        return prism;
    }

    /// <summary>A receiver: its own collider takes the beam, which enables the bridges of its ID.</summary>
    public RayCaster AddReceiver(Vector3 position, ActionableBehavior.ID id)
    {
        RayCaster receiver = Caster("RayReceiver", position, ActionableBehavior.CasterType.Receiver, id);
        receiver.transform.localScale = Vector3.one * 0.5f;
        receiver.gameObject.layer = BeamLayer;
        receiver.gameObject.AddComponent<Collider>();
        return receiver;
    }

    /// <summary>A block on a platform's model that stops a caster's beam when it stands in it.</summary>
    public void AddBeamBlock(ActionableBehavior platform)
    {
        Child(platform.transform.GetChild(0).gameObject, "ColliderBlock", Vector3.zero, 0.5f).AddComponent<Collider>();
    }

    RayCaster Caster(string name, Vector3 position, ActionableBehavior.CasterType type, ActionableBehavior.ID id)
    {
        GameObject go = Child(Level, name, position, 1f);
        go.AddComponent<Animator>().Behaviours.Add(ScriptableObject.CreateInstance<CasterAnimationEnd>());
        RayCaster caster = go.AddComponent<RayCaster>();
        caster.Rotator = Child(go, "Rotator", Vector3.zero, 1f).transform;
        caster.ParticleCollider = Child(go, "ParticleCollider", Vector3.zero, 1f).transform;
        caster.Particles = Child(go, "Particles", Vector3.zero, 1f).AddComponent<ParticleSystem>();
        ActionableBehavior actionable = go.GetComponent<ActionableBehavior>();
        actionable.Type = ActionableBehavior.ActionableType.LightCaster;
        actionable.casterType = type;
        actionable.IdMask = id;
        return caster;
    }

    /// <summary>The turn of the prism's model that each state of its controller plays (the stand-in has no
    /// animation clips): half a turn when the state ends.</summary>
    class PrismTurn : StateMachineBehaviour
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.transform.Find("Model").Rotate(new Vector3(0f, 180f, 0f));
        }
    }

    #endregion

    // an actionable under the parent, with the animator its controller drives
    static ActionableBehavior Actionable(GameObject parent, string name, Vector3 localPosition, ActionableBehavior.ActionableType type,
        ActionableBehavior.ID id)
    {
        GameObject go = Child(parent, name, localPosition, 1f);
        go.AddComponent<Animator>();
        ActionableBehavior actionable = go.AddComponent<ActionableBehavior>();
        actionable.Type = type;
        actionable.IdMask = id;
        actionable.Position = localPosition;
        return actionable;
    }
}
