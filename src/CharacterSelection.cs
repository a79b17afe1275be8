/*
 * Drives the start menu's character screen: choosing a gender, sliding the colour pickers and
 * player model in and out, moving the world-select planet, and opening or closing the login panel.
 * Public handlers wired to buttons (OnGenderClick, OnCharacterClick, GoToPlayMenu, GoToLogin,
 * LoginBack, Logout) follow one pattern. Each stops the coroutine stored in its Coroutine field,
 * starts a new one and stores it there. This keeps two runs of the same transition from driving
 * the same objects at once. Player sex, rank and name are read from and written to DataManager,
 * login state comes from JalmetiaAPI, and the first-start flag and dialogues come from
 * MainMenuManager.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using UnityEngine.UI;



public class CharacterSelection : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to reach Awake; other scripts reach the screen through it.
    /// </summary>
    public static CharacterSelection INSTANCE { get; set; }

    public TargetPosition Gender;
    public TargetPosition SkinColorPicker;
    public TargetPosition HairColorPicker;
    public TargetPosition LoginButton;
    public TargetPosition LoginMenu;
    public TargetPosition Players;
    public TextMeshProUGUI CharacterTitle;
    public TextMeshProUGUI LoginPlayerName;
    public TextMeshProUGUI AlreadyLogginTMPro;
    public TextMeshProUGUI PlayerName;
    public CanvasGroup Login;
    public CanvasGroup AlreadyLogin;
    public Image GenderSelector;
    public Image MaleGender;
    public Image FemaleGender;
    public Sprite SpriteMaleNormale;
    public Sprite SpriteMaleGlow;
    public Sprite SpriteFemaleNormale;
    public Sprite SpriteFemaleGlow;
    public GameObject StartMenuMaleCharacter;
    public GameObject StartMenuFemaleCharacter;
    public Transform FadeCylinder;
    public Transform FadeCylinder2;
    public AnimationCurve FadeAlpha;
    public Button CharacterButton;
    public Image PlayerBackground;
    public Button WorldSelectButton;
    public Button LoginBackStart;

    public GameObject WorldSelect;
    public Material[] WorldSelectMat;
    public Material[] WorldSelectLockMat;
    public GameObject BackToMainMenuButton;
    public GameObject BackToCharMenuButton;
    public JalmetiaExample JalmetiaAPI;

    public GameObject[] Tutos;

    public Scoreboard Scores;

    public Image SaveText;

    /// <summary>
    /// Current gender choice. DoGenderClick flips it on every run instead of reading which button
    /// was clicked, so Start sets the opposite value before its first OnGenderClick call.
    /// </summary>
    private bool _isMaleCharacter;

    private Coroutine[] _holoMatFadeCR = new Coroutine[3];
    private Coroutine _genderClick;
    private Coroutine _planetDissolve;
    private Coroutine _playerRotation;
    private Coroutine _loginCoroutine;
    private Coroutine _loginBackCoroutine;
    private Coroutine _characterClick;

    /// <summary>
    /// Planet positions used by Dissolve: From is the hidden position and To is the shown one.
    /// </summary>
    public Vector3 PlanetTargetFrom;
    public Vector3 PlanetTargetTo;

    [Range(0.1f, 10f)]
    public float DissolveSpeed = 1f;

    private Coroutine _showSaveText;

    /// <summary>
    /// Set once the character dialogue has been shown, so GoToLogin shows it at most once while
    /// this component lives.
    /// </summary>
    public bool _dialogueIsShowed { get; set; }

    private void Awake()
    {
        if (INSTANCE == null)
        {
            INSTANCE = this;
        }
        else
        {
            // Destroys only this component, not its GameObject, so a second copy leaves its other
            // components in the scene.
            Destroy(this);
        }
    }

    private void Start()
    {
        // Starts the hide path, which fades SaveText out and deactivates it 0.2 s later.
        ShowSaveText(false, false);

        // A zero-duration CrossFadeAlpha makes the skip button invisible at once;
        // FadeInSkipButtonCR fades it back in later.
        LoginBackStart.targetGraphic.CrossFadeAlpha(0f, 0f, false);
        LoginBackStart.GetComponent<TextMeshProUGUI>().CrossFadeAlpha(0f, 0f, false);
        LoginBackStart.gameObject.SetActive(false);

        PlayerName.text = "Welkom";
        ResetWelcomScreen();

        PlayerBackground.CrossFadeAlpha(0f, 0f, false);
        CharacterTitle.CrossFadeAlpha(0f, 0f, false);

        // Saved Male or None sets _isMaleCharacter to false so the flip in DoGenderClick lands on
        // male. Example: sex None leads to false, the flip gives true, and Male is saved again.
        // Female works the same way in reverse.
        if (DataManager.INSTANCE.GetPlayerSex() == PlayerDataSerializable.PlayerSex.Male || DataManager.INSTANCE.GetPlayerSex() == PlayerDataSerializable.PlayerSex.None)
        {
            StartMenuFemaleCharacter.SetActive(true);
            StartMenuMaleCharacter.SetActive(true);
            _isMaleCharacter = false;

            OnGenderClick(MaleGender.transform);
        }
        else if (DataManager.INSTANCE.GetPlayerSex() == PlayerDataSerializable.PlayerSex.Female)
        {
            StartMenuMaleCharacter.SetActive(true);
            StartMenuFemaleCharacter.SetActive(true);
            _isMaleCharacter = true;

            OnGenderClick(FemaleGender.transform);
        }

        // Puts every world-select and lock material back to fixed shader values each time the
        // scene starts.
        for (int i = 0; i < WorldSelectMat.Length; i++)
        {
            WorldSelectMat[i].SetFloat("_SliceAmount", 1f);
        }

        for (int i = 0; i < WorldSelectLockMat.Length; i++)
        {
            WorldSelectLockMat[i].SetFloat("_Alpha", 0.863f);
            WorldSelectLockMat[i].SetFloat("_TexStrength", 0.5f);
        }
    }

    private void Update()
    {
        // Forces both fade cylinders to a world rotation of (0, 180, 0) every frame, whatever
        // their parents' rotation is.
        FadeCylinder.eulerAngles = new Vector3(0, 180, 0);
        FadeCylinder2.eulerAngles = new Vector3(0, 180, 0);
    }

    /// <summary>
    /// Restarting cancels a running gender animation, which may stop partway with the fade cylinder
    /// still active and both gender buttons disabled until the new run finishes.
    /// </summary>
    public void OnGenderClick(Transform buttonClicked)
    {
        if (_genderClick != null)
        {
            StopCoroutine(_genderClick);
            _genderClick = null;
        }

        _genderClick = StartCoroutine(DoGenderClick(buttonClicked));
    }

    public void OnCharacterClick()
    {
        // Stays disabled until GoToPlayMenu turns it back on.
        WorldSelectButton.interactable = false;

        if (_planetDissolve != null)
        {
            StopCoroutine(_planetDissolve);
            _planetDissolve = null;
        }

        // A target of 0 takes the hide branch of Dissolve, which also starts
        // OnCharacterClickCoroutine.
        _planetDissolve = StartCoroutine(Dissolve(0));
    }

    public void GoToPlayMenu()
    {
        // When this is not the first start, the play menu is made interactable through
        // SetInteractable(3.5f), the main menu canvas is locked, and GoToOrion is called at the
        // end of this method.
        if (!MainMenuManager.INSTANCE.IsFirstStart)
        {
            Debug.Log("dsfqdsf-------------------------------------------------------------------------");
            FindObjectOfType<PlayMenu>().SetInteractable(3.5f);
            MainMenuManager.INSTANCE.GetComponent<CanvasGroup>().interactable = false;
        }
        ShowSaveText(false, false);

        // Stops a half-finished character slide-in so its later steps don't move the pickers back
        // onto the screen after this method has sent them away.
        if (_characterClick != null)
        {
            StopCoroutine(_characterClick);
            _characterClick = null;
        }

        if (_planetDissolve != null)
        {
            StopCoroutine(_planetDissolve);
            _planetDissolve = null;
        }

        // A target of 1 activates WorldSelect and moves the planet from PlanetTargetFrom towards
        // PlanetTargetTo.
        _planetDissolve = StartCoroutine(Dissolve(1));

        if (_playerRotation != null)
        {
            StopCoroutine(_playerRotation);
            _playerRotation = null;
        }

        _playerRotation = StartCoroutine(RotatePlayer(210f));

        PlayerBackground.CrossFadeAlpha(0f, 0.1f, false);
        CharacterTitle.CrossFadeAlpha(0f, 0.2f, false);

        Gender.SetTargetY(350f);
        SkinColorPicker.SetTarget(910f);
        HairColorPicker.SetTarget(910f);

        Players.EasyOutLerp = 0.25f;
        Players.SetTarget(new Vector2(557f, -330f));
        LoginButton.SetTarget(new Vector2(700f, 700f));

        CharacterButton.interactable = true;
        WorldSelectButton.interactable = true;

        if (!MainMenuManager.INSTANCE.IsFirstStart)
        {
            MainMenuManager.INSTANCE.GoToOrion();
        }
    }

    public void FadeOutSkipButton()
    {
        LoginBackStart.targetGraphic.CrossFadeAlpha(0f, 0.1f, false);
        LoginBackStart.GetComponent<TextMeshProUGUI>().CrossFadeAlpha(0f, 0.1f, false);
    }
    public void GoToLogin()
    {
        // The intro dialogue and skip button are shown only on the first visit when IsFirstStart
        // is false; _dialogueIsShowed blocks later visits.
        if(!_dialogueIsShowed && !MainMenuManager.INSTANCE.IsFirstStart) {
            Debug.Log("[INTRO TEXT] Character");
            MainMenuManager.INSTANCE.ShowNextDialogue(MainMenuManager.INSTANCE.Dialogues02);
            LoginBackStart.gameObject.SetActive(true);
            StartCoroutine(FadeInSkipButtonCR());
            _dialogueIsShowed = true;
        }
        ShowSaveText(false, false);

        // Both the login and back coroutines are stopped, because they send LoginMenu, Players and
        // the pickers to opposite targets.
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

        if (JalmetiaAPI.IsLogged)
        {
            SetAlreadyLogin();
        }
        else
        {
            LoginButton.GetComponentInChildren<TextMeshProUGUI>().text = "INLOGGEN";
        }

        if (FirebaseEvents.Instance != null) {
            FirebaseEvents.Instance.GoToMenu("/spelen/karakter/inloggen");
        }

        // The coroutine field is assigned after SetAlreadyLogin, which already hid Login.
        _loginCoroutine = StartCoroutine(OnLoginClick());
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

    public void SetPlayerName(bool logged, string playerName)
    {
        if (logged)
        {
            // The loop runs to the end within this call, so Login.alpha reaches zero or just below
            // it before the method returns.
            while (Login.alpha > 0f)
            {
                Login.alpha -= Time.deltaTime;
            }

            // The rank and name each pass through Helper.AddSpacesToSentence, and the joined text
            // is passed through it again.
            PlayerName.text = $"Welkom\n{Helper.AddSpacesToSentence(DataManager.INSTANCE.GetPlayerRank().ToString() + "\n" + Helper.AddSpacesToSentence(playerName))}";
            LoginPlayerName.text = $"Welkom {Helper.AddSpacesToSentence(DataManager.INSTANCE.GetPlayerRank().ToString())}\n{Helper.AddSpacesToSentence(playerName)} !";
            LoginPlayerName.CrossFadeAlpha(1f, 0.4f, false);
            LoginButton.GetComponentInChildren<TextMeshProUGUI>().text = "UITLOGGEN";
        }
        else
        {
            PlayerName.text = "Welkom";
            LoginButton.GetComponentInChildren<TextMeshProUGUI>().text = "INLOGGEN";
        }
    }

    public void SetAlreadyLogin()
    {
        while (Login.alpha > 0f)
        {
            Login.alpha -= Time.deltaTime;
        }

        // The rank passes through AddSpacesToSentence, but the name from DataManager is inserted
        // as it is.
        AlreadyLogginTMPro.text = $"Welkom {Helper.AddSpacesToSentence(DataManager.INSTANCE.GetPlayerRank().ToString())} {DataManager.INSTANCE.GetPlayerName()}\nJe bent al ingelogd";
        AlreadyLogin.gameObject.SetActive(true);
        AlreadyLogin.alpha = 1f;
        LoginButton.GetComponentInChildren<TextMeshProUGUI>().text = "UITLOGGEN";
    }

    public void Logout()
    {
        JalmetiaAPI.Logout();

        // Indexing by childCount is fine here because Destroy takes effect at the end of the
        // frame, so the child count does not change during the loop.
        for (int i = 0; i < Scores.ScrollContent.childCount; i++)
        {
            Destroy(Scores.ScrollContent.GetChild(i).gameObject);
        }

        Scores.ScoreboardText.gameObject.SetActive(false);
        Scores.ScoreboardTextToHide.gameObject.SetActive(false);
        Scores.LogginMessage.gameObject.SetActive(true);

        // Both loops finish within this call, so AlreadyLogin ends at alpha 0 or below and Login
        // at 1 or above.
        while (AlreadyLogin.alpha > 0f)
        {
            AlreadyLogin.alpha -= Time.deltaTime;
        }

        AlreadyLogin.gameObject.SetActive(false);

        while (Login.alpha < 1f)
        {
            Login.alpha += Time.deltaTime;
        }

        PlayerName.text = "Welkom";
        LoginButton.GetComponentInChildren<TextMeshProUGUI>().text = "INLOGGEN";
    }

    public void ResetWelcomScreen()
    {
        LoginPlayerName.CrossFadeAlpha(0f, 0f, false);
        LoginPlayerName.text = string.Empty;
        Login.alpha = 1f;
    }

    /// <summary>
    /// Cancels any earlier run so a pending deactivation from a hide cannot switch SaveText off
    /// after a newer show.
    /// </summary>
    private void ShowSaveText(bool show, bool interactable)
    {
        if(_showSaveText != null) {
            StopCoroutine(_showSaveText);
            _showSaveText = null;
        }

        _showSaveText = StartCoroutine(ShowSaveTextCR(show, interactable));
    }

    /// <summary>
    /// Show fades in over 0.4 s and sets the button's interactability. Hide fades out over 0.2 s,
    /// waits the same 0.2 s, then deactivates the object.
    /// </summary>
    IEnumerator ShowSaveTextCR(bool show, bool interactable) {

        if (show)
        {
            SaveText.gameObject.SetActive(true);
            SaveText.CrossFadeAlpha(1f, 0.4f, false);
            SaveText.GetComponent<Button>().interactable = interactable;
        }
        else
        {
            SaveText.CrossFadeAlpha(0f, 0.2f, false);
            SaveText.GetComponent<Button>().interactable = interactable;
            yield return new WaitForSeconds(0.2f);
            SaveText.gameObject.SetActive(false);
        }
        _showSaveText = null;
    }

    private IEnumerator DoGenderClick(Transform buttonClicked)
    {
        GenderSelector.CrossFadeAlpha(0f, 0.2f, false);

        // Both buttons are locked during the animation. Afterwards only the other gender's button
        // is enabled again, so the chosen one cannot be clicked a second time.
        FemaleGender.GetComponentInParent<Button>().interactable = false;
        MaleGender.GetComponentInParent<Button>().interactable = false;

        float fade = 0f;
        float time = 0f;

        if (_isMaleCharacter)
        {
            _isMaleCharacter = false;
            MaleGender.sprite = SpriteMaleNormale;
            FemaleGender.sprite = SpriteFemaleGlow;
        }
        else
        {
            _isMaleCharacter = true;
            FemaleGender.sprite = SpriteFemaleNormale;
            MaleGender.sprite = SpriteMaleGlow;
        }

        FadeCylinder2.gameObject.SetActive(true);

        // time moves from 0 to 1 by deltaTime per frame, taking about one second, and SmoothStep
        // eases it. Example: at time 0.5, fade is 0.5, so FadeCylinder2 sits at y -11, halfway
        // between -462 and 440.
        while (time < 1)
        {
            time = Mathf.MoveTowards(time, 1f, Time.deltaTime);
            fade = Mathf.SmoothStep(0f, 1f, time);

            // The cylinder colour's alpha follows the FadeAlpha curve over time.
            FadeCylinder2.GetChild(0).GetComponent<MeshRenderer>().material.SetColor("_Color", new Color(0f, 0.755f, 1f, FadeAlpha.Evaluate(time)));

            if (_isMaleCharacter)
            {
                FadeCylinder.localPosition = Vector3.Lerp(new Vector3(0, -462, 0), new Vector3(0, 440, 0), fade);
                FadeCylinder2.localPosition = Vector3.Lerp(new Vector3(0, -462, 0), new Vector3(0, 440, 0), fade);
            }
            else
            {
                // For female, FadeCylinder keeps rising from 440 to 1342 while FadeCylinder2 makes
                // the same -462 to 440 sweep as in the male branch.
                FadeCylinder.localPosition = Vector3.Lerp(new Vector3(0, 440, 0), new Vector3(0, 1342, 0), fade);
                FadeCylinder2.localPosition = Vector3.Lerp(new Vector3(0, -462, 0), new Vector3(0, 440, 0), fade);
            }
            yield return null;
        }

        yield return new WaitForSeconds(0.2f);

        // The selector is re-parented under the clicked button as its first sibling, so it draws
        // behind the button's other children. Its x is centred and its y is kept.
        GenderSelector.transform.SetParent(buttonClicked);
        GenderSelector.transform.SetAsFirstSibling();
        GenderSelector.transform.localPosition = new Vector3(0, GenderSelector.transform.localPosition.y, 0);

        GenderSelector.CrossFadeAlpha(1f, 0.4f, false);
        buttonClicked.GetComponent<Button>().interactable = false;

        if (_isMaleCharacter)
        {
            DataManager.INSTANCE.SetPlayerSex(PlayerDataSerializable.PlayerSex.Male);
            if(FirebaseEvents.Instance != null) {
                FirebaseEvents.Instance.GenderChoice("jongen");
            }

            yield return new WaitForSeconds(0.5f);

            FemaleGender.GetComponentInParent<Button>().interactable = true;
        }
        else
        {
            DataManager.INSTANCE.SetPlayerSex(PlayerDataSerializable.PlayerSex.Female);
            if (FirebaseEvents.Instance != null) {
                FirebaseEvents.Instance.GenderChoice("meisje");
            }

            yield return new WaitForSeconds(0.5f);

            MaleGender.GetComponentInParent<Button>().interactable = true;
        }

        FadeCylinder2.gameObject.SetActive(false);
    }

    /// <summary>
    /// Started only by the hide branch of Dissolve, which stores it in _characterClick so
    /// GoToPlayMenu can cancel it.
    /// </summary>
    private IEnumerator OnCharacterClickCoroutine()
    {
        if (_playerRotation != null)
        {
            StopCoroutine(_playerRotation);
            _playerRotation = null;
        }

        _playerRotation = StartCoroutine(RotatePlayer(180f));

        Gender.SetTargetY(0f);

        Players.EasyOutLerp = 0.05f;
        Players.SetTarget(new Vector2(-320f, -330f));
        LoginButton.SetTarget(new Vector2(700f, 435f));

        CharacterTitle.CrossFadeAlpha(1f, 2f, false);
        CharacterButton.interactable = false;


        // The save button is clickable only when IsFirstStart is true.
        if (!MainMenuManager.INSTANCE.IsFirstStart)
        {
            ShowSaveText(true, false);
        }
        else
        {
            ShowSaveText(true, true);
        }

        yield return new WaitForSeconds(0.2f);

        // The pickers are pushed by an offset along x before their target is set, so they start
        // from further along x, the hair picker 0.2 s before the skin picker.
        HairColorPicker.transform.localPosition += new Vector3(3000, 0, 0);
        HairColorPicker.SetTarget(-210f);

        yield return new WaitForSeconds(0.2f);

        SkinColorPicker.transform.localPosition += new Vector3(1500, 0, 0);
        SkinColorPicker.SetTarget(-210f);

        yield return new WaitForSeconds(0.8f);

        PlayerBackground.CrossFadeAlpha(1f, 0.4f, false);
        _characterClick = null;
    }

    private IEnumerator FadeInSkipButtonCR() {

        yield return new WaitForSeconds(1f);
        // The button graphic fades only to 0.39 alpha, while its text fades to full alpha.
        LoginBackStart.targetGraphic.CrossFadeAlpha(0.39f, 0.16f, false);
        LoginBackStart.GetComponent<TextMeshProUGUI>().CrossFadeAlpha(1f, 0.8f, false);
    }

    /// <summary>
    /// time grows by half the frame time, so the turn takes about two seconds. Each frame lerps
    /// from the current angles with a growing t, which eases the motion. Only the y angle is driven
    /// towards YRot, and x and z are kept.
    /// </summary>
    private IEnumerator RotatePlayer(float YRot)
    {
        float time = .0f;
        while (time < 1f)
        {
            time += Time.deltaTime * 0.5f;
            StartMenuMaleCharacter.transform.localEulerAngles = Vector3.Lerp(StartMenuMaleCharacter.transform.localEulerAngles, new Vector3(StartMenuMaleCharacter.transform.localEulerAngles.x, YRot, StartMenuMaleCharacter.transform.localEulerAngles.z), time);
            StartMenuFemaleCharacter.transform.localEulerAngles = Vector3.Lerp(StartMenuFemaleCharacter.transform.localEulerAngles, new Vector3(StartMenuFemaleCharacter.transform.localEulerAngles.x, YRot, StartMenuFemaleCharacter.transform.localEulerAngles.z), time);
            yield return null;

        }

        _playerRotation = null;
    }

    /// <summary>
    /// The step is frame-based, not time-based: amount follows 1 - k^n. With 0.05 (k = 0.95), it
    /// passes 0.999 after about 135 frames; with 0.02 (k = 0.98), it needs about 342 frames.
    /// </summary>
    private IEnumerator Dissolve(float target)
    {
        float amount = 0;

        if (target > 0)
        {
            WorldSelect.SetActive(true);

            while (amount < .999f)
            {
                WorldSelect.transform.localPosition = Vector3.Lerp(PlanetTargetFrom, PlanetTargetTo, amount);
                amount = Mathf.Lerp(amount, 1f, 0.05f);
                yield return null;
            }
        }
        else
        {
            _characterClick = StartCoroutine(OnCharacterClickCoroutine());

            while (amount < .999f)
            {
                WorldSelect.transform.localPosition = Vector3.Lerp(PlanetTargetTo, PlanetTargetFrom, amount);
                amount = Mathf.Lerp(amount, 1f, 0.02f);
                yield return null;
            }

            // The hide branch snaps to PlanetTargetFrom before deactivating, because the lerp loop
            // stops with amount just under 1.
            WorldSelect.transform.localPosition = PlanetTargetFrom;

            WorldSelect.SetActive(false);
        }

        _planetDissolve = null;
    }

    /// <summary>
    /// Counts up from 0 by speed per second and writes each step to the shader property. The last
    /// write can pass amount by up to one frame's step.
    /// </summary>
    private IEnumerator FadeIn(float amount, float speed, string valueName, Material mat)
    {
        float currentAmount = 0f;

        while (currentAmount < amount)
        {
            currentAmount += Time.deltaTime * speed;
            mat.SetFloat(valueName, currentAmount);
            yield return null;
        }
    }

    /// <summary>
    /// Counts down from the material's current value. The last write can fall below 0 by up to one
    /// frame's step.
    /// </summary>
    private IEnumerator FadeOut(float speed, string valueName, Material mat)
    {
        float currentAmount = mat.GetFloat(valueName);

        while (currentAmount > 0f)
        {
            currentAmount -= Time.deltaTime * speed;
            mat.SetFloat(valueName, currentAmount);
            yield return null;
        }
    }

    private IEnumerator OnLoginClick()
    {
        // Disabled here and enabled again only by OnLoginBack.
        LoginButton.GetComponent<Button>().interactable = false;

        ShowSaveText(false, false);

        if (_playerRotation != null)
        {
            StopCoroutine(_playerRotation);
            _playerRotation = null;
        }

        _playerRotation = StartCoroutine(RotatePlayer(210f));

      
        PlayerBackground.CrossFadeAlpha(0f, 0.1f, false);

        Players.EasyOutLerp = 0.15f;

        if (_playerRotation != null)
        {
            StopCoroutine(_playerRotation);
            _playerRotation = null;
        }

        _playerRotation = StartCoroutine(RotatePlayer(210f));

        Players.SetTarget(new Vector2(557f, -330f));

        LoginButton.SetTarget(new Vector2(700f, 700f));

        SkinColorPicker.SetTarget(1757f);
        HairColorPicker.SetTarget(1757f);
        Gender.SetTargetY(350f);

        CharacterTitle.CrossFadeAlpha(0f, 0.2f, false);

        // Swaps the back buttons so that back now returns to the character screen instead of the
        // main menu.
        BackToCharMenuButton.SetActive(true);
        BackToMainMenuButton.SetActive(false);

        yield return new WaitForSeconds(0.15f);
        // SendCallBack is cleared before LoginMenu is moved in, and OnLoginBack sets it again
        // before moving it out.
        LoginMenu.SendCallBack = false;
        LoginMenu.SetTargetY(0f);

        _loginCoroutine = null;
    }

    private IEnumerator OnLoginBack()
    {
        LoginMenu.SendCallBack = true;
        LoginMenu.SetTargetY(1000f);

        BackToMainMenuButton.SetActive(true);
        // The main-menu back button is shown but locked until the hair picker has started its
        // slide-in, about 0.15 s plus 0.2 s later.
        BackToMainMenuButton.GetComponentInChildren<Button>().interactable = false;
        BackToCharMenuButton.SetActive(false);

        yield return new WaitForSeconds(0.15f);

        ShowSaveText(true, true);

        if (!MainMenuManager.INSTANCE.IsFirstStart)
        {
            // When this is not the first start, every tutorial object is destroyed on the way
            // back. The array keeps references to the destroyed objects.
            for (int i = 0; i < Tutos.Length; i++)
            {
                Destroy(Tutos[i]);
            }
        }

        ResetWelcomScreen();

        if (_playerRotation != null)
        {
            StopCoroutine(_playerRotation);
            _playerRotation = null;
        }

        _playerRotation = StartCoroutine(RotatePlayer(180f));


        Players.EasyOutLerp = 0.05f;

        Players.SetTarget(new Vector2(-320f, -330f));

        LoginButton.SetTarget(new Vector2(700f, 435f));

        Gender.SetTargetY(0f);

        CharacterTitle.CrossFadeAlpha(1f, 2f, false);

        LoginButton.GetComponent<Button>().interactable = true;

        // Same offset slide-in as OnCharacterClickCoroutine, but the skin picker moves first and
        // the hair picker follows 0.2 s later.
        SkinColorPicker.transform.localPosition += new Vector3(1500, 0f, 0);
        SkinColorPicker.SetTarget(-210f);

        yield return new WaitForSeconds(0.2f);

        HairColorPicker.transform.localPosition += new Vector3(3000, 0f, 0);
        HairColorPicker.SetTarget(-210f);

        BackToMainMenuButton.GetComponentInChildren<Button>().interactable = true;

        yield return new WaitForSeconds(1f);


        PlayerBackground.CrossFadeAlpha(1f, 0.4f, false);

        _loginBackCoroutine = null;
    }
}
