/*
 * Runs the scoreboard screen and its login panel. While enabled it listens to
 * JalmetiaExample.OnGetScoreBoard and turns each reported entry into a ScoreInfo row under
 * ScrollContent, building the rank threshold table first. GoToLogin and LoginBack slide the login
 * menu and button in and out through two coroutines, and each stops the other before starting, so
 * only one transition runs. SetAlreadyLogin and Logout switch between the login form and the
 * logged-in greeting and keep the login button's label in step.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Scoreboard : MonoBehaviour
{
    /// <summary>
    /// Maps each rank threshold to its sprite and is filled once by SetUpDico; ScoreInfo reads it
    /// by key and in enumeration order, so its keys must match ScoreInfo's threshold list.
    /// </summary>
    [HideInInspector] public Dictionary<int, Sprite> RankDico = new Dictionary<int, Sprite>();

    public Sprite[] RankSprite;

    public TextMeshProUGUI[] BoardTexts = null;
    public GameObject ScoreboardText = null;
    public GameObject ScoreboardTextToHide = null;

    public ScoreInfo ScoreInfoPrefab = null;
    public Transform ScrollContent = null;
    public TextMeshProUGUI LogginMessage = null;

    public GameObject LigneSeparatorPrefab;

    public TextMeshProUGUI LoginPlayerName;

    public CanvasGroup Login = null;

    public TargetPosition LoginMenu = null;
    public TargetPosition LoginButton = null;

    public TextMeshProUGUI AlreadyLogginTMPro;

    public CanvasGroup AlreadyLogin = null;

    public GameObject BackToMainMenuButton = null;
    public GameObject BackToScoreboardButton = null;

    public JalmetiaExample JalmetiaAPI;

    public Image Panel;

    private Coroutine _loginCoroutine = null;
    private Coroutine _loginBackCoroutine = null;
    private PlayerDataSerializable.PlayerRank _rank;
    private int _playerScore;

    void Start()
    {
        for (int i = 0; i < BoardTexts.Length; i++)
        {
            BoardTexts[i].gameObject.SetActive(false);
        }

        BackToMainMenuButton.gameObject.SetActive(true);

        ScoreboardText.gameObject.SetActive(false);
        ScoreboardTextToHide.gameObject.SetActive(false);
        BackToScoreboardButton.gameObject.SetActive(false);
        LogginMessage.gameObject.SetActive(true);

        _playerScore = DataManager.INSTANCE.GetScore();

        // A duration of zero hides the panel at once; OnLoginClick fades it in.
        Panel.CrossFadeAlpha(0f, 0f, false);
    }

    void Update()
    {

    }

    private void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable stops the static event from reaching
        // this component while it is inactive or destroyed.
        JalmetiaExample.OnGetScoreBoard += SetScorebordText;
    }

    private void OnDisable()
    {
        JalmetiaExample.OnGetScoreBoard -= SetScorebordText;
    }

    public void SetUpDico()
    {
        // The empty check makes this run once: the first entry shows the board texts and hides the
        // login message, and later calls do nothing, so Add never meets a duplicate key.
        if (RankDico.Count < 1)
        {
            LogginMessage.gameObject.SetActive(false);
            ScoreboardText.gameObject.SetActive(true);
            ScoreboardTextToHide.gameObject.SetActive(true);

            for (int i = 0; i < BoardTexts.Length; i++)
            {
                BoardTexts[i].gameObject.SetActive(true);
            }

            RankDico.Add(2000, RankSprite[0]);
            RankDico.Add(4925, RankSprite[1]);
            RankDico.Add(8342, RankSprite[2]);
            RankDico.Add(12126, RankSprite[3]);
            RankDico.Add(16207, RankSprite[4]);
            RankDico.Add(20541, RankSprite[5]);
            RankDico.Add(25099, RankSprite[6]);
            RankDico.Add(29857, RankSprite[7]);
            RankDico.Add(34797, RankSprite[8]);
            RankDico.Add(39905, RankSprite[9]);
        }
    }

    public void SetTextLigne()
    {
        GameObject separator = new GameObject("Separator");
        separator.AddComponent<Text>();
        // Assigning parent this way keeps the world position, so local Z and scale are reset
        // afterwards to fit the scroll content.
        separator.transform.parent = ScrollContent;
        separator.transform.localPosition = new Vector3(separator.transform.localPosition.x, separator.transform.localPosition.y, 0);
        separator.transform.localScale = Vector3.one;

        // The line prefab sits under the separator at twice its size, shifted 900 units to the
        // right.
        GameObject _spawnObject = Instantiate(LigneSeparatorPrefab, Vector3.zero, Quaternion.identity, separator.transform);

        _spawnObject.transform.localScale = new Vector3(2f, 2f, 2f);
        _spawnObject.transform.localPosition = Vector3.zero;
        _spawnObject.transform.localPosition += Vector3.right * 900;

        ScoreboardText.gameObject.SetActive(true);
        ScoreboardTextToHide.gameObject.SetActive(true);
    }

    public void GoToLogin()
    {
        if (_loginCoroutine != null)
        {
            StopCoroutine(_loginCoroutine);
            _loginCoroutine = null;
        }

        if (_loginBackCoroutine != null)
        {
            StopCoroutine(_loginBackCoroutine);
            _loginBackCoroutine = null;
        }

        // Only the label and greeting depend on login state; the slide-in below runs either way.
        if (JalmetiaAPI.IsLogged)
        {
            SetAlreadyLogin();
        }
        else
        {
            LoginButton.GetComponentInChildren<TextMeshProUGUI>().text = "INLOGGEN";
        }

        if (FirebaseEvents.Instance != null)
        {
            FirebaseEvents.Instance.GoToMenu("/score/inloggen");
        }

        _loginCoroutine = StartCoroutine(OnLoginClick());
    }

    public void SetAlreadyLogin()
    {
        // This loop finishes within the call, so the alpha reaches zero or below in one frame
        // rather than fading over time.
        while (Login.alpha > 0)
        {
            Login.alpha -= Time.deltaTime;
        }

        AlreadyLogginTMPro.text = "Welkom " + Helper.AddSpacesToSentence(DataManager.INSTANCE.GetPlayerRank().ToString()) + " " + DataManager.INSTANCE.GetPlayerName() + "\nJe bent al ingelogd";
        AlreadyLogin.gameObject.SetActive(true);
        AlreadyLogin.alpha = 1;

        LoginButton.GetComponentInChildren<TextMeshProUGUI>().text = "UITLOGGEN";
    }

    public void Logout()
    {
        JalmetiaAPI.Logout();

        // Destroy takes effect at the end of the frame, so childCount stays fixed during the loop
        // and every row and separator is removed.
        for (int i = 0; i < ScrollContent.childCount; i++)
        {
            Destroy(ScrollContent.GetChild(i).gameObject);
        }

        ScoreboardText.gameObject.SetActive(false);
        ScoreboardTextToHide.gameObject.SetActive(false);
        LogginMessage.gameObject.SetActive(true);

        while (AlreadyLogin.alpha > 0)
        {
            AlreadyLogin.alpha -= Time.deltaTime;
        }

        AlreadyLogin.gameObject.SetActive(false);

        while (Login.alpha < 1)
        {
            Login.alpha += Time.deltaTime;
        }

        CharacterSelection.INSTANCE.PlayerName.text = "Welkom";

        LoginButton.GetComponentInChildren<TextMeshProUGUI>().text = "INLOGGEN";
    }

    public void ResetWelcomScreen()
    {
        // A zero duration hides the name text immediately.
        LoginPlayerName.CrossFadeAlpha(0, 0f, false);
        LoginPlayerName.text = string.Empty;

        Login.alpha = 1;
    }

    public void LoginBack()
    {
        if (_loginBackCoroutine != null)
        {
            StopCoroutine(_loginBackCoroutine);
            _loginBackCoroutine = null;
        }

        if (_loginCoroutine != null)
        {
            StopCoroutine(_loginCoroutine);
            _loginCoroutine = null;
        }

        _loginBackCoroutine = StartCoroutine(OnLoginBack());
    }

    private IEnumerator OnLoginClick()
    {
        LogginMessage.CrossFadeAlpha(0, 0.2f, false);
        Panel.CrossFadeAlpha(1, 0.6f, false);

        LoginButton.GetComponent<Button>().interactable = false;

        // Moves the login button to (700, 700), and 0.15 seconds later the login menu slides to y
        // 0; OnLoginBack reverses this with the menu at y 1000 and the button at (700, 435).
        LoginButton.SetTarget(new Vector2(700, 700), TargetPosition.TargetReachedAction.Nothing);

        BackToScoreboardButton.SetActive(true);
        BackToMainMenuButton.SetActive(false);

        yield return new WaitForSeconds(0.15f);

        LoginMenu.SetTargetY(0);

        // Clearing the handle tells GoToLogin and LoginBack there is nothing left to stop.
        _loginCoroutine = null;
    }

    private IEnumerator OnLoginBack()
    {
        LoginMenu.SetTargetY(1000);

        ////freeze button
        BackToMainMenuButton.SetActive(true);
        // Shown but disabled for 0.15 seconds so it cannot be clicked while the menu is still
        // leaving.
        BackToMainMenuButton.GetComponentInChildren<Button>().interactable = false;

        BackToScoreboardButton.SetActive(false);

        yield return new WaitForSeconds(0.15f);

        //reset button
        BackToMainMenuButton.GetComponentInChildren<Button>().interactable = true;

        ResetWelcomScreen();

        LoginButton.SetTarget(new Vector2(700, 435), TargetPosition.TargetReachedAction.Nothing);

        LoginButton.GetComponent<Button>().interactable = true;

        // The whole return takes 0.55 seconds, and the panel stops blocking raycasts only after
        // its fade has finished.
        yield return new WaitForSeconds(0.2f);

        LogginMessage.CrossFadeAlpha(1, 0.4f, false);

        Panel.CrossFadeAlpha(0, 0.2f, false);

        yield return new WaitForSeconds(0.2f);

        Panel.raycastTarget = false;
        _loginBackCoroutine = null;
    }

    private void SetScorebordText(string playerName, int score, bool isPlayer)
    {
        // Builds the rank table before Init, because Init looks up sprites in it.
        SetUpDico();

        ScoreInfo PlayerInfo = Instantiate(ScoreInfoPrefab, ScrollContent);

        PlayerInfo.Init(playerName, score, isPlayer);
    }
}
