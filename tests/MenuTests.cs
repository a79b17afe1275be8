// The main menu (with its play, character and world-select panels) and a world's level select, built with the
// objects these scenes hold and driven through the handlers that their buttons, triggers and colliders call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;
using UnityEngine.UI;
using Vuforia;
using Xunit;
using Worlds = PlayerDataSerializable.WorldsName;

/// <summary>
/// Builds the main menu and the level select from code under one inactive root. A test sets each
/// script's fields, then calls Open, so the scripts wake only after they are wired.
/// </summary>
public class MenuTests : EngineTest
{
    /// <summary>
    /// Every object that Make creates without a parent hangs under root. Root stays inactive until
    /// Open, so the components added to it do not wake early.
    /// </summary>
    readonly GameObject root;
    readonly Camera cam;
    /// <summary>
    /// Holds each MonoBehaviour added through Script. Open runs Fill on every one of them.
    /// </summary>
    readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
    /// <summary>
    /// The names of the buttons made by Clicked, in the order their onClick fired. Tests compare
    /// this list to see which menu buttons the code pressed, and when.
    /// </summary>
    readonly List<string> clicks = new List<string>();

    /// <summary>
    /// These fields are set by MainMenu or by LevelSelect. A test uses only the fields of the scene
    /// it builds.
    /// </summary>
    MainMenuManager menu;
    PlayMenu play;
    CharacterSelection character;
    CircleRotation hair;
    WorldSelectBehavior worlds;
    WorldSelection orion, kalambi;
    LevelSelectionManager levels;
    LevelSelection[] buttons;
    Transform[] spawns;

    /// <summary>
    /// Root is made inactive before any Add, so the camera made here also waits for Open. The tag
    /// lets Camera.main find it. FinishWorld and ShowTuto are static and other tests set them, so
    /// they are reset here. The FirebaseEvents object has no parent and is active at once.
    /// </summary>
    public MenuTests()
    {
        root = new GameObject("Scene");
        root.SetActive(false);
        cam = Add<Camera>("Camera");
        cam.tag = "MainCamera";
        GameController.FinishWorld = false;
        PlayMenu.ShowTuto = false;
        new GameObject("Firebase", typeof(FirebaseEvents));
    }

    /// <summary>An object of the scene (which wakes when the test opens it) with these components.</summary>
    GameObject Make(string name, Transform parent = null, params Type[] types)
    {
        // Each object gets a RectTransform, so anchoredPosition and UI components work on any of
        // them. A null parent means root.
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent ?? root.transform, false);
        foreach (Type type in types) go.AddComponent(type);
        return go;
    }

    T Add<T>(string name, Transform parent = null, params Type[] more) where T : Component
    {
        // The requested type is added after the extra types, and GetComponent returns the first
        // component that matches T.
        return Make(name, parent, more.Append(typeof(T)).ToArray()).GetComponent<T>();
    }

    T At<T>(string name, Vector3 position, params Type[] more) where T : Component
    {
        // The position is set in world space, after the object has been parented under root.
        T component = Add<T>(name, null, more);
        component.transform.position = position;
        return component;
    }

    T Script<T>(GameObject go) where T : MonoBehaviour
    {
        // Registering the script here is what lets Open fill its empty fields.
        T script = go.AddComponent<T>();
        scripts.Add(script);
        return script;
    }

    /// <summary>Gives each engine reference that a script leaves empty an object of its own, as in the scene.</summary>
    void Fill(object target)
    {
        // Only public instance fields are filled, and a field that already holds a value is kept.
        // A Camera field gets the shared cam. Any Transform, RectTransform included, gets the
        // transform of a new object. A component type from Host's assembly, or TargetPosition,
        // gets a new object carrying it. Other engine components, such as Button or AudioSource,
        // stay null.
        foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type type = f.FieldType;
            if (f.GetValue(target) != null) continue;
            if (type == typeof(GameObject)) f.SetValue(target, Make(f.Name));
            else if (type == typeof(Material)) f.SetValue(target, new Material { name = f.Name });
            else if (type == typeof(Sprite)) f.SetValue(target, new Sprite { name = f.Name });
            else if (type == typeof(Camera)) f.SetValue(target, cam);
            else if (typeof(Transform).IsAssignableFrom(type)) f.SetValue(target, Make(f.Name).transform);
            else if (typeof(Component).IsAssignableFrom(type) && (type.Assembly == typeof(Host).Assembly || type == typeof(TargetPosition)))
                f.SetValue(target, Make(f.Name, null, type).GetComponent(type));
        }
    }

    void Open()
    {
        // Fill runs before activation, and the objects it makes also go under root, so everything
        // wakes together with the fields already set.
        foreach (MonoBehaviour script in scripts) Fill(script);
        root.SetActive(true);
    }

    /// <summary>
    /// Converts through Camera.main, which is cam, and so works only after Open. Converting to
    /// Vector2 drops the depth.
    /// </summary>
    static Vector2 Screen(Component c) { return Camera.main.WorldToScreenPoint(c.transform.position); }

    /// <summary>
    /// 44100 × 60 samples at 44100 Hz gives a mono clip of 60 seconds.
    /// </summary>
    static AudioClip Clip(string name) { return AudioClip.Create(name, 44100 * 60, 1, 44100, false); }

    /// <summary>
    /// The DataManager's object has no parent, so it is active as soon as it is made, before the
    /// menu opens.
    /// </summary>
    static DataManager Save() { return new GameObject("DataManager", typeof(DataManager)).GetComponent<DataManager>(); }

    /// <summary>
    /// Positions count as equal within one unit.
    /// </summary>
    static bool Near(Vector2 a, Vector2 b) { return (a - b).magnitude < 1f; }

    /// <summary>
    /// True if any log line contains text as a substring.
    /// </summary>
    bool Logged(string text) { return Log.Any(line => line.Contains(text)); }

    Button Clicked(string name)
    {
        Button button = Add<Button>(name, null, typeof(Image));
        button.onClick.AddListener(() => clicks.Add(name));
        return button;
    }

    /// <summary>
    /// The dialogue carries an ActionableBehavior of type Tuto, one text and five character
    /// sprites.
    /// </summary>
    DialogueBehavior Dialogue(string name, string text, Transform parent = null)
    {
        DialogueBehavior dialogue = Script<DialogueBehavior>(Make(name, parent, typeof(ActionableBehavior)));
        dialogue.GetComponent<ActionableBehavior>().Type = ActionableBehavior.ActionableType.Tuto;
        dialogue.Texts.Add(text);
        dialogue.CharacterSprites.AddRange(Enumerable.Range(0, 5).Select(i => new Sprite()));
        return dialogue;
    }

    /// <summary>
    /// Presses at the target, moves right by the given pixels while still pressed, then releases. A
    /// frame follows each step so that each input state is read.
    /// </summary>
    static void Drag(Component target, float pixels)
    {
        Vector2 at = Screen(target);
        Host.PointerDown(at);
        Host.Frame();
        Host.PointerDown(at + new Vector2(pixels, 0f));
        Host.Frame();
        Host.PointerUp();
        Host.Frame();
    }

    /// <summary>The main menu scene: the menu manager with its splash, intro dialogue and sounds, the play menu,
    /// the character panel with a hair colour wheel and the world select with Orion (open) and Kalambi (locked).</summary>
    void MainMenu()
    {
        // The camera stays at the origin, and the objects that tests tap sit at z 10.
        Vector3 behind = new Vector3(0f, 0f, -5f);   // out of the pointer's way
        Make("EventSystem", null, typeof(EventSystem));
        menu = Script<MainMenuManager>(Make("MainMenu", null, typeof(AudioSource), typeof(CanvasGroup)));
        // The splash object is filled before Open, because the next lines use its SplashCanvas and
        // BlackBars.
        Fill(menu.Splash);
        menu.Splash.SplashCanvas.AddComponent<CanvasGroup>();
        // A timeline of 3 seconds: the first fact expects the splash to end at a time of at least
        // 3.
        menu.Splash.SplashCanvas.AddComponent<PlayableDirector>().playableAsset = new TimelineAsset { duration = 3 };
        Make("Bar", menu.Splash.BlackBars, typeof(Image));
        // The label's parent, Spelen, is what SetSelected receives later.
        menu.MainMenuButtonsArray = new[] { Add<TextMeshProUGUI>("Label", Make("Spelen").transform) };
        menu.MenuMusic = Add<AudioSource>("Music");
        menu.MenuMusic.clip = Clip("Theme");
        menu.BleepClips = new[] { Clip("Bleep") };
        menu.InfoClips = new[] { Clip("Info") };
        menu.LoadClips = new[] { Clip("Load") };
        menu.FirstTimeButton = new Collider2D[] { At<BoxCollider2D>("FirstTime", behind) };
        // These are made by Clicked, so a press on them shows up in clicks.
        menu.PlayButton = Clicked("Play");
        menu.CharacterButton = Clicked("Character");
        menu.WorldButton = Clicked("World");
        // The World button also gets a BoxCollider2D. worlds.WorldButton uses it, and the play
        // menu turns it off and on.
        menu.WorldButton.gameObject.AddComponent<BoxCollider2D>();
        menu.WorldButton.transform.position = behind;
        menu.Dialogues01 = Dialogue("Dialogues01", "Welkom bij de academie");

        play = Script<PlayMenu>(Make("PlayMenu", null, typeof(CanvasGroup), typeof(Animator)));
        play.PlanetScaleSpeed = 60f;
        // Ten sprites: rank 4 is expected to take the one at index 3.
        play._rankImages = Enumerable.Range(1, 10).Select(i => new Sprite()).ToArray();
        play.BackToMainMenu = Make("BackToMainMenu");
        play.BackToPlayMenu = Make("BackToPlayMenu");
        // Each back object's child 0 is the Frame and child 1 is the Button, which is why
        // GetChild(1) is used later.
        foreach (GameObject back in new[] { play.BackToMainMenu, play.BackToPlayMenu })
        {
            Make("Frame", back.transform);
            Add<Button>("Button", back.transform, typeof(Image));
        }
        // Players sits in front of the camera and has a collider, so Drag can hit it.
        play.Players = At<TargetPosition>("Players", new Vector3(0f, -3f, 10f), typeof(PlayerRotation), typeof(Collider));
        play.CharacterButton = menu.CharacterButton;
        play.WorldButton = menu.WorldButton;
        play.ScorebordButton = Clicked("Scoreboard");
        play.WorldInfoButtons = new[] { Make("WorldInfo") };
        play.WorldSelect = Make("WorldSelect").transform;
        // The play menu is expected to grow this scale to 650 and shrink it back to 500.
        play.WorldSelect.localScale = Vector3.one * 500f;
        // Found by name when the scoreboard test reads its anchored position.
        Make("ScoreBord");

        character = Script<CharacterSelection>(Make("Character"));
        character.Players = play.Players;
        character.CharacterButton = menu.CharacterButton;
        character.MaleGender = Add<Image>("Male", null, typeof(Button));
        character.FemaleGender = Add<Image>("Female", null, typeof(Button));
        character.FadeCylinder2 = Make("FadeCylinder2").transform;
        Add<MeshRenderer>("Cylinder", character.FadeCylinder2).material = new Material();
        character.LoginBackStart = Add<Button>("LoginBackStart", null, typeof(TextMeshProUGUI));
        character.SaveText = Add<Image>("SaveText", null, typeof(Button));
        character.LoginButton = Add<TargetPosition>("LoginButton", null, typeof(Button));
        Add<TextMeshProUGUI>("Label", character.LoginButton.transform);
        character.BackToMainMenuButton = Make("BackToMainMenuButton", null, typeof(Image), typeof(Button));

        hair = Script<CircleRotation>(At<RectTransform>("HairWheel", new Vector3(0f, 0f, 10f)).gameObject);
        // Twelve colours. The character test removes the last four and leaves eight.
        hair.ColorsList.AddRange(Enumerable.Range(0, 12).Select(i => new Color(i / 12f, 0.5f, 1f - i / 12f)));

        worlds = Script<WorldSelectBehavior>(Make("Worlds"));
        worlds.WorldsPreviewSprites.AddRange(new[] { new Sprite(), new Sprite(), new Sprite() });
        worlds.WorldSelectPrefab = Add<CanvasGroup>("WorldPanel");
        // The world panel starts hidden. Alpha shows whether a tapped world opened it.
        worlds.WorldSelectPrefab.alpha = 0f;
        worlds.WorldButton = menu.WorldButton.GetComponent<BoxCollider2D>();
        worlds.PanelWorldText = Add<TextMeshProUGUI>("WorldTitle", null, typeof(TextAnimatorTMPro));
        worlds.PanelWorldTextDescription = Add<TextMeshProUGUI>("WorldText", null, typeof(TextAnimatorTMPro));
        worlds.PanelWorldText.GetComponent<TextAnimatorTMPro>().SpecialChars = new[] { "#" };
        worlds.PanelWorldTextDescription.GetComponent<TextAnimatorTMPro>().SpecialChars = new[] { "#" };
        // The menu and the play menu share the one world select.
        menu.WorldManager = play.World = worlds;
        // Orion sits left of the centre and Kalambi right of it, both at depth 10.
        menu.OrionWorld = orion = World("Orion", Worlds.Orion, -3f);
        kalambi = World("Kalambi", Worlds.Kalambi, 3f);
        play.WorldCube = new[] { orion.gameObject, kalambi.gameObject };
        Open();
    }

    WorldSelection World(string name, Worlds world, float x)
    {
        // Registration order matters: Orion is added first, so its preview is sprite 0.
        // SceneToLoad becomes, for example, AreaSelectOrion.
        WorldSelection selection = Script<WorldSelection>(At<MeshRenderer>(name, new Vector3(x, 0f, 10f), typeof(Collider)).gameObject);
        selection.tag = "Pickup";
        selection.WorldSelected = world;
        selection.SceneToLoad = "AreaSelect" + name;
        selection.MenuManager = menu;
        selection.WorldSelect = worlds;
        worlds.Worlds.Add(selection.transform);
        worlds.WorldsBehaviors.Add(selection);
        return selection;
    }

    [Fact]
    public void FirstLaunchCreatesTheSaveThenPlaysTheSplashAndTheIntro()
    {
        // No DataManager is made before the menu. The asserts show that one exists afterwards,
        // with Orion's first level open and the first-start flag cleared.
        MainMenu();
        Assert.Equal(1, DataManager.INSTANCE.GetUnlockLevel(Worlds.Orion));
        Assert.False(DataManager.INSTANCE.GetFirstStart());
        Assert.True(PlayMenu.ShowTuto && menu.Splash.SplashCanvas.activeSelf);
        // While the splash runs, the event system is off.
        Assert.False(menu.CurrentEventSystem.enabled);

        Assert.True(Host.RunUntil(() => !menu.Splash.SplashCanvas.activeSelf, 200));
        Assert.True(Time.time >= 3f && menu.MenuMusic.isPlaying);
        // Nothing is pressed during the splash. By the time the intro text is complete, Play and
        // then Character have been pressed.
        Assert.Empty(clicks);
        Assert.True(Host.RunUntil(() => menu.Dialogues01.TextBox.text == "Welkom bij de academie", 200));
        Assert.Equal(new[] { "Play", "Character" }, clicks);
        Assert.False(menu.FirstTimeButton[0].enabled || menu.IsFirstStart);

        // Unlocking all levels reloads MainMenu and opens Tisti up to level 6.
        menu.UnlockAllLevels();
        Host.Frame();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(6, DataManager.INSTANCE.GetUnlockLevel(Worlds.Tisti));
    }

    [Fact]
    public void ALaunchAfterOrionWasStartedPlaysOnlyTheSplashWhichATouchCutsShort()
    {
        // A DataManager is made and destroyed before the menu is built, and OrionStarted is set.
        // The menu then starts with the event system on, and a tap cuts the splash short.
        UnityEngine.Object.Destroy(Save().gameObject);
        Host.Frame();
        PlayerPrefs.SetInt("OrionStarted", 1);
        MainMenu();
        Assert.True(menu.CurrentEventSystem.enabled);
        Host.Tap(new Vector2(500f, 500f));
        Assert.True(Host.RunUntil(() => !menu.Splash.SplashCanvas.activeSelf, 200));
        // The splash ends before 3 seconds, and its short theme is silenced.
        Assert.True(Time.time < 3f && menu.Splash.ShortTheme.volume == 0f);
        Host.RunSeconds(2f);
        Assert.True(menu.IsFirstStart);
        Assert.Empty(clicks);
    }

    [Fact]
    public void BackInTheMenuItShowsAtOnceAndItsButtonsWork()
    {
        Save();
        // With FinishWorld set, the menu skips the splash. The next frame clears the flag and
        // turns the event system off until Play and World have been pressed.
        GameController.FinishWorld = true;
        MainMenu();
        Assert.True(menu.IsFirstStart && menu.MenuMusic.isPlaying);
        Assert.False(menu.Splash.SplashCanvas.activeSelf);
        Host.Frame();
        Assert.False(GameController.FinishWorld || menu.CurrentEventSystem.enabled);
        Host.RunSeconds(1.7f);
        Assert.Equal(new[] { "Play", "World" }, clicks);
        Assert.True(menu.CurrentEventSystem.enabled);

        menu.GoToPlayAnalytics();
        menu.GoToScoreAnalytics();
        menu.GoToTotemAnalytics();
        menu.GoToInfoAnalytics();
        // Each page path must appear in the log, the root one included.
        Assert.True(new[] { "/", "/spelen", "/score", "/totem", "/info" }.All(page => Logged("pages=" + page + ")")));

        AudioSource sound = menu.GetComponent<AudioSource>();
        menu.Bleep();
        Assert.Same(menu.BleepClips[0], sound.clip);
        menu.SoundLanding();
        Assert.True(sound.clip == menu.LoadClips[0] && sound.isPlaying);

        TextMeshProUGUI label = menu.MainMenuButtonsArray[0];
        menu.EnableGlow(label);
        // The glow keyword is read on the material the label renders with. SetSelected clears it
        // and moves the Selector under the selected parent.
        Assert.True(label.materialForRendering.IsKeywordEnabled("GLOW_ON"));
        menu.SetSelected(label.transform.parent);
        Assert.False(label.materialForRendering.IsKeywordEnabled("GLOW_ON"));
        Assert.Same(label.transform.parent, menu.Selector.parent);

        // Each call flips the AlwaysMaxScore preference between 1 and 0.
        menu.ToggleMaxScore();
        Assert.Equal(1, PlayerPrefs.GetInt("AlwaysMaxScore"));
        menu.ToggleMaxScore();
        Assert.Equal(0, PlayerPrefs.GetInt("AlwaysMaxScore"));
        menu.QuitApplication();
        Assert.True(Logged("Quit"));

        menu.LoadLevel("AreaSelectOrion");
        // The loading canvas shows at once, and the scene changes on the next frame.
        Assert.True(menu.LoadingCanvas.gameObject.activeSelf);
        Host.Frame();
        Assert.Equal("AreaSelectOrion", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void PlayMenuShowsTheProgressAndMovesBetweenItsPanels()
    {
        DataManager data = Save();
        data.SetScore(120);
        data.SetPlayerRank(PlayerDataSerializable.PlayerRank.LuitenantCommandant);
        data.SetPlayerName("Lotte");
        MainMenu();
        Button backToMain = play.BackToMainMenu.GetComponentInChildren<Button>();
        backToMain.onClick.AddListener(() => clicks.Add("BackToMain"));
        Host.Frame();
        // The saved score, rank and name show as text. Rank 4 takes the fourth of the ten sprites.
        Assert.Equal(new[] { "120", "Luitenant Commandant", "Rang 4", "Welkom Lotte" },
            new[] { play.ScoreNumber.text, play.RankName.text, play.RankNumber.text, play.PlayerName.text });
        Assert.Same(play._rankImages[3], play.RankImage.sprite);

        // Going to the character panel locks the play menu's canvas group for about a second and
        // lets the character turn.
        play.GoToCharacter();
        Assert.False(play.GetComponent<CanvasGroup>().interactable);
        Assert.True(play.Players.GetComponent<PlayerRotation>().CanRotate);
        Assert.True(play.BackToPlayMenu.activeSelf && !play.BackToMainMenu.activeSelf && Logged("pages=/spelen/karakter)"));
        Host.RunSeconds(1f);
        Assert.True(play.GetComponent<CanvasGroup>().interactable);
        // Child 1 of BackToPlayMenu is the Button made beside its Frame.
        play.BackToPlayMenu.transform.GetChild(1).GetComponent<Button>().onClick.Invoke();
        Assert.False(play.Players.GetComponent<PlayerRotation>().CanRotate);
        Assert.True(play.BackToMainMenu.activeSelf && play.CharacterButton.interactable);

        play.GoToWorldSelect();
        Assert.True(orion.GetComponent<Collider>().enabled && kalambi.GetComponent<Collider>().enabled);
        // While worlds are shown, both world colliders are on and the World button is off, both as
        // a collider and as a Button.
        Assert.False(play.WorldButton.GetComponent<Collider2D>().enabled || play.WorldButton.interactable);
        Assert.True(play.WorldInfoButtons[0].activeSelf && play.PlanetBack.activeSelf && Logged("pages=/spelen/wereld)"));
        // Scale grows from 500 to 650 at PlanetScaleSpeed 60. The bound of 300 covers that.
        Assert.True(Host.RunUntil(() => Math.Abs(play.WorldSelect.localScale.x - 650f) < 0.01f, 300));
        Assert.True(Near(new Vector2(1457f, -330f), play.Players.GetComponent<RectTransform>().anchoredPosition));

        play.BackFromWorldSelect();
        // Going back disables the world colliders and the info button. The main menu's back button
        // stays locked until two seconds later.
        Assert.False(orion.GetComponent<Collider>().enabled || play.WorldInfoButtons[0].activeSelf || backToMain.interactable);
        Assert.True(play.WorldButton.GetComponent<Collider2D>().enabled && play.WorldButton.interactable);
        Assert.True(Host.RunUntil(() => Math.Abs(play.WorldSelect.localScale.x - 500f) < 0.01f, 300));
        Host.RunSeconds(2f);
        Assert.True(backToMain.interactable && play.ScorebordPlayMenuButton.interactable);

        play.GoToScoreboard();
        // BackToMain was pressed on the way back from the world select, and Scoreboard by
        // GoToScoreboard. The scoreboard panel moves one screen width to the left.
        Assert.Equal(new[] { "BackToMain", "Scoreboard" }, clicks);
        Assert.Equal(new Vector2(-1920f, 0f), GameObject.Find("ScoreBord").GetComponent<RectTransform>().anchoredPosition);
    }

    [Fact]
    public void CharacterGenderColoursRotationAndLogin()
    {
        Save();
        MainMenu();
        // Eight colours remain, 45 degrees apart.
        hair.ColorsList.RemoveRange(8, 4);
        Button female = character.FemaleGender.GetComponent<Button>();
        // The female button both records the gender and resets the wheel's selected material.
        female.onClick.AddListener(() =>
        {
            character.OnGenderClick(female.transform);
            hair.SetSelectedMaterial(false);
        });
        // The random button sits above the wheel, with a collider so a tap reaches it.
        RandomColor random = Script<RandomColor>(At<Image>("Random", new Vector3(0f, 4f, 10f), typeof(Button), typeof(BoxCollider2D)).gameObject);
        random.ColorSelector = hair;
        Fill(random);

        // The saved sex (a new save is male) is shown: the male button is taken, the female one is free.
        Host.RunSeconds(2f);
        Assert.True(Logged("geslacht=jongen") && female.interactable);
        Assert.False(character.MaleGender.GetComponent<Button>().interactable);

        // Dragging the wheel of eight colours from 0 to 100 degrees snaps it back to the colour at 90 degrees (ID 2);
        // dragging it on to 355 degrees snaps it to the full turn, the first colour.
        Vector2 centre = Screen(hair);
        // Each turn presses 200 pixels from the wheel's centre at the start angle, then at the end
        // angle. The knob handlers are called by hand after each frame, since no event trigger
        // calls them here.
        Action<float, float> turn = (from, to) =>
        {
            Host.PointerDown(centre + 200f * new Vector2((float)Math.Cos(from * Math.PI / 180), (float)Math.Sin(from * Math.PI / 180)));
            Host.Frame();
            hair.KnobDown();
            Host.PointerDown(centre + 200f * new Vector2((float)Math.Cos(to * Math.PI / 180), (float)Math.Sin(to * Math.PI / 180)));
            Host.Frame();
            hair.KnobDrag();
            Host.PointerUp();
            Host.Frame();
            hair.KnobEndDrag();
        };
        turn(0f, 100f);
        Assert.Equal(2, DataManager.INSTANCE.GetHairColorID());
        Assert.Equal(hair.ColorsList[2], hair.PlayerMaleMat.GetColor("_HairColor"));
        Assert.True(Logged("karakter_haarkleur=" + hair.ColorsList[2]));
        Host.RunSeconds(1f);
        turn(0f, -95f);
        Assert.Equal(0, DataManager.INSTANCE.GetHairColorID());
        Assert.Equal(hair.ColorsList[0], hair.PlayerMaleMat.GetColor("_HairColor"));

        female.onClick.Invoke();
        Host.RunSeconds(2f);
        Assert.Equal(PlayerDataSerializable.PlayerSex.Female, DataManager.INSTANCE.GetPlayerSex());
        Assert.True(Logged("geslacht=meisje"));
        Assert.Same(female.transform, character.GenderSelector.transform.parent);

        // The random button spins the wheel and saves where it stops, now as the girl's hair colour.
        Host.Tap(Screen(random));
        Host.RunSeconds(2.5f);
        Assert.Equal(hair.ColorsList[DataManager.INSTANCE.GetGirlHairColorID()], hair.PlayerFemaleMat.GetColor("_HairColor"));

        // The character turns while dragged only once the play menu allows it.
        Transform players = play.Players.transform;
        Drag(players, 100f);
        Assert.Equal(0f, players.localEulerAngles.y);
        players.GetComponent<PlayerRotation>().CanRotate = true;
        Drag(players, 100f);
        // 100 pixels × 0.1 × 400, converted with Deg2Rad, is about 69.81 degrees. The drag turns
        // the character backwards, so the angle wraps to about 290.19, checked to two decimals.
        Assert.Equal(360f - 100f * 0.1f * 400f * Mathf.Deg2Rad, players.localEulerAngles.y, 2);

        character.GoToLogin();
        Assert.True(Logged("pages=/spelen/karakter/inloggen)") && !character.BackToMainMenuButton.activeSelf);
        Assert.Equal("INLOGGEN", character.LoginButton.GetComponentInChildren<TextMeshProUGUI>().text);
        RectTransform login = character.LoginMenu.GetComponent<RectTransform>();
        // The login panel slides to the origin. LoginBack sends it back up to (0,1000) and turns
        // the back buttons around.
        Assert.True(Host.RunUntil(() => Near(login.anchoredPosition, Vector2.zero), 200));
        character.LoginBack();
        Assert.True(character.BackToMainMenuButton.activeSelf && !character.BackToCharMenuButton.activeSelf);
        Assert.True(Host.RunUntil(() => Near(login.anchoredPosition, new Vector2(0f, 1000f)), 200));
        Assert.True(character.LoginButton.GetComponent<Button>().interactable);
    }

    [Fact]
    public void WorldSelectOpensOnlyUnlockedWorldsAndLoadsTheirLevelSelect()
    {
        Save();
        MainMenu();
        Transform planet = Make("Planet").transform;
        // The sphere hangs under Pivot, under Planet, so the assert at the drag can see the planet
        // turning through its parent.
        PlanetRotation sphere = Script<PlanetRotation>(At<Collider>("Sphere", new Vector3(0f, 2f, 10f)).gameObject);
        sphere.tag = "Pickup";
        sphere.transform.SetParent(Make("Pivot", planet).transform);
        Fill(sphere);
        Host.Frame();
        // Materials are instanced with names that start with the asset's name, so only the prefix
        // is compared.
        Assert.StartsWith("WorldMat", orion.GetComponent<MeshRenderer>().material.name);
        Assert.StartsWith("WorldLockedMat", kalambi.GetComponent<MeshRenderer>().material.name);
        play.GoToWorldSelect();

        Host.Tap(Screen(kalambi));
        Host.RunSeconds(1f);
        // Kalambi is locked: the panel stays hidden and no info sound plays.
        Assert.True(worlds.WorldSelectPrefab.alpha == 0f && menu.GetComponent<AudioSource>().clip == null);

        Host.Tap(Screen(orion));
        Assert.Same(menu.InfoClips[0], menu.GetComponent<AudioSource>().clip);
        // The description is animated in, so the test waits with a bound of 900.
        Assert.True(Host.RunUntil(() => worlds.PanelWorldTextDescription.text.StartsWith("De academie van Orion"), 900));
        Assert.Equal("Orion", worlds.PanelWorldText.text);
        Assert.Same(worlds.WorldsPreviewSprites[0], worlds.WorldsPreviewImage.sprite);
        Assert.True(worlds.WorldSelectPrefab.alpha > 0.98f && worlds.GoToWortldButton.interactable);

        // A drag on the planet turns it, and the world rotator with it.
        Drag(sphere, 100f);
        Assert.NotEqual(Quaternion.identity, planet.localRotation);
        Assert.NotEqual(Quaternion.identity, worlds.WorldRotator.localRotation);

        worlds.GoToWorld();
        Assert.True(Logged("pages=/spelen/wereld_gebieden/orion)") && menu.LoadingCanvas.gameObject.activeSelf);
        Host.Frame();
        Assert.Equal("AreaSelectOrion", SceneManager.GetActiveScene().name);
    }

    /// <summary>A world's level select: six level buttons in a column, the avatar's spawn points on the image
    /// target (start and end of the walk to each level after the first), the loading panels and the avatar.</summary>
    void LevelSelect(Worlds world, DialogueManager dialogues = null)
    {
        levels = Script<LevelSelectionManager>(Make("LevelSelection"));
        levels.WorldSelected = world;
        levels.ManagerDialogue = dialogues;
        // Eighteen maxima, 100 to 1800, six for each world. LevelSelectionManager's lowercase
        // maxScores is used as it stands.
        levels.maxScores = Enumerable.Range(1, 18).Select(i => 100 * i).ToArray();
        levels.ARCamera = Add<Camera>("ARCamera");
        levels.PlayerMalePrefab = Host.Prefab(() =>
        {
            GameObject avatar = new GameObject("PlayerMale", typeof(Animator), typeof(PlayerLevelSelection));
            new GameObject("Body", typeof(SkinnedMeshRenderer)).transform.SetParent(avatar.transform);
            return avatar;
        });
        levels.LoadingCanvas = Add<CanvasGroup>("Loading", null, typeof(Animator));
        levels.UnLoadingCanvas = Add<CanvasGroup>("Unloading");
        Make("Fade", levels.LoadingCanvas.transform, typeof(Image));
        Make("Fade", levels.UnLoadingCanvas.transform, typeof(Image));
        levels.ImageTarget = Make("ImageTarget");
        Transform arrow = Make("Arrow").transform;
        buttons = Enumerable.Range(0, 6).Select(i =>
        {
            // Buttons stand in a column at y = 2i − 5, from −5 to 5, at depth 10.
            LevelSelection level = Script<LevelSelection>(At<MeshRenderer>("Level" + i, new Vector3(0f, 2f * i - 5f, 10f), typeof(Collider)).gameObject);
            // For Orion, taken as world 0 by the later assert, button 1 gives "0" + 1 + "_Orion_0"
            // + 2 = 01_Orion_02.
            level.LevelToLoad = "0" + ((int)world + 1) + "_" + world + "_0" + (i + 1);
            level.LevelText = Add<Text>("Text", Make("Badge", level.transform, typeof(Image)).transform);
            level.Arrow = arrow;
            levels.Selections.Add(level.GetComponent<MeshRenderer>());
            return level;
        }).ToArray();
        spawns = Enumerable.Range(0, 10).Select(i => Make("Spawn" + i, levels.ImageTarget.transform).transform).ToArray();
        for (int i = 0; i < 10; i += 2)
        {
            // Pair k = i/2 is the walk from button k to button k+1. The start is turned 90 degrees
            // and raised by 0.5, and both points sit 1 unit right of their buttons. ImageTarget
            // lies under root at the origin, so local positions equal world ones.
            spawns[i].localPosition = buttons[i / 2].transform.position + new Vector3(1f, 0.5f, 0f);
            spawns[i].localEulerAngles = new Vector3(0f, 90f, 0f);
            spawns[i + 1].localPosition = buttons[i / 2 + 1].transform.position + new Vector3(1f, 0f, 0f);
        }
        levels.PlayerSpawnList.AddRange(spawns);
        Open();
    }

    bool Unlocked(int level, bool unlocked = true)
    {
        string material = buttons[level].GetComponent<MeshRenderer>().material.name;
        // Both the Unlock flag and the material's name prefix must match the expected state.
        return buttons[level].Unlock == unlocked && material.StartsWith(unlocked ? "UnlockMat" : "LockedMat");
    }

    [Fact]
    public void LevelSelectOpensTheNewLevelWalksTheAvatarThereAndLoadsTheLevelClickedTwice()
    {
        DataManager data = Save();
        // Finishing levels 1 and 2 opens level 3. On the first frame it is selected but not yet
        // unlocked, and no avatar exists.
        data.UnlockNextLevel("01_Orion_01");
        data.UnlockNextLevel("01_Orion_02");
        LevelSelect(Worlds.Orion);
        Host.Frame();
        Assert.True(Unlocked(0) && Unlocked(1) && !buttons[2].Unlock && Unlocked(3, false) && Unlocked(4, false) && Unlocked(5, false));
        Assert.False(data.GetNewLevelUnlock(Worlds.Orion));
        Assert.Same(buttons[2], LevelSelection.SelectedLevel);
        Assert.Null(levels.ImageTarget.GetComponentInChildren<PlayerLevelSelection>());

        // A second later level 3 opens and the avatar, in its material, walks from the start of the path from
        // level 2 to its end at level 3, and stands there.
        Host.RunSeconds(1f);
        Assert.True(Unlocked(2));
        PlayerLevelSelection avatar = levels.ImageTarget.GetComponentInChildren<PlayerLevelSelection>();
        Animator animator = avatar.GetComponent<Animator>();
        Assert.Equal(90f, avatar.transform.localEulerAngles.y, 3);
        Assert.StartsWith("MaleMaterial", avatar.GetComponentInChildren<SkinnedMeshRenderer>().material.name);
        // The avatar starts at spawns[2], the start of the walk from button 1 to button 2.
        Assert.True((avatar.transform.localPosition - spawns[2].localPosition).magnitude < 0.01f && animator.GetFloat("WalkBlend") > 0f);
        Host.RunSeconds(1f);
        Assert.Equal(1f, animator.GetFloat("WalkBlend"));
        Host.RunSeconds(1f);
        Assert.Equal(spawns[3].localPosition, avatar.transform.localPosition);
        Assert.Equal(0f, animator.GetFloat("WalkBlend"));

        // A locked level can be selected but not loaded; an open one loads at the second click.
        Host.Tap(Screen(buttons[4]));
        Host.Tap(Screen(buttons[4]));
        Assert.True(LevelSelection.SelectedLevel == buttons[4] && !buttons[2].Selected);
        Host.Tap(Screen(buttons[1]));
        Assert.True(buttons[1].Selected && !buttons[4].Selected && !levels.UnLoadingCanvas.gameObject.activeSelf);
        Host.Tap(Screen(buttons[1]));
        Assert.True(Logged("pages=/spelen/wereld/orion/02)") && levels.UnLoadingCanvas.gameObject.activeSelf);
        Host.RunSeconds(1f);
        Assert.Equal("01_Orion_02", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void LevelSelectShowsScoresAgainstItsWorldsMaximaTistisFirstDialogueAndLoadsOnAVirtualButton()
    {
        DataManager data = Save();
        data.UnlockNextLevel("02_Kalambi_06");
        data.SetNewLevelUnlock(false, Worlds.Tisti);
        data.SetScoreLevel("03_Tisti_01", 325);
        // The Tisti area scene is loaded first, so the active scene can later be told apart from
        // MainMenu.
        SceneManager.LoadScene("AreaSelectTisti");
        Host.Frame();
        // The manager's first tutorial list holds the one dialogue made under it.
        DialogueManager dialogues = Script<DialogueManager>(Make("Dialogues"));
        DialogueBehavior first = Dialogue("Tisti01", "Welkom in Tisti", dialogues.transform);
        dialogues.Tuto.Add(new DialogueManager.DialogueList { Dialogues = new List<DialogueBehavior> { first } });
        LevelSelect(Worlds.Tisti, dialogues);
        Host.Frame();

        Assert.True(Host.RunUntil(() => first.TextBox.text == "Welkom in Tisti", 10));
        // While the dialogue runs, every level collider is off, so levels cannot be clicked.
        Assert.All(buttons, level => Assert.False(level.GetComponent<Collider>().enabled));
        Assert.True(Host.RunUntil(() => !dialogues.SkipDialogueButton.enabled, 200));
        Assert.True(Near(new Vector2(-100f, 50f), dialogues.SkipDialogueButton.GetComponent<RectTransform>().anchoredPosition));

        // Level 1 of Tisti (the 13th maximum, 1300) scored 325: 25 %, shown once the panels are in.
        Host.RunSeconds(3f);
        Assert.Equal("25%", buttons[0].LevelText.text);
        Assert.True(Unlocked(0) && Unlocked(1, false));

        // MainMenu is appended to the build list and its index is given to the virtual button. The
        // entry is removed afterwards, so later tests see the list unchanged.
        Host.BuildScenes.Add("MainMenu");
        LevelSelectVirtualButton virtualButton = Script<LevelSelectVirtualButton>(Make("VirtualButton", null, typeof(VirtualButtonBehaviour)));
        virtualButton.SceneToLoad = Host.BuildScenes.Count - 1;
        Host.Frame();
        virtualButton.OnButtonReleased(virtualButton.GetComponent<VirtualButtonBehaviour>());
        Host.Frame();
        Host.BuildScenes.RemoveAt(Host.BuildScenes.Count - 1);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }
}
