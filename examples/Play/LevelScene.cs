// The scene of one level, built in code as the engine would load it: the level root (LevelManager,
// NavManager) with a tile collider under each grid point of the level file, the player, the camera rig,
// GameController, MenuController with its LevelScore, VictoryScreen, the level's pickups, trophies and
// checkpoints, and the services a level finds kept from the main menu (DataManager, JalmetiaExample,
// FirebaseEvents), each with the values its inspector would hold. The scene's objects are made inactive
// and woken together at the end, as a loaded scene's are. The example and the tests build their levels
// through it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class LevelScene
{
    /// <summary>Layer of the tiles, which the player's taps hit (13 drone and 15 actionables are the others).</summary>
    public const int TileLayer = 8;
    /// <summary>
    /// Layer of the player. Enemies build their PlayerLayerMask from it as 1 &lt;&lt; 9 = 512, and
    /// it is left out of the tap mask that BuildPlayer sets.
    /// </summary>
    public const int PlayerLayer = 9;

    /// <summary>
    /// Root of the level. Tiles, the player and every placed object are its children, so the tile
    /// positions that the Add methods take are local to it.
    /// </summary>
    public GameObject Level { get; private set; }
    /// <summary>
    /// Grid points in the order the level file gives them. Points[0] is where the player starts.
    /// </summary>
    public List<GridPoint> Points { get; private set; }
    public GameObject Player { get; private set; }
    public PlayerAgent PlayerAgent { get; private set; }
    public Camera Camera { get; private set; }
    public GameController Game { get; private set; }
    public MenuController Menu { get; private set; }
    public LevelScore Score { get; private set; }
    public VictoryScreen Victory { get; private set; }

    /// <summary>The checkpoint canvas's button (MenuController.BackToCheckpoint).</summary>
    public Button CheckpointButton { get; private set; }

    /// <summary>Where the player stands, in the level's grid.</summary>
    public Vector3 PlayerTile => Player.transform.localPosition;

    /// <summary>
    /// Every object made through Root, in creation order. Build wakes them in this order, and
    /// RootNamed searches this list.
    /// </summary>
    readonly List<GameObject> _roots = new List<GameObject>();

    /// <summary>Loads the scene named after the level (at the end of a frame, as SceneManager does) and builds
    /// its objects from Resources/Levels/&lt;levelName&gt;; their Start runs on the next frame.</summary>
    public static LevelScene Load(string levelName)
    {
        // The file is checked before the scene is loaded, so a missing level throws without
        // leaving a half-switched scene.
        TextAsset file = Resources.Load<TextAsset>("Levels/" + levelName);
        if (file == null)
        {
            throw new ArgumentException("No level file Resources/Levels/" + levelName);
        }
        SceneManager.LoadScene(levelName);
        // One frame lets the scene load finish first, so the objects built next belong to the
        // level's scene rather than the one it replaces.
        Host.Frame();

        LevelScene scene = new LevelScene();
        scene.Build(levelName, file.text);
        return scene;
    }

    /// <summary>Touches the tile's point on the screen and lifts the finger, then runs frames until the player
    /// stands idle again; gives the tiles the player stood on, one after the other, from where it was.</summary>
    public List<Vector3> Tap(Vector3 tile)
    {
        // Starts with the tile the player stands on before the tap, so a tap that leads nowhere
        // still gives a one-entry list.
        List<Vector3> walked = new List<Vector3> { PlayerTile };
        // The tile is level-local: TransformPoint makes it a world point, and Camera.main turns
        // that into the pixel the pointer goes down on.
        Host.PointerDown(Camera.main.WorldToScreenPoint(Level.transform.TransformPoint(tile)));
        Host.Frame();
        Host.PointerUp();
        // Runs at most 900 frames. Frame 0 always runs, because right after the release the agent
        // may still report Idle before it has taken up the tap. After that the loop stops on the
        // first Idle frame.
        for (int i = 0; i < 900 && (i == 0 || PlayerAgent.ActionState != Agent.AgentActionState.Idle); i++)
        {
            Host.Frame();
            Vector3 on = Helper.RoundToHalf(PlayerTile);
            // Only a change from the last entry is recorded, so a stay on one tile appears once
            // however many frames it lasts; a tile reached again later is added again.
            if (on != walked[walked.Count - 1])
            {
                walked.Add(on);
            }
        }
        return walked;
    }

    #region Level objects

    public GameObject AddPickup(Vector3 tile)
    {
        GameObject pickup = Child(Level, "Pickup", tile, 0.2f);
        pickup.tag = "Pickup";
        pickup.AddComponent<Collider>().isTrigger = true;
        pickup.AddComponent<AudioSource>();
        return pickup;
    }

    public GameObject AddCheckpoint(Vector3 tile)
    {
        GameObject checkpoint = Child(Level, "Checkpoint", tile, 0.2f);
        checkpoint.tag = "Checkpoint";
        checkpoint.AddComponent<Collider>().isTrigger = true;
        return checkpoint;
    }

    public Collectible AddTrophy(Vector3 tile, int id, string name)
    {
        GameObject trophy = Child(Level, "Trophy " + name, tile, 0.2f);
        trophy.tag = "Collectible";
        trophy.AddComponent<Collider>().isTrigger = true;
        trophy.AddComponent<MeshRenderer>().material = new Material { name = "Trophy" };
        Collectible collectible = trophy.AddComponent<Collectible>();
        collectible.collectible = new CollectibleSerializable(name, id, false);
        collectible.direction = Vector3.up;
        // Each pickup effect is built by Particles: one system with three child systems under it.
        collectible.PickupParticles = Host.Prefab(() => Particles("PickupParticles"));
        return collectible;
    }

    /// <summary>The objects each level's scene places on its tiles.</summary>
    void PlaceLevelObjects(string levelName)
    {
        // Only 01_Orion_01 gets objects here; any other level name places none.
        switch (levelName)
        {
            case "01_Orion_01":
                AddPickup(new Vector3(0.5f, 0f, 0f));
                AddCheckpoint(new Vector3(1.5f, 0f, 0f));
                AddTrophy(new Vector3(1.5f, 0f, 0.5f), 1, "Orion totem");
                break;
        }
    }

    #endregion

    #region Building

    void Build(string levelName, string levelFile)
    {
        // The services are made only when no DataManager instance exists yet, for example when no
        // earlier scene left one. They wake with the other roots at the end.
        if (DataManager.INSTANCE == null)
        {
            GameObject services = Root("Services");
            services.AddComponent<DataManager>();
            services.AddComponent<JalmetiaExample>();
            services.AddComponent<FirebaseEvents>();
        }

        Level = Root("Level");
        Level.AddComponent<LevelManager>();
        Points = new LevelContainerRuntime().LoadCustom(levelFile, false);
        foreach (GridPoint point in Points)
        {
            // Each tile has scale 0.5 and sits 0.25 below its point. For a point at y = 1, a unit
            // box under it spans y = 0.5 to 1, so its top is level with the point.
            GameObject tile = Child(Level, "Tile " + point.Position, point.Position + Vector3.down * 0.25f, 0.5f);
            tile.layer = TileLayer;
            tile.AddComponent<Collider>();
            tile.AddComponent<BuildingBlockData>();
        }

        // BuildCamera has to run first: it sets Camera and makes the locator roots that
        // BuildPlayer reads. An empty level file already throws in BuildCamera, where Points.Min
        // has nothing to compare.
        BuildCamera();
        BuildPlayer(Points[0].Position);

        GameObject game = Root("GameController");
        Game = game.AddComponent<GameController>();
        Game.MainCameraTransform = Camera.transform;
        // The AR camera root is made here, disabled. PlacePresentation later finds it by name to
        // tag it and add Vuforia.
        Game.CameraAR = Root("ARCamera").AddComponent<Camera>();
        Game.CameraAR.enabled = false;
        Game.SpringJointCamera = Camera.GetComponent<SpringJoint>();
        Game.CameraTarget = RootNamed("CameraTarget").transform;
        Game.CameraFollower = RootNamed("CameraFollower").transform;

        // The menu and victory screen need Game, because binding Game.GoToMenu on a null Game
        // throws. PlacePresentation comes last because it uses Menu.Buttons and Game.
        BuildMenu();
        BuildVictoryScreen();
        PlaceLevelObjects(levelName);
        PlacePresentation(levelName);

        // Children are woken with their roots. Roots made inactive on purpose, such as the
        // checkpoint and victory canvases, stay hidden.
        foreach (GameObject root in _roots)
        {
            root.SetActive(true);
        }
    }

    // The main camera looks down along the level's length from the start side; it follows the camera
    // follower (ParentConstraint, on once the intro is over), which stays at that view.
    void BuildCamera()
    {
        // A box around all grid points. Its centre is what the camera looks at.
        Vector3 min = new Vector3(Points.Min(p => p.Position.x), Points.Min(p => p.Position.y), Points.Min(p => p.Position.z));
        Vector3 max = new Vector3(Points.Max(p => p.Position.x), Points.Max(p => p.Position.y), Points.Max(p => p.Position.z));
        Quaternion view = Quaternion.Euler(55f, 90f, 0f);
        // The camera backs away from the centre by 2 plus 1.5 times the box diagonal. Take points
        // from (0,0,0) to (4,0,0): the distance is 8, and forward for Euler(55,90,0) is about
        // (0.574,-0.819,0). The view point is then about (-2.59, 6.55, 0), above the -x side,
        // looking towards +x and down.
        Vector3 viewPoint = (min + max) * 0.5f - view * Vector3.forward * (2f + 1.5f * (max - min).magnitude);

        GameObject follower = Root("CameraFollower");
        follower.transform.position = viewPoint;
        follower.transform.rotation = view;
        GameObject focusLocator = Root("FocusLocator");
        Root("MenuLocator").transform.position = viewPoint;

        GameObject camera = Root("Main Camera");
        camera.tag = "MainCamera";
        camera.transform.position = viewPoint;
        camera.transform.rotation = view;
        Camera = camera.AddComponent<Camera>();
        camera.AddComponent<PlayableDirector>();
        camera.AddComponent<CinemachineBrain>();
        camera.AddComponent<SpringJoint>();
        ParentConstraint parent = camera.AddComponent<ParentConstraint>();
        // The constraint is set up active but its component is disabled. The follower has weight 1
        // and the focus locator weight 0, so once it is enabled the camera takes the follower's
        // pose.
        parent.enabled = false;
        parent.constraintActive = true;
        parent.AddSource(new ConstraintSource { sourceTransform = focusLocator.transform, weight = 0f });
        parent.AddSource(new ConstraintSource { sourceTransform = follower.transform, weight = 1f });

        // the locator follows the player; the target turns around it at the height of the camera angle
        GameObject locator = Root("CameraLocator");
        GameObject target = Root("CameraTarget");
        PositionConstraint targetConstraint = target.AddComponent<PositionConstraint>();
        targetConstraint.AddSource(new ConstraintSource { sourceTransform = locator.transform, weight = 1f });
        // Only y is constrained: the target's height is the locator's height plus the offset of 1
        // up. Its x and z are left as they are.
        targetConstraint.translationAxis = Axis.Y;
        targetConstraint.translationOffset = Vector3.up;
        targetConstraint.constraintActive = true;
    }

    void BuildPlayer(Vector3 start)
    {
        Player = Child(Level, "Player", start, 1f);
        Player.tag = "Player";
        Player.layer = PlayerLayer;
        // the player's collider box is its footprint on a tile
        Player.transform.localScale = new Vector3(0.4f, 1f, 0.4f);
        Child(Player, "Model", Vector3.zero, 1f);
        Child(Player, "Body", Vector3.zero, 1f);

        Animator animator = Player.AddComponent<Animator>();
        animator.Behaviours.Add(ScriptableObject.CreateInstance<AnimationStart>());
        animator.Behaviours.Add(ScriptableObject.CreateInstance<AnimationEnd>());
        animator.Behaviours.Add(ScriptableObject.CreateInstance<AnimationLength>());
        // With a kinematic body and no gravity, physics neither pushes nor drops the player; its
        // position is left to the game's own code.
        Rigidbody body = Player.AddComponent<Rigidbody>();
        body.isKinematic = true;
        body.useGravity = false;
        Player.AddComponent<Collider>();
        Player.AddComponent<PositionConstraint>();

        PlayerSoundEffect sound = Player.AddComponent<PlayerSoundEffect>();
        sound.AudioSource = Player.AddComponent<AudioSource>();
        // Mono clips at 44100 Hz: 22050 samples last 0.5 s and 44100 samples last 1 s.
        sound._audioClips.Add(AudioClip.Create("Collect_orb", 22050, 1, 44100, false));
        sound._audioClips.Add(AudioClip.Create("Collectible_pick", 44100, 1, 44100, false));

        Player.AddComponent<PlayerAnimationController>();
        PlayerAgent = Player.AddComponent<PlayerAgent>();
        PlayerAgent.Parameters.Type = Agent.AgentParameters.AgentType.player;
        PlayerAgent.Parameters.CapabilitiesMask = Agent.Capabilities.Move | Agent.Capabilities.Jump | Agent.Capabilities.Boost
            | Agent.Capabilities.Teleport | Agent.Capabilities.Trigger;

        PlayerInput input = Player.AddComponent<PlayerInput>();
        input.ParticleTap = Host.Prefab(() => Particles("ParticleTap"));
        input.CameraTransform = Camera.transform;
        input.CameraLocator = RootNamed("CameraLocator").transform;
        input.CameraFocusLocators = new[] { RootNamed("FocusLocator").transform, RootNamed("MenuLocator").transform };
        // Tile, drone and actionable layers give (1 << 8) | (1 << 13) | (1 << 15) = 41216. The
        // player's layer 9 and the beam layer 14 are not in it. The cast to LayerMask is needed
        // because SetValue rejects an int for a LayerMask field.
        SetField(input, "_layerMask", (LayerMask)((1 << TileLayer) | (1 << 13) | (1 << 15)));

        // The locator follows the player's position on all axes, and the camera target then takes
        // its height from the locator.
        PositionConstraint locatorConstraint = input.CameraLocator.gameObject.AddComponent<PositionConstraint>();
        locatorConstraint.AddSource(new ConstraintSource { sourceTransform = Player.transform, weight = 1f });
        locatorConstraint.constraintActive = true;
    }

    void BuildMenu()
    {
        GameObject menu = Root("MenuCanvas", true);
        Menu = menu.AddComponent<MenuController>();
        // LevelScore is not added here. It has to be present once MenuController is added, or
        // GetComponent gives null and the next line throws.
        Score = menu.GetComponent<LevelScore>();
        Score.Points.EndOrionLevelPoint = 500;
        Score.Points.EndKalambiLevelPoint = 750;
        Score.Points.EndTistiLevelPoint = 1000;
        Score.Points.TrophyPoint = 250;
        Score.Points.CollectiblePoint = 50;
        // Ten ascending thresholds, the same count as the rank sprites the victory screen gets.
        Score.ScorePerLevel = new[] { 600, 1500, 3000, 5000, 7500, 10500, 14000, 18000, 22500, 27500 };

        Menu.Buttons = Child(menu, "Buttons", Vector3.zero, 1f, true);
        Menu.CheckpointCanvas = Child(menu, "CheckpointCanvas", Vector3.zero, 1f, true);
        // The checkpoint canvas is inactive, so it stays hidden when the roots wake. Its button is
        // wired to BackToCheckpoint whether or not it is shown.
        Menu.CheckpointCanvas.SetActive(false);
        CheckpointButton = Ui<Button>(Menu.CheckpointCanvas, "BackToCheckpointButton");
        CheckpointButton.onClick.AddListener(Menu.BackToCheckpoint);
    }

    void BuildVictoryScreen()
    {
        GameObject screen = Root("VictoryScreen", true);
        Victory = screen.AddComponent<VictoryScreen>();
        screen.AddComponent<AudioSource>();
        // Eases from 0 to 1 over a time of 0 to 1.
        Victory.ScoreCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

        GameObject canvas = Child(screen, "VictoryCanvas", Vector3.zero, 1f, true);
        Victory.CanvasGroupVictory = canvas.AddComponent<CanvasGroup>();
        Ui<Image>(Child(canvas, "Panel", Vector3.zero, 1f, true), "FadeOut");
        Victory.TotalScoreForground = Ui<Image>(canvas, "TotalScoreForeground");
        Victory.LevelScoreForeground = Ui<Image>(canvas, "LevelScoreForeground");
        Victory.LevelScoreText = Ui<TextMeshProUGUI>(canvas, "LevelScoreText");
        Victory.TotalScoreText = Ui<TextMeshProUGUI>(canvas, "TotalScoreText");
        Victory.Lens = Ui<Image>(canvas, "Lens");
        Victory.RankImage = Ui<Image>(canvas, "RankImage");
        Victory.BackgroundRankImage = Ui<Image>(canvas, "BackgroundRankImage");
        Victory.RankNumberText = Ui<TextMeshProUGUI>(canvas, "RankNumberText");
        Victory.RankName = Ui<TextMeshProUGUI>(canvas, "RankName");
        Victory.NewHighScoreText = Ui<TextMeshProUGUI>(canvas, "NewHighScoreText");
        Victory.NewHighScoreText.gameObject.SetActive(false);
        // Ten sprites, named Rank 0 to Rank 9.
        Victory.RankSprites = Enumerable.Range(0, 10).Select(i => new Sprite { name = "Rank " + i }).ToArray();
        Victory.LevelUpParticle = Child(canvas, "LevelUpParticle", Vector3.zero, 1f, true).AddComponent<ParticleSystem>();

        Button skip = Ui<Button>(canvas, "SkipButton");
        skip.onClick.AddListener(Victory.SkipVictory);
        Victory.SkipButton = skip.gameObject;
        Victory.ButtonMenu = Ui<Button>(canvas, "ButtonMenu");
        // The menu and next buttons start non-interactable and are inactive with their canvas
        // until the screen is shown.
        Victory.ButtonMenu.interactable = false;
        Victory.ButtonMenu.onClick.AddListener(Game.GoToMenu);
        Victory.ButtonNext = Ui<Button>(canvas, "ButtonNext");
        Victory.ButtonNext.interactable = false;
        Victory.ButtonNext.onClick.AddListener(Game.GoToNextLevel);
        canvas.SetActive(false);
    }

    #endregion

    #region Helpers

    // a scene root, inactive until the whole scene is built
    GameObject Root(string name, bool ui = false)
    {
        // UI roots get a RectTransform from the start. Every root starts inactive until Build
        // wakes them all.
        GameObject root = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        root.SetActive(false);
        _roots.Add(root);
        return root;
    }

    GameObject RootNamed(string name)
    {
        // Throws InvalidOperationException when no root has the name. With duplicate names, the
        // first one made wins.
        return _roots.First(root => root.name == name);
    }

    static GameObject Child(GameObject parent, string name, Vector3 localPosition, float scale, bool ui = false)
    {
        GameObject child = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // The child is parented without keeping its world pose, then given a local position and a
        // uniform scale. Both are relative to the parent, so scales multiply down the hierarchy.
        child.transform.SetParent(parent.transform, false);
        child.transform.localPosition = localPosition;
        child.transform.localScale = Vector3.one * scale;
        return child;
    }

    static T Ui<T>(GameObject parent, string name) where T : Component
    {
        // A UI child at its parent's origin, with the component of type T added to it.
        return Child(parent, name, Vector3.zero, 1f, true).AddComponent<T>();
    }

    // a particle effect: a system with the two systems under it that the game colours
    static GameObject Particles(string name)
    {
        GameObject effect = new GameObject(name);
        effect.AddComponent<ParticleSystem>();
        // Three child systems, named "<name> 0" to "<name> 2".
        for (int i = 0; i < 3; i++)
        {
            Child(effect, name + " " + i, Vector3.zero, 1f).AddComponent<ParticleSystem>();
        }
        return effect;
    }

    // a private field the inspector sets ([SerializeField])
    static void SetField(object target, string field, object value)
    {
        // Only private instance fields are found. A misspelt name makes GetField return null, so
        // SetValue throws NullReferenceException. A value the field's type can't take throws
        // ArgumentException, for example an int given to a LayerMask field.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    #endregion
}
