// Dialogues, tutorial hints, the camera, cinematics and AR mode, played through the scenes LevelScene builds:
// DialogueLevel (tiles (0..2,0,0) with the ID_Info00 trigger at 0.5, ID_Info01 at 1.5 and ID_EndLevel at 2, a
// row (0..1,0,0.5) with a camera-focus zone at 0.5; no intro timeline), CameraIntro (tiles (0..1,0,0), an intro
// timeline, a dolly cart, the hand-hint prefab and a hint zone between the first two tiles) and 03_Tisti_06
// (the end cinematic; tiles (121,14,-1.5), the ID_EndLevel trigger at 121.5, then (122,14,-1.5) and
// (128,20.5,-1.5), where the cinematic walks the player).
using System;
using Cinemachine;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Playables;
using UnityEngine.UI;
using Vuforia;
using Xunit;

/// <summary>
/// Loads levels, drives them frame by frame through Host, and checks how dialogues, tutorial hints,
/// the camera rig, the intro and end cinematics, cinematic drones and AR mode behave. Shared
/// helpers make the input (Swipe, Click, scene.Tap), wait until play starts (Play) and compare
/// positions with a tolerance (Near, At). Most waits use Host.RunUntil with a frame budget, and the
/// assert fails if the condition never holds within that budget. DataManager.INSTANCE keeps the
/// inverted-X and AR settings across LevelScene.Load calls, so one test's later scenes see the
/// settings that its earlier scenes saved.
/// </summary>
public class PresentationTests : EngineTest
{
    // a finger drawn across the middle of the screen
    static void Swipe(Vector2 by)
    {
        // The second PointerDown comes with no PointerUp before it, so the held pointer is now at
        // from + by. For by = (200, 0) the drag runs from (540, 960) to (740, 960) and is held two
        // frames before release.
        Vector2 from = new Vector2(540f, 960f);
        Host.PointerDown(from);
        Host.Frame();
        Host.PointerDown(from + by);
        Host.Frames(2);
        Host.PointerUp();
        Host.Frame();
    }

    /// <summary>
    /// The tiles in these scenes lie at y = 0, so only x and z vary. For example, Tile(0.5f, 0f) is
    /// the point between tiles (0,0,0) and (1,0,0).
    /// </summary>
    static Vector3 Tile(float x, float z) { return new Vector3(x, 0f, z); }

    static LevelScene Play(string level, Action<LevelScene> setUp = null)
    {
        // setUp runs after Load and before any frame is stepped, so it can change components
        // before their first update. Play then fails unless the game starts playing within 600
        // frames.
        LevelScene scene = LevelScene.Load(level);
        setUp?.Invoke(scene);
        Assert.True(Host.RunUntil(() => scene.Game.Playing, 600));
        return scene;
    }

    /// <summary>
    /// Calls the Button's listeners directly, with no pointer event and no frame stepped, so any
    /// effect that needs no further frame can be asserted straight after.
    /// </summary>
    static void Click(Component button) { button.GetComponent<Button>().onClick.Invoke(); }

    static bool Near(Vector3 a, Vector3 b) { return (a - b).magnitude < 0.01f; }

    static bool At(TargetPosition element, float x, float y)
    {
        // an element stops gliding within TargetPosition.MagnitudeToReach (0.8) of its target
        return (element.GetComponent<RectTransform>().anchoredPosition - new Vector2(x, y)).magnitude < 1f;
    }

    // runs frames until the dialogue has typed part of its text, clicks its box (the whole text), clicks again (closed)
    static void ReadAndClose(DialogueBehavior dialogue, string text)
    {
        // Waits up to 120 frames for a fully opaque box with more than three characters typed.
        Assert.True(Host.RunUntil(() => dialogue.TextBox.canvasRenderer.GetAlpha() == 1f && dialogue.TextBox.text.Length > 3, 120));
        // Typing must still be unfinished here, so the first click below is the one that completes
        // the text.
        Assert.NotEqual(text, dialogue.TextBox.text);
        Click(dialogue);
        // The click puts the whole text in the box at once, with no frame stepped in between.
        Assert.Equal(text, dialogue.TextBox.text);
        Click(dialogue);
    }

    [Fact]
    public void ATriggerShowsADialogueChainThatPausesPlayAndItsEndResumesItAndAnEndLevelDialogueEndsTheLevel()
    {
        // DialogueLevel has no intro timeline, so Play returns as soon as the game starts.
        LevelScene scene = Play("DialogueLevel");
        DialogueManager manager = scene.Dialogues;
        DialogueBehavior first = manager.Tuto[0].Dialogues[0];
        DialogueBehavior second = manager.Tuto[0].Dialogues[1];
        DialogueBehavior end = manager.Tuto[1].Dialogues[0];

        // Walking onto the trigger at x = 0.5 pauses play within the same Tap call.
        scene.Tap(Tile(0.5f, 0f));
        Assert.False(scene.Game.Playing);
        ReadAndClose(first, "Welkom aan boord");
        // Destroyed components compare equal to null in Unity, so first == null means the box has
        // gone. The skip button glides to (-395, 50) while the chain goes on.
        Assert.True(Host.RunUntil(() => first == null && At(manager.SkipDialogueButton, -395f, 50f), 120));
        Assert.Equal(1, manager.CurrentDialogue);
        // StartDialogueFinished and Playing stay false between the two dialogues of one chain.
        Assert.False(scene.Game.StartDialogueFinished);
        Assert.False(scene.Game.Playing);

        ReadAndClose(second, "Tik op een tegel om te lopen");
        // After the chain's last dialogue the skip button glides down to y = -1300 and play
        // resumes. CurrentDialogue goes back to 0 and CurrentDialogueList moves on to the next
        // chain.
        Assert.True(Host.RunUntil(() => second == null && At(manager.SkipDialogueButton, -395f, -1300f), 120));
        Assert.True(scene.Game.StartDialogueFinished);
        Assert.True(scene.Game.Playing);
        Assert.Equal(0, manager.CurrentDialogue);
        Assert.Equal(1, manager.CurrentDialogueList);

        scene.Tap(Tile(1.5f, 0f));
        ReadAndClose(end, "Goed gedaan");
        // The victory canvas is already active when the end dialogue closes, before its box is
        // destroyed.
        Assert.True(scene.Victory.CanvasGroupVictory.gameObject.activeSelf);
        Assert.True(Host.RunUntil(() => end == null, 120));
        // CurrentDialogueList moves past the last list, and play stays stopped.
        Assert.Equal(2, manager.CurrentDialogueList);
        Assert.False(scene.Game.Playing);
    }

    [Fact]
    public void ADialogueWithoutATriggerOfItsOwnTypesTheTextItPickedAtRandom()
    {
        LevelScene scene = Play("DialogueLevel");
        string[] texts = { "Een", "Twee", "Drie", "Vier" };
        for (int i = 0; i < 4; i++)
        {
            // Each pass builds a complete dialogue box by hand: a RectTransform for
            // TargetPosition, one character sprite, an image, a text box and a TextAnimator with
            // "#" as its special character.
            GameObject box = new GameObject("Tuto Willekeurig", typeof(RectTransform));
            box.transform.SetParent(scene.Dialogues.transform, false);
            box.AddComponent<TargetPosition>();
            DialogueBehavior dialogue = box.AddComponent<DialogueBehavior>();
            dialogue.RandomText = true;
            dialogue.Texts.AddRange(texts);
            dialogue.CharacterSprites.Add(new Sprite());
            dialogue.CharacterImage = new GameObject("Character", typeof(RectTransform)).AddComponent<Image>();
            dialogue.TextBox = new GameObject("Text", typeof(RectTransform)).AddComponent<Text>();
            box.AddComponent<TextAnimator>().SpecialChars = new[] { "#" };
            // One frame runs before Show, so the new components have already had a frame to start.
            Host.Frame();

            dialogue.Show(true);
            // Show(true) fills the box with one of the four texts at once instead of typing it.
            string picked = dialogue.TextBox.text;
            Assert.Contains(picked, texts);
            Host.RunSeconds(1.5f);
            // After 1.5 s the text is unchanged, so nothing types over the picked text.
            Assert.Equal(picked, dialogue.TextBox.text);
            dialogue.Show(false);
            // Show(false) destroys the box within 60 frames, before the next pass builds a new
            // one.
            Assert.True(Host.RunUntil(() => dialogue == null, 60));
        }
    }

    [Fact]
    public void TheHintsWaitForTheFirstSwipeWhichSetsTheXAxisThenTheTapHintFadesOnTheFirstMoveAndAHintZoneShowsItAgain()
    {
        // Play is not used here, because play must not start until the first swipe.
        LevelScene scene = LevelScene.Load("CameraIntro");
        Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<TutoManager>() != null, 300));
        TutoManager swipeHint = UnityEngine.Object.FindObjectOfType<TutoManager>();
        Assert.Equal("Swipe om naar deze kant te kijken", swipeHint.IndicationText.text);
        Host.RunSeconds(2f);
        // Play has still not started two seconds after the swipe hint appeared, so the hint holds
        // the game until a swipe comes.
        Assert.False(scene.Game.Playing);

        // a swipe to the right: the camera turns the other way round
        Swipe(new Vector2(200f, 0f));
        // The inverted-X choice is saved in DataManager, where it outlives this scene.
        Assert.True(DataManager.INSTANCE.GetInvertedXControls());
        Assert.True(Host.RunUntil(() => scene.Game.Playing, 60));
        // The swipe hint is destroyed, and the TutoManager found next is the tap hint, shown at
        // full alpha.
        Assert.True(swipeHint == null);
        TutoManager tapHint = UnityEngine.Object.FindObjectOfType<TutoManager>();
        Assert.Equal(1f, tapHint.HandImage.canvasRenderer.GetAlpha());

        // a tap that does not move the player leaves the hint; the first move fades it
        Assert.Equal(new[] { Tile(0f, 0f) }, scene.Tap(Tile(0f, 0f)));
        Assert.Equal(1f, tapHint.HandImage.canvasRenderer.GetAlpha());
        // A raw press on tile (1,0,0) is used instead of scene.Tap, so frames are stepped by hand
        // and the fade can be caught midway, two frames after release.
        Host.PointerDown(Camera.main.WorldToScreenPoint(Tile(1f, 0f)));
        Host.Frame();
        Host.PointerUp();
        Host.Frames(2);
        float faded = tapHint.HandImage.canvasRenderer.GetAlpha();
        Assert.True(faded < 1f);
        // The walk crosses the hint zone between the first two tiles, which brings the hand back
        // to full alpha within 10 frames. The hint is destroyed within 30 frames after that.
        Assert.True(Host.RunUntil(() => tapHint.HandImage.canvasRenderer.GetAlpha() == 1f, 10));
        Assert.True(Host.RunUntil(() => tapHint == null, 30));
    }

    [Fact]
    public void WithoutAnIntroTheGameCameraStartsIdleTurnsItTheMenuAndAFocusZoneTakeItAwayAndASwipeTurnsAndZoomsIt()
    {
        // Lowering TimeBeforeActionIdle to 1 s lets the idle turn start within the 90-frame wait
        // below.
        LevelScene scene = Play("DialogueLevel", s => s.Player.GetComponent<PlayerAnimationController>().TimeBeforeActionIdle = 1f);
        Assert.Contains("Could not find playable asset : Animation/DialogueLevel", Log);
        // The timeline asset is missing, so the director stays off and the ParentConstraint drives
        // the camera from the start.
        Assert.False(scene.Camera.GetComponent<PlayableDirector>().enabled);
        ParentConstraint rig = scene.Camera.GetComponent<ParentConstraint>();
        Assert.True(rig.enabled);
        PlayerInput input = scene.Player.GetComponent<PlayerInput>();
        Transform target = scene.Game.CameraTarget;
        Vector3 start = target.position;

        // idle: the target turns around the locator until the player moves, then goes back
        Assert.True(Host.RunUntil(() => !Near(target.position, start), 90));
        Vector3 turning = target.position;
        Host.Frames(3);
        // The target still moves three frames later, so the idle turn is continuous rather than a
        // single jump.
        Assert.False(Near(target.position, turning));
        scene.Tap(Tile(0f, 0.5f));
        // Moving the player sends the target back to its start; only x and z are compared, to 3
        // decimals.
        Assert.Equal(start.x, target.position.x, 3);
        Assert.Equal(start.z, target.position.z, 3);

        input.MenuIsOpened();
        Host.Frame();
        // Opening the menu points constraint source 1 at MenuLocator after one frame, and closing
        // it points that source back at CameraFollower.
        Assert.Equal("MenuLocator", rig.GetSource(1).sourceTransform.name);
        input.MenuIsClosed();
        Host.Frame();
        Assert.Same(scene.Game.CameraFollower, rig.GetSource(1).sourceTransform);

        // the way to (1,0,0.5) crosses the camera-focus zone: the camera takes its place, then comes back
        Vector3 follow = scene.Camera.transform.position;
        scene.Tap(Tile(1f, 0.5f));
        // Once Tap returns, the walk has crossed the focus zone and the camera sits at the zone.
        // 2.5 s later it is back where it was, and the follower is active again.
        Assert.True(Near(scene.Camera.transform.position, scene.CameraFocusZone.transform.position));
        Host.RunSeconds(2.5f);
        Assert.True(Near(scene.Camera.transform.position, follow));
        Assert.True(scene.Game.CameraFollower.gameObject.activeSelf);

        Vector3 locator = input.CameraLocator.position;
        Vector3 before = target.position - locator;
        Swipe(new Vector2(300f, 200f));
        Vector3 after = target.position - locator;
        // The swipe orbits the target around the locator in the xz plane: the horizontal offset
        // changes direction but keeps its length to 3 decimals.
        Assert.False(Near(new Vector3(after.x, 0f, after.z), new Vector3(before.x, 0f, before.z)));
        Assert.Equal(new Vector2(before.x, before.z).magnitude, new Vector2(after.x, after.z).magnitude, 3);
        SpringJoint zoom = scene.Game.SpringJointCamera;
        // The swipe's vertical part zooms by setting the spring joint's min and max distances to
        // one value between 4 and 7.5.
        Assert.True(zoom.minDistance > 4f && zoom.minDistance < 7.5f);
        Assert.Equal(zoom.minDistance, zoom.maxDistance);
    }

    [Fact]
    public void AnIntroWaitsAsTheDollyCartSetterSaysAndTheSkipButtonCutsItShort()
    {
        LevelScene scene = LevelScene.Load("CameraIntro");
        // Removing TutoPrefab means no hint holds play back once the intro ends.
        scene.Game.TutoPrefab = null;
        scene.DollyCart.DialogueTrigger = true;
        PlayableDirector director = scene.Camera.GetComponent<PlayableDirector>();
        Host.RunSeconds(3f);
        Assert.True(director.enabled);
        Assert.False(scene.Game.CinematiqueFinished);
        // With DialogueTrigger set, the carts are still held 3 s in: the director runs, the
        // cinematic has not finished and CanStart is false.
        Assert.False(scene.DollyCart.GetComponent<CinemachineDollyCart>().CanStart);

        scene.DollyCart.StartCine = true;
        Host.RunSeconds(0.6f);
        // Within 0.6 s of StartCine, both the camera's cart and the virtual camera's cart may
        // start.
        Assert.True(scene.DollyCart.GetComponent<CinemachineDollyCart>().CanStart);
        Assert.True(scene.DollyCart.VirtualCamera.GetComponent<CinemachineDollyCart>().CanStart);
        Assert.False(scene.Game.CinematiqueFinished);
        Assert.True(Host.RunUntil(() => scene.Game.Playing, 40));
        // When play starts, the director and the Cinemachine brain are off and the
        // ParentConstraint takes the camera back.
        Assert.False(director.enabled);
        Assert.False(scene.Camera.GetComponent<CinemachineBrain>().enabled);
        Assert.True(scene.Camera.GetComponent<ParentConstraint>().enabled);
        Assert.True(Host.RunUntil(() => At(scene.SkipCinematicButton.GetComponent<TargetPosition>(), 0f, -300f), 120));

        // waiting for the start dialogue, which does not end: the skip button starts play at once
        scene = LevelScene.Load("CameraIntro");
        scene.Game.TutoPrefab = null;
        scene.DollyCart.WaitDialogueEnd = true;
        Host.RunSeconds(3f);
        Assert.False(scene.Game.CinematiqueFinished);
        Click(scene.SkipCinematicButton);
        Host.Frame();
        // The click starts play within one frame, and the cart never gets to start.
        Assert.True(scene.Game.Playing);
        Assert.False(scene.Camera.GetComponent<PlayableDirector>().enabled);
        Assert.True(scene.Camera.GetComponent<ParentConstraint>().enabled);
        Assert.False(scene.DollyCart.GetComponent<CinemachineDollyCart>().CanStart);
        Assert.True(Host.RunUntil(() => At(scene.SkipCinematicButton.GetComponent<TargetPosition>(), 0f, -300f), 120));
    }

    static DroneCinematicController Drone(DroneCinematicController.DroneMode mode, Vector3 position)
    {
        // Builds a gravity-free rigid body with a collider and a controller in the given mode,
        // pushing with a force of 10.
        GameObject drone = new GameObject("CinematicDrone");
        drone.transform.position = position;
        drone.AddComponent<Collider>();
        drone.AddComponent<Rigidbody>().useGravity = false;
        DroneCinematicController controller = drone.AddComponent<DroneCinematicController>();
        controller.Mode = mode;
        controller.Force = 10f;
        return controller;
    }

    [Fact]
    public void ACinematicDroneComesDownGlidesAndIsPushedGoesUpAndFallsOnCollision()
    {
        // Three drones are set well apart so that they never meet. The GoDown drone waits 0.5 s
        // and moves fast, the GoForward drone's target lies one unit ahead in z, and the Moving
        // drone sits 3 units above a wall.
        DroneCinematicController down = Drone(DroneCinematicController.DroneMode.GoDown, new Vector3(0f, 0f, 9f));
        down.DelayToGoDown = 0.5f;
        down.MoveSpeed = 100f;
        DroneCinematicController forward = Drone(DroneCinematicController.DroneMode.GoForward, new Vector3(20f, 0f, 0f));
        forward.TargetPosition = new Vector3(20f, 0f, 1f);
        DroneCinematicController moving = Drone(DroneCinematicController.DroneMode.Moving, new Vector3(40f, 0f, 0f));
        moving.EnableGravityOnCollision = true;
        GameObject wall = new GameObject("Wall");
        wall.transform.position = new Vector3(40f, -3f, 0f);
        wall.AddComponent<Collider>();

        Host.Frame();
        // After one frame the GoDown drone has been lifted to y = 500 above its spot at y = 0, the
        // Moving drone is already pushed downward, and the GoForward drone is still at rest.
        Assert.Equal(500f, down.transform.position.y, 3);
        Assert.True(moving.GetComponent<Rigidbody>().velocity.y < 0f);
        Assert.Equal(Vector3.zero, forward.GetComponent<Rigidbody>().velocity);

        // the moving drone falls under the wall's top: gravity takes over and the push stops
        Assert.True(Host.RunUntil(() => moving.GetComponent<Rigidbody>().useGravity, 120));
        // Mode becomes Nothing at the collision, so the controller stops pushing.
        Assert.Equal(DroneCinematicController.DroneMode.Nothing, moving.Mode);
        Assert.True(Host.RunUntil(() => forward.transform.position == forward.TargetPosition, 60));
        // The GoForward drone stops exactly on its target and then starts falling within 3 frames.
        Assert.True(Host.RunUntil(() => forward.GetComponent<Rigidbody>().velocity.y < 0f, 3));
        // The GoDown drone comes back down to its own spot (0, 0, 9) within 150 frames.
        Assert.True(Host.RunUntil(() => down.transform.position == new Vector3(0f, 0f, 9f), 150));

        // at its usual speed it rises to 500 above its spot in about two seconds, then is put away
        down.MoveSpeed = 4.5f;
        down.GoUp();
        Assert.True(Host.RunUntil(() => down.transform.position.y > 100f, 60));
        // After GoUp the drone passes y = 100 within 60 frames and is deactivated within 150
        // frames, ending exactly 500 above its spot.
        Assert.True(Host.RunUntil(() => !down.gameObject.activeSelf, 150));
        Assert.Equal(new Vector3(0f, 500f, 9f), down.transform.position);
    }

    [Fact]
    public void OnTheLastLevelTheEndTriggerPlaysTheEndCinematicThenEndsTheLevel()
    {
        LevelScene scene = Play("03_Tisti_06");
        EndCinematique cinematic = scene.EndCinematic;
        PlayableDirector director = cinematic.GetComponent<PlayableDirector>();
        Transform boss = cinematic.EnemyBoss;
        Vector3 bossStart = boss.position;
        // Tapping the ID_EndLevel trigger starts the cinematic and stops play in the same call.
        scene.Tap(new Vector3(121.5f, 14f, -1.5f));
        Assert.True(cinematic.PlayCine);
        Assert.False(scene.Game.Playing);
        Assert.True(cinematic.BlackFade.interactable);

        // The black fade reaches full alpha within 150 frames, and by then the camera brain is on.
        Assert.True(Host.RunUntil(() => cinematic.BlackFade.alpha >= 1f, 150));
        Assert.True(cinematic.CameraBrain.enabled);
        Assert.True(Host.RunUntil(() => director.state == PlayState.Playing, 90));
        // The time the timeline is first seen playing is the base for the 4 s timing checks below.
        float playing = Time.time;
        Assert.False(scene.Menu.Buttons.activeSelf);
        // The cinematic itself walks the player to (122, 14, -1.5) and then to (128, 20.5, -1.5),
        // with the menu buttons hidden meanwhile.
        Assert.True(Host.RunUntil(() => scene.PlayerTile == new Vector3(122f, 14f, -1.5f), 60));
        Assert.True(Host.RunUntil(() => scene.PlayerTile == new Vector3(128f, 20.5f, -1.5f), 180));
        Assert.True(Host.RunUntil(() => boss.position.y > bossStart.y + 0.05f, 420));
        Assert.True(Host.RunUntil(() => cinematic.Teleport.localScale.y > 8.5f, 30));
        // The boss has risen and the teleport has grown past 8.5 on y, and the victory canvas is
        // still hidden.
        Assert.False(scene.Victory.CanvasGroupVictory.gameObject.activeSelf);

        // the camera brain goes off 4 s before the timeline's end, and the level ends 4 s after it
        Assert.True(Host.RunUntil(() => !cinematic.CameraBrain.enabled, 120));
        Assert.True(Time.time - playing >= 15.9f);
        Assert.True(Host.RunUntil(() => director.state != PlayState.Playing, 150));
        // Victory is still hidden right after the timeline stops; it shows up within 150 frames,
        // then the level logs its end and the cinematic object is deactivated.
        Assert.False(scene.Victory.CanvasGroupVictory.gameObject.activeSelf);
        Assert.True(Host.RunUntil(() => scene.Victory.CanvasGroupVictory.gameObject.activeSelf, 150));
        Assert.Contains("[Level] 03_Tisti_06 finished", Log);
        Assert.True(Host.RunUntil(() => !cinematic.gameObject.activeSelf, 60));
    }

    [Fact]
    public void SkippingTheCreditsEndsTheLevelAtOnce()
    {
        LevelScene scene = Play("03_Tisti_06");
        scene.Tap(new Vector3(121.5f, 14f, -1.5f));
        Host.RunSeconds(2f);
        // SkipCreditButton is found as a child of the credits canvas group two seconds into the
        // cinematic.
        Click(scene.EndCinematic.CreditCanvasGroup.transform.Find("SkipCreditButton"));
        Assert.True(scene.Victory.CanvasGroupVictory.gameObject.activeSelf);
        Assert.False(scene.EndCinematic.gameObject.activeSelf);
        // Skipping pauses the director rather than stopping it, and the time scale is 1
        // afterwards.
        Assert.Equal(PlayState.Paused, scene.EndCinematic.GetComponent<PlayableDirector>().state);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void SwitchARSwapsTheCamerasSavesTheModeAndTheNextLevelOpensInAR()
    {
        LevelScene scene = Play("DialogueLevel");
        int moves = 0;
        // OnLevelMove is static, so the finally block removes this counter and later tests do not
        // count into it.
        Action moved = () => moves++;
        GameController.OnLevelMove += moved;
        try
        {
            // SwitchAR enables Vuforia and the AR camera and turns the scene camera off.
            // Camera.main then returns the AR camera, the mode is saved, and OnLevelMove fires
            // once.
            scene.Game.SwitchAR();
            Assert.True(VuforiaBehaviour.Instance.enabled);
            Assert.True(scene.Game.CameraAR.enabled);
            Assert.False(scene.Camera.enabled);
            Assert.Same(scene.Game.CameraAR, Camera.main);
            Assert.True(scene.Game.ARMode);
            Assert.True(DataManager.INSTANCE.GetARMode());
            Assert.Equal(1, moves);

            // the next level skips its intro (1.5 s) for the AR camera: its hints start once, at
            // once, and the first swipe starts play; without hints play starts at once
            scene = LevelScene.Load("CameraIntro");
            Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<TutoManager>() != null, 30));
            Host.RunSeconds(2f);
            // Two seconds after the hint appears there is still only one TutoManager, and the log
            // confirms the tuto routine started once.
            Assert.Single(UnityEngine.Object.FindObjectsOfType<TutoManager>());
            Swipe(new Vector2(200f, 0f));
            Assert.True(Host.RunUntil(() => scene.Game.Playing, 20));
            Assert.Single(Log, "Starting tuto routine");
            scene = LevelScene.Load("CameraIntro");
            scene.Game.TutoPrefab = null;
            // With no hint prefab, play starts within 30 frames. The intro virtual camera is gone,
            // and the saved AR mode has already switched the cameras in this fresh scene.
            Assert.True(Host.RunUntil(() => scene.Game.Playing, 30));
            Assert.Contains("Interupt cinematic (AR Mode)", Log);
            Assert.False(GameObject.Find("CMvcam1_Intro") != null);
            Assert.False(scene.Camera.GetComponent<CinemachineBrain>().enabled);
            Assert.True(VuforiaBehaviour.Instance.enabled && scene.Game.CameraAR.enabled);
            Assert.False(scene.Camera.enabled);

            scene.Game.SwitchAR();
            // Switching back turns Vuforia and the AR camera off, turns the scene camera on, saves
            // the mode as false, and fires a second move event.
            Assert.False(VuforiaBehaviour.Instance.enabled || scene.Game.CameraAR.enabled);
            Assert.True(scene.Camera.enabled);
            Assert.False(DataManager.INSTANCE.GetARMode());
            Assert.Equal(2, moves);
        }
        finally
        {
            GameController.OnLevelMove -= moved;
        }
    }
}
