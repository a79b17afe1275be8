// The trophy room, the scoreboard and login panels, the info pages and web view, the device settings, the
// small components and the analytics, each built in code with the objects its scene would hold and driven
// through the handlers that its buttons, colliders and the engine call.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Firebase.Analytics;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// xUnit builds a new instance for each test, so every test gets its own root and camera; the
/// EngineTest constructor has already reset Host and pointed the save folder at a fresh temporary
/// path before this class's constructor runs.
/// </summary>
public class ExtrasTests : EngineTest
{
    /// <summary>
    /// Parent of every object made through Make; in Unity a component under an inactive hierarchy
    /// is not woken until it is activated, so tests can wire fields before Awake and Start run.
    /// </summary>
    readonly GameObject root;
    /// <summary>
    /// Point used for drags and taps; the button placed at the world origin, in front of the camera
    /// at z -10, is reached by a tap here.
    /// </summary>
    readonly Vector2 centre = new Vector2(540f, 960f);

    public ExtrasTests()
    {
        root = new GameObject("Scene");
        root.SetActive(false);
        // The camera goes under root too, so it is only live after Open; the MainCamera tag is
        // what lets Camera.main find it for WorldToScreenPoint.
        Camera cam = Make("Camera", null, typeof(Camera)).GetComponent<Camera>();
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0f, 0f, -10f);
    }

    GameObject Make(string name, Transform parent = null, params Type[] types)
    {
        // Every object gets a RectTransform, which is what lets At and the tests cast transforms
        // to RectTransform and read anchoredPosition.
        GameObject go = new GameObject(name, typeof(RectTransform));
        // A null parent means root; worldPositionStays is false, so local position, rotation and
        // scale are kept as set rather than adjusted to the parent.
        go.transform.SetParent(parent ?? root.transform, false);
        foreach (Type type in types) go.AddComponent(type);
        return go;
    }

    T Add<T>(string name, Transform parent = null) where T : Component
    {
        return Make(name, parent, typeof(T)).GetComponent<T>();
    }

    /// <summary>Gives each engine reference a script leaves empty its own object under parent, as the inspector would.</summary>
    T Fill<T>(T target, Transform parent)
    {
        // Only public instance fields are looked at; private serialized fields, properties and
        // arrays are left for the test to set by hand.
        foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type type = f.FieldType;
            // Fields already holding a value are skipped, so values a test set before calling Fill
            // (such as character.Scores) survive, and Fill can be called again on an object filled
            // earlier.
            if (f.GetValue(target) != null) continue;
            // GameObject fields get a plain child and Transform fields get that child's
            // RectTransform, each named after the field.
            if (type == typeof(GameObject)) f.SetValue(target, Make(f.Name, parent));
            else if (typeof(Transform).IsAssignableFrom(type)) f.SetValue(target, Make(f.Name, parent).transform);
            else if (typeof(Component).IsAssignableFrom(type) && (type.Assembly == typeof(Host).Assembly || type == typeof(TargetPosition)))
                f.SetValue(target, Make(f.Name, parent, type).GetComponent(type));
            else if (typeof(UnityEngine.Object).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
                f.SetValue(target, Activator.CreateInstance(type));
            // Components already carry their object's name from Make, so only the free-standing
            // engine objects are renamed here.
            if (f.GetValue(target) is UnityEngine.Object made && !(made is Component)) made.name = f.Name;
        }
        return target;
    }

    void Open()
    {
        // Activating root wakes every component made so far in one go; anything made outside root
        // was already active.
        root.SetActive(true);
    }

    /// <summary>Where a TargetPosition stops: within 0.8 of its target.</summary>
    static void At(float x, float y, Component c)
    {
        // The cast holds for any object built by Make; the 0.8 tolerance covers the easing that
        // never quite lands on the target.
        Vector2 p = ((RectTransform)c.transform).anchoredPosition;
        Assert.True((p - new Vector2(x, y)).magnitude <= 0.8f, c.name + " at " + p);
    }

    static float Alpha(Graphic g)
    {
        // Reads the canvas renderer's alpha, which can differ from the alpha of the graphic's
        // colour.
        return g.canvasRenderer.GetAlpha();
    }

    string Last(string prefix)
    {
        // Last with a predicate throws when no line matches, so a missing log line fails the test
        // instead of comparing against null.
        return Log.Last(line => line.StartsWith(prefix));
    }

    #region Trophy room
    ScrollTrophies TrophyRoom()
    {
        // Made outside root, so the data manager is active at once and holds the collectibles
        // before the room wakes.
        DataManager data = new GameObject("Data", typeof(DataManager)).GetComponent<DataManager>();
        // Five totems owned (ids 1 to 5) and a sixth known but not owned; with eight trophies this
        // gives the 5 of 8 the test expects.
        for (int id = 1; id <= 5; id++) data.AddCollectible(new CollectibleSerializable("Totem", id, true));
        data.AddCollectible(new CollectibleSerializable("Totem", 6, false));

        GameObject room = Make("Trophies", null, typeof(Collider));
        // The ring is made before Fill adds its children, so it is child 0, which the test reads
        // as the ring.
        Make("Ring", room.transform);
        ScrollTrophies scroll = Fill(room.AddComponent<ScrollTrophies>(), room.transform);
        string[] families = { "Orion", "Orion", "Orion", "Kalambi", "Kalambi", "Kalambi", "Tisti", "Tisti" };
        // Eight prefabs, three Orion, three Kalambi and two Tisti, named with their 1-based index;
        // each has a base child whose renderer is checked alongside the trophy's.
        scroll.TrophiesPrefabList = families.Select((family, i) => Host.Prefab(() =>
        {
            GameObject trophy = new GameObject("Trophies_" + family + (i + 1), typeof(MeshRenderer), typeof(MenuTrophy));
            new GameObject("Base" + family, typeof(MeshRenderer)).transform.SetParent(trophy.transform, false);
            return trophy;
        })).ToList();
        scroll.Found = "Gevonden: ";
        scroll.NotFound = "Niet gevonden: ";
        // Info0 to Info7, so the trophy name text shows which index is in front.
        scroll.InfoTrophy = families.Select((family, i) => "Info" + i).ToArray();
        Open();
        return scroll;
    }

    static string[] Materials(Transform ring, bool children = false)
    {
        // The name is cut at its first space because Unity names a renderer's instanced material
        // "Name (Instance)".
        return Enumerable.Range(0, ring.childCount)
            .Select(i => (children ? ring.GetChild(i).GetChild(0) : ring.GetChild(i)).GetComponent<Renderer>().material.name.Split(' ')[0]).ToArray();
    }

    static float Reach(Transform trophy)
    {
        // Distance from the ring's centre in its horizontal plane; height is ignored.
        return new Vector2(trophy.localPosition.x, trophy.localPosition.z).magnitude;
    }

    [Fact]
    public void TrophyRoomShowsTheOwnedTrophiesAndTurnsToTheOneReleasedOn()
    {
        ScrollTrophies room = TrophyRoom();
        Transform ring = room.transform.GetChild(0);
        Host.RunSeconds(0.6f);

        // Owned counts read 05 of /8, and each gauge is 5 / 8 = 0.625.
        Assert.Equal(8, ring.childCount);
        Assert.Equal(new[] { "05", "05", "/8" }, new[] { room.TrophyNumberOne.text, room.TrophyNumberTwo.text, room.TrophyMaxNumber.text });
        Assert.Equal(0.625f, room.TrophyGaugeOne.fillAmount, 4);
        Assert.Equal(0.625f, room.TrophyGaugeTwo.fillAmount, 4);
        // The first five trophies are unlocked, matching owned ids 1 to 5; the not-owned sixth
        // counts as locked like the last two.
        Assert.Equal(Enumerable.Range(0, 8).Select(i => i >= 5), ring.GetComponentsInChildren<MenuTrophy>().Select(t => t.Locked));
        string[] owned = { "UnlockedOrionMat", "UnlockedOrionMat", "UnlockedOrionMat", "UnlockedKalambiMat", "UnlockedKalambiMat", "LockedMat", "LockedMat", "LockedMat" };
        Assert.Equal(owned, Materials(ring));
        Assert.Equal(owned, Materials(ring, true));
        Assert.Equal("TotemOrion1", room.TrophyName.text);
        Host.Frames(90);
        // After settling, the front trophy stands out past 144 while the others keep a reach of
        // 100.
        Assert.True(Reach(ring.GetChild(0)) > 144f);
        Assert.Equal(100f, Reach(ring.GetChild(1)), 2);

        // Dragging 600 pixels to the left turns the ring 62.8 degrees; the release snaps it back to 45, trophy 7.
        Host.PointerDown(centre);
        Host.Frame();
        Host.PointerDown(centre - new Vector2(300f, 0f));
        Host.Frame();
        Host.PointerDown(centre - new Vector2(600f, 0f));
        Host.Frame();
        Assert.Equal(62.83f, ring.localEulerAngles.y, 1);
        Host.PointerUp();
        Host.Frames(90);
        // Eight trophies put one every 360 / 8 = 45 degrees; 62.83 is nearer 45 than 90, so the
        // ring snaps one step, bringing index 7 to the front.
        Assert.Equal(45f, ring.localEulerAngles.y, 1);
        Assert.Equal("Niet gevonden: Info7", room.TrophyName.text);
        Assert.True(Reach(ring.GetChild(7)) > 144f);
        Assert.True(Reach(ring.GetChild(0)) < 101f);

        room.GoForward();
        Assert.True(Host.RunUntil(() => room.TrophyName.text == "Gevonden: Info0", 150));
        // Index 0 sits at 0 or 360 degrees; a distance from 180 above 178 means the angle lies
        // within 2 degrees of either.
        Assert.True(Mathf.Abs(ring.localEulerAngles.y - 180f) > 178f);
        room.GoBack();
        Assert.True(Host.RunUntil(() => room.TrophyName.text == "Niet gevonden: Info7", 150));

        room.UnlockAll();
        Assert.All(ring.GetComponentsInChildren<MenuTrophy>(), t => Assert.False(t.Locked));
        // Unlocking picks each trophy's material from its own family, so the last three now differ
        // instead of all reading LockedMat.
        string[] all = { "UnlockedOrionMat", "UnlockedOrionMat", "UnlockedOrionMat", "UnlockedKalambiMat", "UnlockedKalambiMat", "UnlockedKalambiMat", "UnlockedTistiMat", "UnlockedTistiMat" };
        Assert.Equal(all, Materials(ring));
        Assert.Equal(all, Materials(ring, true));
    }
    #endregion

    #region Scoreboard and login
    Scoreboard Board()
    {
        // Created outside root, so the data manager is live before the menus wake.
        new GameObject("Data", typeof(DataManager));
        MainMenuManager menu = Make("MainMenu", null, typeof(AudioSource)).AddComponent<MainMenuManager>();
        // Fill returns its target, so the menu is filled first and its Splash object, made by that
        // call, is filled in turn.
        Fill(Fill(menu, menu.transform).Splash, menu.transform);

        Scoreboard board = Make("Scoreboard").AddComponent<Scoreboard>();
        // Ten rank sprites; rank n uses index n - 1, which the row test checks.
        board.RankSprite = Enumerable.Range(1, 10).Select(i => new Sprite { name = "Rank" + i }).ToArray();
        board.ScoreInfoPrefab = Host.Prefab(() =>
        {
            ScoreInfo row = new GameObject("Row", typeof(RectTransform)).AddComponent<ScoreInfo>();
            // Set before Fill because Fill leaves array fields alone; the row test reads the
            // second gauge.
            row.XPGauge = new[] { Add<Image>("Gauge", row.transform), Add<Image>("Gauge2", row.transform) };
            // Highlight starts hidden on the prefab, so only rows that switch it on show it.
            Fill(row, row.transform).HighlightPlayer.gameObject.SetActive(false);
            return row.gameObject;
        }).GetComponent<ScoreInfo>();
        Fill(board, board.transform);
        ((RectTransform)board.LoginMenu.transform).anchoredPosition = new Vector2(0f, 1000f);

        CharacterSelection character = Make("Character").AddComponent<CharacterSelection>();
        character.Scores = board;
        // The character screen shares the scoreboard's API object, so logging out on one is seen
        // by the other.
        character.JalmetiaAPI = board.JalmetiaAPI;
        Fill(character, character.transform);
        ((RectTransform)character.LoginMenu.transform).anchoredPosition = new Vector2(0f, 1000f);
        character.LoginBackStart.gameObject.AddComponent<TextMeshProUGUI>();
        foreach (Graphic g in new Graphic[] { character.SaveText, character.MaleGender, character.FemaleGender }) g.gameObject.AddComponent<Button>();
        Add<MeshRenderer>("Cylinder", character.FadeCylinder2).material = new Material();
        // Each login button gets a Button and a TextMeshPro label child, which the test finds with
        // GetComponentInChildren.
        foreach (TargetPosition login in new[] { board.LoginButton, character.LoginButton })
        {
            login.gameObject.AddComponent<Button>();
            Add<TextMeshProUGUI>("Label", login.transform);
        }
        // The frame child comes before the button child; the test reaches the button through
        // GetComponentInChildren.
        foreach (GameObject back in new[] { board.BackToMainMenuButton, character.BackToMainMenuButton })
        {
            Make("Frame", back.transform);
            Make("Button", back.transform, typeof(Image), typeof(Button));
        }
        Open();
        // One frame is run after activation before the board is handed back, so every test begins
        // from the same started state.
        Host.Frame();
        return board;
    }

    [Fact]
    public void LoginPanelsOpenCloseAndLogOutWhileSignedOut()
    {
        Scoreboard board = Board();
        // Only one CharacterSelection is built in Board, so INSTANCE is the one wired there.
        CharacterSelection character = CharacterSelection.INSTANCE;
        TextMeshProUGUI boardLabel = board.LoginButton.GetComponentInChildren<TextMeshProUGUI>();

        board.GoToLogin();
        Host.RunSeconds(1.5f);
        Assert.Equal("INLOGGEN", boardLabel.text);
        At(700f, 700f, board.LoginButton);
        At(0f, 0f, board.LoginMenu);
        Assert.False(board.LoginButton.GetComponent<Button>().interactable);
        // Comparing tuples checks both alphas in one assertion: message faded out, panel shown.
        Assert.Equal((0f, 1f), (Alpha(board.LogginMessage), Alpha(board.Panel)));
        Assert.True(board.BackToScoreboardButton.activeSelf);
        Assert.False(board.BackToMainMenuButton.activeSelf);

        board.LoginBack();
        Host.RunSeconds(1.5f);
        At(700f, 435f, board.LoginButton);
        At(0f, 1000f, board.LoginMenu);
        Assert.True(board.LoginButton.GetComponent<Button>().interactable);
        Assert.True(board.BackToMainMenuButton.GetComponentInChildren<Button>().interactable);
        Assert.False(board.BackToScoreboardButton.activeSelf);
        Assert.Equal((1f, 0f), (Alpha(board.LogginMessage), Alpha(board.Panel)));
        Assert.False(board.Panel.raycastTarget);

        board.SetAlreadyLogin();
        Assert.Equal("Welkom Kadet \nJe bent al ingelogd", board.AlreadyLogginTMPro.text);
        Assert.Equal("UITLOGGEN", boardLabel.text);
        // Logging out while not logged in still resets the panel, the label and the player name.
        board.Logout();
        Assert.Equal((1f, false), (board.Login.alpha, board.AlreadyLogin.gameObject.activeSelf));
        Assert.Equal("INLOGGEN", boardLabel.text);
        Assert.Equal("Welkom", character.PlayerName.text);
        Assert.False(board.JalmetiaAPI.IsLogged);

        character.GoToLogin();
        Host.RunSeconds(1.5f);
        At(557f, -330f, character.Players);
        At(700f, 700f, character.LoginButton);
        At(0f, 350f, character.Gender);
        At(0f, 0f, character.LoginMenu);
        Assert.Equal(0f, Alpha(character.CharacterTitle));
        Assert.True(character.BackToCharMenuButton.activeSelf);
        Assert.False(character.BackToMainMenuButton.activeSelf);

        character.LoginBack();
        Host.RunSeconds(2.5f);
        At(-320f, -330f, character.Players);
        At(700f, 435f, character.LoginButton);
        At(-210f, 0f, character.HairColorPicker);
        At(0f, 1000f, character.LoginMenu);
        Assert.False(MainMenuManager.INSTANCE.SkipLoginButton.activeSelf);
        Assert.True(character.BackToMainMenuButton.GetComponentInChildren<Button>().interactable);
        Assert.Equal((1f, 1f), (Alpha(character.CharacterTitle), Alpha(character.PlayerBackground)));
    }

    [Fact]
    public void ScoreboardRowsShowTheRankOfEachScoreAndHighlightThePlayer()
    {
        Scoreboard board = Board();
        // The private static event is read by reflection and called as the server's callback
        // would; a null value here means no handler is subscribed, and the call below would throw.
        Action<string, int, bool> send = (Action<string, int, bool>)typeof(JalmetiaExample)
            .GetField("OnGetScoreBoard", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        send("Anna", 1000, false);
        send("Bram", 2000, true);
        send("Daan", 6000, false);
        send("Fien", 50000, false);

        Assert.True(board.ScoreboardText.activeSelf);
        Assert.False(board.LogginMessage.gameObject.activeSelf);
        ScoreInfo[] rows = board.ScrollContent.GetComponentsInChildren<ScoreInfo>();
        Assert.Equal(new[] { "Anna 1000", "Bram 2000", "Daan 6000", "Fien 50000" }, rows.Select(r => r.PlayerNameText.text + " " + r.ScoreText.text));
        // 1000 and 2000 both give rank 1, 6000 gives rank 2 and 50000 the top rank 10.
        Assert.Equal(new[] { "1 Kadet", "1 Kadet", "2 Aspirant Luitenant", "10 Orion Vloot Admiraal" },
            rows.Select(r => r.RankNumberText.text + " " + r.RankNameText.text));
        Assert.Equal(new[] { 0, 0, 1, 9 }.Select(i => board.RankSprite[i]), rows.Select(r => r.RankImage.sprite));
        Assert.Equal(new[] { 0.5f, 1f, 0.719f }, new[] { 0, 1, 2 }.Select(i => (float)Math.Round(rows[i].XPGauge[1].fillAmount, 3)));
        // Only Bram was sent with the player flag, so only the second row is highlighted.
        Assert.Equal(new[] { false, true, false, false }, rows.Select(r => r.HighlightPlayer.gameObject.activeSelf));
    }
    #endregion

    #region Info pages and web view
    [Fact]
    public void InfoPagesWrapBothWaysAndGainAddedPages()
    {
        InfoMenuManager info = Make("Info").AddComponent<InfoMenuManager>();
        info.Informations = Add<TargetPosition>("Informations", info.transform);
        GameObject[] pages = Enumerable.Range(0, 3).Select(i => Make("Page" + i, info.Informations.transform)).ToArray();
        info.InfosTemplate = Host.Prefab(() =>
        {
            GameObject page = new GameObject("Template", typeof(RectTransform));
            foreach (string part in new[] { "Text", "Link", "Date" }) Add<TextMeshProUGUI>(part, page.transform);
            return page;
        });
        Open();
        Host.Frame();
        // Runs a move, waits for the slide to finish and returns the x position rounded to the
        // nearest 10, so easing leftovers do not matter.
        Func<Action, float> go = move =>
        {
            move();
            Host.RunSeconds(1.5f);
            return Mathf.Round(((RectTransform)info.Informations.transform).anchoredPosition.x / 10f) * 10f;
        };

        // Pages sit 1920 apart, so page 1 is at -1920 and page 2 at -3840.
        Assert.Equal(-1920f, go(info.GoNextInfo));
        info.DisableEventInfos();
        Assert.Equal(-3840f, go(info.GoNextInfo));
        info.DisableEventInfos();
        // Disabling after each move leaves only the page now shown active.
        Assert.Equal(new[] { false, false, true }, pages.Select(p => p.activeSelf));
        // Next from the last page wraps to 0 and turns page 0 back on; previous from page 0 wraps
        // to the last.
        Assert.Equal(0f, go(info.GoNextInfo));
        Assert.True(pages[0].activeSelf);
        Assert.Equal(-3840f, go(info.GoPreviousInfo));
        Assert.Equal(-1920f, go(() => info.GoToInfo(1)));
        Assert.Equal(-3840f, go(info.GoNextInfo));
        // GoToInfo counts from 0, so 3 is past the three pages and the position stays at -3840.
        Assert.Equal(-3840f, go(() => info.GoToInfo(3)));

        info.AddInfo();
        Transform added = info.Informations.transform.GetChild(3);
        // The added page is placed one step past the last, 3 x 1920 = 5760, so Next now reaches
        // -5760 before wrapping.
        Assert.Equal(new Vector3(5760f, -40f, 0f), added.localPosition);
        Assert.Equal("www.blablabla.com", added.GetChild(1).GetComponent<TextMeshProUGUI>().text);
        Assert.Equal(-5760f, go(info.GoNextInfo));
        Assert.Equal(0f, go(info.GoNextInfo));

        info.OpenURL("https://www.example.org");
        Assert.Contains("OpenURL https://www.example.org", Log);
    }

    [Fact]
    public void JalmetiaInfoOpensItsPageInTheWebViewAfterTheLocalPageIsCopied()
    {
        string assets = Application.streamingAssetsPath;
        Directory.CreateDirectory(assets);
        // Files are written where the game reads streaming assets; the web view copies them into
        // the save folder.
        foreach (string ext in new[] { ".jpg", ".js", ".html" }) File.WriteAllText(Path.Combine(assets, "welkom" + ext), "page" + ext);
        WebView web = Make("WebView").AddComponent<WebView>();
        web.Url = "welkom.html";
        Fill(web, web.transform);
        JalmetiaInfo link = Make("Jalmetia").AddComponent<JalmetiaInfo>();
        link.Url = "https://www.jalmetia.nl";
        Fill(link, link.transform);
        Open();
        Host.Frame();
        Directory.Delete(assets, true);

        WebViewObject view = GameObject.Find("WebViewObject").GetComponent<WebViewObject>();
        // The local page is loaded from the copy in the save folder, not from streaming assets.
        string local = "CallOnLoaded[file://" + Path.Combine(SaveFolder, "welkom.html") + "]";
        string remote = "CallOnLoaded[https://www.jalmetia.nl]";
        Assert.Equal("page.js", File.ReadAllText(Path.Combine(SaveFolder, "welkom.js")));
        Assert.Equal(local, Last("CallOnLoaded"));
        Assert.False(view.GetVisibility());

        link.URLButton.onClick.Invoke();
        Host.Frame();
        Assert.Equal(remote, Last("CallOnLoaded"));
        Assert.True(view.GetVisibility());
        Assert.True(web.BackgroundInfo.activeSelf);
        web.GoBackInfo.onClick.Invoke();
        Assert.Equal(local, Last("CallOnLoaded"));
        web.GoForward.onClick.Invoke();
        Assert.Equal(remote, Last("CallOnLoaded"));

        // The first Escape goes back a page and leaves the view visible; the second, with no page
        // behind, closes the view and both backgrounds.
        Host.KeyDown(KeyCode.Escape);
        Host.Frame();
        Assert.Equal(local, Last("CallOnLoaded"));
        Assert.True(view.GetVisibility());
        Host.KeyDown(KeyCode.Escape);
        Host.Frame();
        Assert.False(view.GetVisibility() || web.BackgroundInfo.activeSelf || web.BackgroundImage.gameObject.activeSelf);

        link.URLButton.onClick.Invoke();
        // The background image is turned on by hand to show that closing hides it even when shown.
        web.BackgroundImage.gameObject.SetActive(true);
        web.CloseInfo.onClick.Invoke();
        Assert.False(view.GetVisibility() || web.BackgroundInfo.activeSelf || web.BackgroundImage.gameObject.activeSelf);
    }
    #endregion

    [Fact]
    public void QualityFollowsTheMemorySizeAndTheGyroSwaysThePanel()
    {
        GameObject extra = Make("Glow");
        extra.tag = "ExtraEffects";
        Open();
        int memory = SystemInfo.systemMemorySize;
        // Each new setter reads the memory size when it wakes: 1024 gives level 0, 2048 level 1
        // and 4096 level 2, and the tagged effect stays on only at 4096.
        foreach ((int size, int level, bool shown) in new[] { (1024, 0, false), (4096, 2, true), (2048, 1, false) })
        {
            // Switched back on each pass so every setter's hiding is seen fresh.
            extra.SetActive(true);
            SystemInfo.systemMemorySize = size;
            new GameObject("Quality", typeof(QualitySettingSetter));
            Assert.Equal((level, shown), (QualitySettings.GetQualityLevel(), extra.activeSelf));
        }
        // The memory size is static, so it is restored for later tests.
        SystemInfo.systemMemorySize = memory;

        new GameObject("Effects", typeof(EffectsManager));
        GameObject panel = Make("Panel");
        ((RectTransform)panel.transform).anchoredPosition = new Vector2(10f, 20f);
        panel.AddComponent<GyroEffect>();
        Host.SetGyroAttitude(new Quaternion(0.1f, 0.2f, 0f, 0.97f));
        Host.Frames(2);
        Assert.True(Input.gyro.enabled);
        // The tilted attitude moves the panel from (10, 20) to about (-9.4, 29.7).
        At(-9.4f, 29.7f, panel.transform);
        EffectsManager.GyroEnabled = false;
        Host.SetGyroAttitude(Quaternion.identity);
        Host.Frames(2);
        // With gyro effects off, a new attitude leaves the panel where it was.
        At(-9.4f, 29.7f, panel.transform);
        // Static, so it is switched back on for later tests.
        EffectsManager.GyroEnabled = true;
    }

    [Fact]
    public void ColliderButtonPressesOnceFollowTargetEasesAndTheEyesBlink()
    {
        int clicks = 0;
        Button[] buttons = new[] { 0f, 3f }.Select(x =>
        {
            GameObject go = Make("Button" + x, null, typeof(Image), typeof(Button), typeof(BoxCollider2D), typeof(ColliderButton));
            go.transform.position = new Vector3(x, 0f, 0f);
            go.GetComponent<Image>().sprite = new Sprite { name = "Normal" };
            Button button = go.GetComponent<Button>();
            button.spriteState = new SpriteState { pressedSprite = new Sprite { name = "Pressed" } };
            button.onClick.AddListener(() => clicks++);
            return button;
        }).ToArray();
        // The right button is not interactable; a tap on it should neither click nor leave its
        // collider on.
        buttons[1].interactable = false;
        Transform target = Make("Target").transform;
        target.position = new Vector3(10f, 0f, 0f);
        FollowTarget follower = Make("Follower").AddComponent<FollowTarget>();
        follower.TargetTransform = target;
        Blinking blinking = Make("Head").AddComponent<Blinking>();
        blinking.eyes = Make("Eyes");
        Open();

        Host.Frame();
        float started = Time.time;
        // The follower closes a tenth of the gap each frame: 0 + 0.1 x 10 = 1, then 1 + 0.1 x 9 =
        // 1.9.
        Assert.Equal(1f, follower.transform.position.x, 4);
        Host.Frame();
        Assert.Equal(1.9f, follower.transform.position.x, 4);

        Assert.False(buttons[0].enabled);
        Host.Tap(centre);
        Host.Tap(centre);
        // Two taps give one click: the button presses only once.
        Assert.Equal(1, clicks);
        Assert.True(buttons[0].enabled);
        Assert.Equal("Normal", buttons[0].image.sprite.name);
        Host.Tap(Camera.main.WorldToScreenPoint(buttons[1].transform.position));
        Assert.Equal(1, clicks);
        Assert.False(buttons[1].GetComponent<BoxCollider2D>().enabled);

        // Eyes close 2 s after start, reopen 0.15 s later and close again 2 s after that, at 4.15
        // s.
        Assert.True(Host.RunUntil(() => !blinking.eyes.activeSelf));
        Assert.Equal(2f, Time.time - started, 1);
        Assert.True(Host.RunUntil(() => blinking.eyes.activeSelf));
        Assert.Equal(2.15f, Time.time - started, 1);
        Assert.True(Host.RunUntil(() => !blinking.eyes.activeSelf));
        Assert.Equal(4.15f, Time.time - started, 1);
    }

    [Fact]
    public void TextAnimatorsPutInTheRankAndTypeTagsWhole()
    {
        new GameObject("Data", typeof(DataManager));
        Text rank = Make("Rank", null, typeof(Text)).GetComponent<Text>();
        rank.text = "Je rang: <huidige speler rang>";
        rank.gameObject.AddComponent<TextAnimator>();
        // a TextMeshPro animator on a dialogue, whose text holds a tag
        TextMeshProUGUI dialogue = Make("Dialogue", null, typeof(TextMeshProUGUI), typeof(TutoBehavior)).GetComponent<TextMeshProUGUI>();
        dialogue.text = "Goed <b>gedaan</b>!";
        TextAnimatorTMPro animator = dialogue.gameObject.AddComponent<TextAnimatorTMPro>();
        animator.SpecialChars = new[] { "#" };
        Open();

        // The rank tag is replaced once on waking by the name of the first rank.
        Assert.Equal("Je rang: Kadet", rank.text);
        animator.StartAnim();
        Host.RunSeconds(4f);
        // After typing, the text equals the original, so the bold tags were put in whole rather
        // than letter by letter.
        Assert.Equal("Goed <b>gedaan</b>!", dialogue.text);
    }

    [Fact]
    public void AnalyticsEventsGoThroughFirebaseOnceCollectionIsSwitchedOn()
    {
        // Collection is switched off first, so the test starts from collection off.
        FirebaseAnalytics.SetAnalyticsCollectionEnabled(false);
        FirebaseEvents events = new GameObject("Firebase", typeof(FirebaseEvents)).GetComponent<FirebaseEvents>();
        new GameObject("Firebase2", typeof(FirebaseEvents));
        SceneManager.LoadScene("MainMenu");
        Host.Frame();
        // Of the two FirebaseEvents, the first one woken stays the instance through the scene
        // load.
        Assert.Same(events, FirebaseEvents.Instance);

        FirebaseEvents.Instance.ColorChoice("haarkleur", "rood");
        // The log prefix "FirebaseAnalytics event: " is 25 characters long, so Substring(25)
        // leaves only the event name and its parameter.
        Assert.Equal(new[] { "player_customisation (haarkleur=rood)" },
            Log.Where(line => line.StartsWith("FirebaseAnalytics event: ")).Select(line => line.Substring(25)));
    }
}
