// The level's companions, placed in a loaded level as its scene would hold them: enemies (EnemyAgent and
// EnemyAI with their view, particles and animator), the drone (DroneAgent, DroneAI and its sounds, on the drone
// layer that the player's taps hit), GameController's drone prefab and the level's help steps. Each object is
// built inactive and woken whole, as a scene's objects are.
using System.Collections.Generic;
using UnityEngine;

public partial class LevelScene
{
    /// <summary>Layer of the drone, which the player's taps hit.</summary>
    public const int DroneLayer = 13;

    /// <summary>An enemy on the tile, starting with that behaviour, its view turned to face that way; a patrol
    /// walks from the tile to patrolEnd and back.</summary>
    public EnemyAI AddEnemy(Vector3 tile, EnemyAI.EnemyBehaviours start, Vector3 facing, Vector3 patrolEnd = default(Vector3))
    {
        GameObject enemy = Placed("Enemy", tile);
        Child(enemy, "Model", Vector3.zero, 1f);
        Child(enemy, "Body", Vector3.zero, 1f);
        GameObject view = Child(enemy, "View", Vector3.zero, 1f);
        view.transform.rotation = Quaternion.LookRotation(facing);
        view.AddComponent<MeshRenderer>();

        Animator animator = enemy.AddComponent<Animator>();
        animator.Behaviours.Add(ScriptableObject.CreateInstance<AnimationStart>());
        animator.Behaviours.Add(ScriptableObject.CreateInstance<AnimationEnd>());
        animator.Behaviours.Add(ScriptableObject.CreateInstance<AnimationLength>());
        EnemySoundEffect sound = enemy.AddComponent<EnemySoundEffect>();
        sound.AudioSource = enemy.AddComponent<AudioSource>();

        EnemyAgent agent = enemy.AddComponent<EnemyAgent>();
        agent.Parameters.Type = Agent.AgentParameters.AgentType.enemy;
        agent.Parameters.CapabilitiesMask = Agent.Capabilities.Move;
        agent.PatrolSpeed = 2f;

        EnemyAI ai = enemy.GetComponent<EnemyAI>();
        ai.StartBehaviour = start;
        ai.StartGridPoint = tile;
        ai.EndGridPoint = patrolEnd;
        ai.PlayerLayerMask = 1 << PlayerLayer;
        ai.ViewParent = view.transform;
        ai.PatrolView = Child(view, "PatrolView", Vector3.zero, 1f);
        ai.SleepyView = Child(view, "SleepyView", Vector3.zero, 1f);
        ai.ExclamationMark = Child(enemy, "ExclamationMark", Vector3.up * 2f, 1f).AddComponent<ParticleSystem>();
        ai.Sleeping = Child(enemy, "Sleeping", Vector3.up * 2f, 1f).AddComponent<ParticleSystem>();

        enemy.SetActive(true);
        return ai;
    }

    /// <summary>The level's drone on the tile, moving in that style.</summary>
    public DroneAI AddDrone(Vector3 tile, DroneAI.DroneMoveStyle style)
    {
        GameObject drone = Placed("Drone", tile);
        DroneAI ai = BuildDrone(drone, style);
        drone.SetActive(true);
        return ai;
    }

    /// <summary>The drone that GameController.InstanciateDrone brings into the level.</summary>
    public void SetDronePrefab(DroneAI.DroneMoveStyle style)
    {
        Game.DronePrefab = Host.Prefab(() =>
        {
            GameObject drone = new GameObject("Drone");
            BuildDrone(drone, style);
            return drone;
        });
    }

    /// <summary>The level's help steps, in GameController's HelpSteps asset.</summary>
    public HelpSteps SetHelpSteps(params HelpStep[] steps)
    {
        HelpSteps help = ScriptableObject.CreateInstance<HelpSteps>();
        help.Steps = new List<HelpStep>(steps);
        Game.HelpSteps = help;
        return help;
    }

    // a small box on the drone layer, with a beep of each kind
    static DroneAI BuildDrone(GameObject drone, DroneAI.DroneMoveStyle style)
    {
        drone.layer = DroneLayer;
        drone.transform.localScale = Vector3.one * 0.3f;
        Child(drone, "Body", Vector3.zero, 1f);
        drone.AddComponent<Animator>();
        drone.AddComponent<Collider>();

        DroneSoundEffect sound = drone.AddComponent<DroneSoundEffect>();
        sound.AudioSource = drone.AddComponent<AudioSource>();
        sound.SoundsPositive.Add(AudioClip.Create("Positive", 22050, 1, 44100, false));
        sound.SoundsNegative.Add(AudioClip.Create("Negative", 22050, 1, 44100, false));
        sound.SoundsIdle.Add(AudioClip.Create("Idle", 22050, 1, 44100, false));
        sound.SoundAlarm = AudioClip.Create("Alarm", 44100, 1, 44100, false);

        DroneAgent agent = drone.AddComponent<DroneAgent>();
        agent.Parameters.Type = Agent.AgentParameters.AgentType.drone;
        agent.Parameters.CapabilitiesMask = Agent.Capabilities.Move;

        DroneAI ai = drone.GetComponent<DroneAI>();
        ai.MoveStyle = style;
        return ai;
    }

    // an inactive object on a tile of the level, to be woken once built
    GameObject Placed(string name, Vector3 tile)
    {
        GameObject placed = new GameObject(name);
        placed.SetActive(false);
        placed.transform.SetParent(Level.transform, false);
        placed.transform.localPosition = tile;
        return placed;
    }
}
