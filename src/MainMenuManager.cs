/*
 * Runs the main menu scene. On wake it creates the data object when none exists and plays a splash
 * timeline that a touch can cut short, then starts the menu music and moves the menu to its first
 * target. On a first launch (no "OrionStarted" preference) it unlocks the first level and disables
 * input. Once the splash ends, it clicks through the play and character menus and shows tutorial
 * dialogues. Scene buttons call its public methods for sounds, glow, the selector frame, fades,
 * scene loads and analytics screens, and IsFirstStart decides whether ShowNextDialogue shows
 * anything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Vuforia;
using UnityEngine.SceneManagement;
using UnityEngine.Playables;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;


public class MainMenuManager : MonoBehaviour
{

    /// <summary>
    /// Dialogues show only while this is false. It becomes true when the data object already
    /// existed, when the splash ends on a normal launch, or when an EndTuto dialogue is shown.
    /// </summary>
    [HideInInspector]
    public bool IsFirstStart = false;

    /// <summary>
    /// The first instance to wake keeps this reference, and later instances do not replace it.
    /// </summary>
    public static MainMenuManager INSTANCE;


    public Camera Cam;
    public SplashScreen Splash;
    public RectTransform Selector;
    public TextMeshProUGUI[] MainMenuButtonsArray;
    public TargetPosition MainMenuButton;
    public Canvas LoadingCanvas;
    public Button PlayButton;
    public Button CharacterButton;
    public Image BackgroundImage;
    /// <summary>
    /// Colliders switched off whenever a tutorial dialogue is shown.
    /// </summary>
    public Collider2D[] FirstTimeButton;
    public Button WorldButton;
    public GameObject SkipLoginButton;

    public EventSystem CurrentEventSystem { get; set; }

    public enum SoundType
    {
        Bleep,
        Info,
        Load
    }

    [Header("Score")]

    public Transform ScoreScrollContent;

    [Header("Sounds")]
    public AudioSource MenuMusic;
    public AudioClip[] BleepClips;
    public AudioClip[] InfoClips;
    public AudioClip[] LoadClips;

    [Header("Dialogue")]
    public DialogueBehavior Dialogues01;
    public DialogueBehavior Dialogues02;
    public DialogueBehavior Dialogues03;
    public DialogueBehavior Dialogues04;

    public WorldSelectBehavior WorldManager;
    public WorldSelection OrionWorld;

    /// <summary>
    /// CanvasGroups collected under ScoreScrollContent at Start.
    /// </summary>
    private CanvasGroup[] _scrollLines;
    /// <summary>
    /// The running splash coroutine, or null when no splash is playing, which tells Update whether
    /// a touch should skip it.
    /// </summary>
    private Coroutine _splashCoroutine;

    private int _dialogueNumber = 0;
    [System.Serializable]
    public class SplashScreen
    {
        public AudioSource ShortTheme;
        public GameObject SplashCanvas;
        public Transform BlackBars;

    }

    private void Awake()
    {
        if (INSTANCE == null)
        {
            INSTANCE = this;
        }


        SkipLoginButton.SetActive(false);

        // Subscribed here and removed in OnDisable, so the static event stops calling this
        // component once it is disabled or its scene unloads.
        TargetPosition.TargetReached += HideSkipLogin;


        CurrentEventSystem = FindObjectOfType<EventSystem>();

        if (DataManager.INSTANCE == null)
        {

            // The lines below read DataManager.INSTANCE right after this object is created.
            GameObject go = new GameObject("DataManager", typeof(DataManager));

            //si premier lancement de succes dialogue
            if (!PlayerPrefs.HasKey("OrionStarted"))
            {
                //Change world selection sinon on ne peu pas joue l'orion
                if (DataManager.INSTANCE.GetUnlockLevel(PlayerDataSerializable.WorldsName.Orion) == 0)
                {
                    DataManager.INSTANCE.UnlockFirstLevel();
                    DataManager.INSTANCE.SetCameraSensitivity(150);
                }

                // Input stays off on the first-launch path, and SplashFade receives this flag, so
                // false here makes the splash end in the FirstStart walkthrough.
                CurrentEventSystem.enabled = false;

                DataManager.INSTANCE.SetFirstStart(false);

                PlayMenu.ShowTuto = true;
            }
            // The event system flag is captured now, before the splash runs: true on a normal
            // launch and false after the first-launch branch above.
            _splashCoroutine = StartCoroutine(SplashFade(CurrentEventSystem.enabled));
        }
        else
        {
            // The data object is already present, so the splash and walkthrough are skipped and
            // the menu is shown at once.
            IsFirstStart = true;

            print("Data Manager already exists !");


            Splash.SplashCanvas.SetActive(false);
            MainMenuButton.SetTarget(0);
            MenuMusic.Play();
        }

        // Every load of this scene resets the ToggleMaxScore flag to off.
        PlayerPrefs.SetInt("AlwaysMaxScore", 0);//Max score pour jouer sinon au score parfait
    }

    void Start()
    {

        Screen.orientation = ScreenOrientation.LandscapeLeft;

        BackgroundImage.gameObject.SetActive(false);
        LoadingCanvas.gameObject.SetActive(false);

        DisableAllGlow();

        Application.targetFrameRate = 60;

        _scrollLines = ScoreScrollContent.GetComponentsInChildren<CanvasGroup>();

        ScoreScrolling();

        for (int i = 0; i < Splash.BlackBars.childCount; i++)
        {
            // A duration of 0 hides every black bar instantly, so SkipSplash can later fade them
            // in from transparent.
            Splash.BlackBars.GetChild(i).GetComponent<Image>().CrossFadeAlpha(0, 0, false);
        }

        // The static flag is consumed here and reset, so the automatic jump to world selection
        // happens once for each time it is set.
        if (GameController.FinishWorld)
        {
            GameController.FinishWorld = false;
            StartCoroutine(GoToWorldSelect());
        }

        GoToHomeAnalytics();

    }
    IEnumerator GoToWorldSelect()
    {
        // Input is off while the coroutine clicks Play and then World 0.8 s apart, so touches
        // cannot interleave with the clicks, and it is turned back on afterwards.
        CurrentEventSystem.enabled = false;
        yield return new WaitForSeconds(0.8f);
        PlayButton.onClick.Invoke();
        yield return new WaitForSeconds(0.8f);
        WorldButton.onClick.Invoke();
        CurrentEventSystem.enabled = true;
    }
    void Update()
    {
        // Any touch during the splash switches to the skip fade, and clearing _splashCoroutine
        // makes this fire only once.
        if (Input.touchCount > 0 && _splashCoroutine != null)
        {
            StopCoroutine(_splashCoroutine);
            _splashCoroutine = null;
            StartCoroutine(SkipSplash(CurrentEventSystem.enabled));
        }
    }

    private void OnDisable()
    {

        TargetPosition.TargetReached -= HideSkipLogin;

    }

    public void QuitApplication()
    {
        Application.Quit();
    }

    public void UnlockAllLevels()
    {
        if (DataManager.INSTANCE != null)
            DataManager.INSTANCE.UnlockAllLevels();

        SceneManager.LoadScene("MainMenu");
    }

    public void ToggleMaxScore()
    {
        // The flag is stored as 0 or 1, any nonzero value counts as on, and the write stores the
        // opposite.
        bool alwaysMaxScore = PlayerPrefs.GetInt("AlwaysMaxScore", 0) == 0 ? false : true;
        PlayerPrefs.SetInt("AlwaysMaxScore", alwaysMaxScore ? 0 : 1); //Inverse
        print("Max score now : " + PlayerPrefs.GetInt("AlwaysMaxScore").ToString());
    }

    public void GoToHomeAnalytics()
    {
        // Each analytics method sends a fixed screen path and does nothing when no FirebaseEvents
        // instance exists.
        if (FirebaseEvents.Instance != null)
            FirebaseEvents.Instance.GoToMenu("/");
    }

    public void GoToPlayAnalytics()
    {
        if (FirebaseEvents.Instance != null)
            FirebaseEvents.Instance.GoToMenu("/spelen");
    }

    public void GoToScoreAnalytics()
    {
        if (FirebaseEvents.Instance != null)
            FirebaseEvents.Instance.GoToMenu("/score");
    }

    public void GoToTotemAnalytics()
    {
        if (FirebaseEvents.Instance != null)
            FirebaseEvents.Instance.GoToMenu("/totem");
    }

    public void GoToInfoAnalytics()
    {
        if (FirebaseEvents.Instance != null)
            FirebaseEvents.Instance.GoToMenu("/info");
    }

    public void HideCurrentDialogue()
    {
    }

    bool _firstPass = true;

    public void SkipDialogue()
    {
        if (_firstPass)
        {
            _firstPass = false;
        }
    }

    public void Bleep()
    {
        PlaySound(SoundType.Bleep);
    }

    public void SoundLanding()
    {
        PlaySound(SoundType.Load);
    }

    /// <summary>
    /// Each case picks a random clip. The int overload of Random.Range excludes its upper bound, so
    /// indices run from 0 to Length - 1 and each array needs at least one clip. The clip replaces
    /// whatever the AudioSource on this GameObject held.
    /// </summary>
    public void PlaySound(SoundType soundType = SoundType.Bleep)
    {
        switch (soundType)
        {
            case SoundType.Bleep:
                GetComponent<AudioSource>().clip = BleepClips[Random.Range(0, BleepClips.Length)];
                break;

            case SoundType.Info:
                GetComponent<AudioSource>().clip = InfoClips[Random.Range(0, InfoClips.Length)];
                break;

            case SoundType.Load:
                GetComponent<AudioSource>().clip = LoadClips[Random.Range(0, LoadClips.Length)];
                break;
        }

        GetComponent<AudioSource>().Play();
    }


    public void LoadLevel(int i)
    {
        // The loading canvas is turned on before the scene load is requested.
        LoadingCanvas.gameObject.SetActive(true);

        SceneManager.LoadScene(i);
    }

    public void LoadLevel(string sceneName)
    {
        LoadingCanvas.gameObject.SetActive(true);

        SceneManager.LoadScene(sceneName);
    }

    public void DisableAllGlow()
    {
        for (int i = 0; i < MainMenuButtonsArray.Length; i++)
        {
            DisableGlow(MainMenuButtonsArray[i]);

        }
    }

    public void DisableGlow(TextMeshProUGUI textMesh)
    {
        // The button whose parent is currently selected keeps its glow, so clearing all glows
        // never removes the highlight from the selection.
        if (CurrentEventSystem.currentSelectedGameObject != textMesh.transform.parent.gameObject)
            textMesh.materialForRendering.DisableKeyword("GLOW_ON");
    }

    public void EnableGlow(TextMeshProUGUI textMesh)
    {
        textMesh.materialForRendering.EnableKeyword("GLOW_ON");
    }

    public void SetSelected(Transform UITransform)
    {
        for (int i = 0; i < MainMenuButtonsArray.Length; i++)
        {
            DisableGlow(MainMenuButtonsArray[i]);

        }
        Selector.gameObject.SetActive(true);
        // Reparenting under the chosen element and making the selector the first sibling draws it
        // behind that element's other children. A zero local position centres it on the element's
        // pivot.
        Selector.SetParent(UITransform);
        Selector.SetAsFirstSibling();
        Selector.localPosition = Vector3.zero;



    }


    public void FrameBackgroundAlpha(Image frame)
    {
        StartCoroutine(FrameFade(frame));
    }

    public void FrameBackgroundAlphaFromMainMenu(Image frame)
    {
        StartCoroutine(FrameFadeFromMainMenu(frame));
    }

    public void SetAlphaToZero(Image image)
    {
        image.CrossFadeAlpha(0, .4f, false);

    }

    public void WebViewerImage()
    {
        BackgroundImage.gameObject.SetActive(true);
    }

    private void HideSkipLogin(string target)
    {
        // Only the "LoginMenu" target hides the skip-login button, and other targets leave it as
        // it is.
        if (target == "LoginMenu")
            SkipLoginButton.SetActive(false);
    }

    IEnumerator FrameFadeFromMainMenu(Image frame)
    {
        // The frame is hidden at once, then after 0.2 s it fades back in over 2 s.
        frame.CrossFadeAlpha(0, 0f, false);
        yield return new WaitForSeconds(0.2f);
        frame.CrossFadeAlpha(1, 2f, false);
    }

    IEnumerator FrameFade(Image frame)
    {
        // The frame fades out over 0.2 s and stays hidden until 0.6 s after the start. It then
        // fades back over 0.8 s, about 1.4 s in all.
        frame.CrossFadeAlpha(0, 0.2f, false);
        yield return new WaitForSeconds(0.6f);
        frame.CrossFadeAlpha(1, 0.8f, false);
    }

    IEnumerator SplashFade(bool firstStart)
    {
        Splash.SplashCanvas.SetActive(true);

        PlayableDirector pb = Splash.SplashCanvas.GetComponent<PlayableDirector>();
        pb.Play();

        // One frame is yielded at a time until the timeline stops, and then the splash canvas is
        // hidden and the menu shown.
        while (pb.state == PlayState.Playing)
            yield return null;

        Splash.SplashCanvas.SetActive(false);
        MenuMusic.Play();
        MainMenuButton.SetTarget(0);
        // A false firstStart means the first-launch path ran in Awake, so the walkthrough starts.
        IsFirstStart = firstStart;

        if (!firstStart)
        {
            StartCoroutine(FirstStart());
        }
        // Cleared so later touches in Update no longer try to skip.
        _splashCoroutine = null;
    }

    IEnumerator SkipSplash(bool firstStart)
    {
        for (int i = 0; i < Splash.BlackBars.childCount; i++)
        {
            // The black bars fade in over 1 s while the theme and the splash fade out.
            Splash.BlackBars.GetChild(i).GetComponent<Image>().CrossFadeAlpha(1, 1, false);
        }

        float volume = Splash.ShortTheme.volume;
        CanvasGroup cgSplash = Splash.SplashCanvas.GetComponent<CanvasGroup>();

        while (Splash.ShortTheme.volume > 0)
        {
            // Volume drops by half the frame time each frame, and the splash alpha follows it.
            // From volume 1 this takes about 2 s, roughly 120 frames at 60 fps. The loop watches
            // the source's volume, not the local copy.
            volume -= Time.deltaTime / 2;
            Splash.ShortTheme.volume = volume;
            cgSplash.alpha = volume;
            yield return null;
        }

        // A short pause comes before the same menu handoff that SplashFade performs at its end.
        yield return new WaitForSeconds(0.2f);

        Splash.SplashCanvas.SetActive(false);
        MenuMusic.Play();
        MainMenuButton.SetTarget(0);
        IsFirstStart = firstStart;

        if (!firstStart)
        {
            StartCoroutine(FirstStart());
        }


    }

    IEnumerator FirstStart()
    {
        // Opens the play menu, then the character menu 0.8 s later, then shows the first tutorial
        // dialogue.
        yield return new WaitForSeconds(0.8f);
        PlayButton.onClick.Invoke();
        yield return new WaitForSeconds(0.8f);
        CharacterButton.onClick.Invoke();
        ShowNextDialogue(Dialogues01);
    }

    IEnumerator GoToWorldCR()
    {
        // Waits 1.2 s, opens the world menu with the fourth dialogue, then 0.8 s later makes this
        // object's CanvasGroup interactable. GoToOrion turned input off before this runs.
        yield return new WaitForSeconds(1.2f);
        WorldButton.onClick.Invoke();
        ShowNextDialogue(Dialogues04);
        yield return new WaitForSeconds(0.8f);
        GetComponent<CanvasGroup>().interactable = true;
    }

    public void ShowOrion()
    {
        WorldManager.Setinfo(OrionWorld);
        // The info panel is shown only when an Orion world is assigned.
        WorldManager.ShowInfo(OrionWorld != null);
    }


    public void GoToOrion()
    {

        CurrentEventSystem.enabled = false;
        StartCoroutine(GoToWorldCR());
    }

    public void AnalyticsMenu(string screenName)
    {
        if (FirebaseEvents.Instance != null)
            FirebaseEvents.Instance.GoToMenu(screenName);
    }

    public void ShowNextDialogue(DialogueBehavior dialogue)
    {
        // Nothing happens once IsFirstStart is true or when no dialogue is passed. Otherwise the
        // first-time colliders are disabled before the dialogue is shown.
        if (!IsFirstStart && dialogue != null)
        {
            for (int i = 0; i < FirstTimeButton.Length; i++)
            {
                FirstTimeButton[i].enabled = false;
            }

            Debug.Log("[INTRO TEXT] Dialogue: " + dialogue.name);
            dialogue.ShowDialogue(true);
            // An EndTuto dialogue ends the tutorial, since no later dialogue passes the check
            // above.
            if (dialogue.Type == DialogueBehavior.DialogType.EndTuto)
            {
                IsFirstStart = true;
            }
        }
    }

    public void ScoreScrolling()
    {
    }
}
