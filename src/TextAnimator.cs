/*
 * Reveals a UI Text one character at a time, first flashing placeholder strings from SpecialChars
 * before each real character. Init runs once, from Start or OnEnable. It picks the Text (a
 * TutoBehavior's TextBox or the Text on this object), substitutes the player rank for a rank
 * placeholder and copies the result into strToDisplay. StartAnim restarts the DisplayText
 * coroutine, which treats a backslash as a page break: it fades out and, for dialog types, drops
 * the finished page from strToDisplay. ShowAllText skips ahead or closes the tuto.
 * _textAnimCoroutine is the one handle that every restart stops first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class TextAnimator : MonoBehaviour
{
    #region Public Variables
	
	/// <summary>
	/// Only Dialog and DialogEnd change behaviour here: at a page break they may wait on a dialogue
	/// clip and drop the finished page; Number and Menu are treated alike.
	/// </summary>
	public enum TextTypes
	{
		Number,
		Dialog,
		DialogEnd,
		Menu
	}

	/// <summary>
	/// At each page break, half of DelayPause fades out and half fades in; the full value is also
	/// waited after the last character.
	/// </summary>
	[Header("Pause the text with \\ then wait for : ")]
	[Range(0, 3)]
	public float DelayPause = 1;
	
	[Range(0, 10)]
	public float DelayAutoStart = 1;
	[Space(10)]
	[Header("Delay before autostart ")]
	public bool AutoStart;
	
	/// <summary>
	/// Reanim waits a random realtime span between this and twice this; for example, 10 gives 10 to
	/// 20 seconds.
	/// </summary>
	[Range(5, 30)]
	public float DelayReanim = 10;
	[Space(10)]
	[Header("Delay before doing the anim again ")]
	public bool ReAnimAfterDelay;
	
	[Range(0, 1)]
	public float DelayBetweenSpecialChars = 0.05f;
	[Range(0, 10)]
	public float DelayBetweenLetters = 0.01f;
	[Space(10)]
	[Header("Characters timing ")]
	public bool DoAllSpecialCharacters;

	[Space(10)]
	[Header("Should the end of the anim close the tuto attached ?")]
	public bool CloseTutoOnEnd = false;
	
	/// <summary>
	/// Placeholder strings flashed before each character; a placeholder only matches a real
	/// character when the entry is that single character. With DoAllSpecialCharacters off, an entry
	/// is read, so the array must not be empty.
	/// </summary>
	[Space(10)]
	public string[] SpecialChars;
    /// <summary>
    /// Handle of the running DisplayText; nulled when the reveal finishes or is stopped.
    /// </summary>
    private Coroutine _textAnimCoroutine = null;

    private Text _TextToAnimate;
    /// <summary>
    /// Text still to reveal; page breaks and ShowAllText remove finished pages from its front.
    /// </summary>
    [SerializeField] private string strToDisplay;
    /// <summary>
    /// The current or just-finished page; ShowAllText compares the shown text's length against it
    /// to tell whether a page is still being typed.
    /// </summary>
    private string _previousText = string.Empty;
    private string _lastSentence = string.Empty;
    private bool _isInit;

    private DialogueManager _dialogueManager;
    /// <summary>
    /// Cleared during the erase phase of DisplayText for objects whose name contains Tuto;
    /// ShowAllText then ignores input unless the DialogueManager allows passing.
    /// </summary>
    private bool _canClick = true;

    public TextTypes TextType;
    #endregion

    private void Start()
    {
        if(!_isInit)
            Init();
    }


    /// <summary>
    /// OnEnable runs before Start, so Init normally happens here, and AutoStart restarts the reveal
    /// on every enable.
    /// </summary>
    private void OnEnable()
    {
        if(!_isInit)
            Init();

        if(AutoStart)
            StartAnim(DelayAutoStart);
    }


    [ContextMenu("Start Anim")]
    public void StartAnim()
    {
        StartAnim(0);
    }

    /// <summary>
    /// Stopping any running reveal first keeps two coroutines from writing to the Text at once.
    /// </summary>
    public void StartAnim(float delayStart)
    {
        if(_textAnimCoroutine != null)
        {
            StopCoroutine(_textAnimCoroutine);
            _textAnimCoroutine = null;
        }

        _textAnimCoroutine = StartCoroutine(DisplayText(delayStart));
    }

    /// <summary>
    /// Only updates strToDisplay once DataManager exists; it neither touches the Text nor starts
    /// the animation.
    /// </summary>
    public void SetTextToDisplay(string text)
    {
        StartCoroutine(WaitForDataManager(text));
    }

    private void Init()
    {
        // If on a tuto, we do not check if autostart is active
        if(GetComponent<TutoBehavior>() != null)
        {
            _TextToAnimate = GetComponent<TutoBehavior>().TextBox;
            // A tuto's text is never auto-started; without a tuto there is nothing to close, so
            // CloseTutoOnEnd is forced off.
            AutoStart = false;
        }
        else
        {
            _TextToAnimate = GetComponent<Text>();
            CloseTutoOnEnd = false;
        }

        _dialogueManager = GetComponentInParent<DialogueManager>();

        // Only the first placeholder variant found is replaced, by the rank with spaces added.
        if(_TextToAnimate.text.Contains("<Huidige speler rang>"))
        {
            _TextToAnimate.text = _TextToAnimate.text.Replace("<Huidige speler rang>", Helper.AddSpacesToSentence(DataManager.INSTANCE.GetPlayerRank().ToString()));
        }
        else if(_TextToAnimate.text.Contains("<huidige speler rang>"))
        {
            _TextToAnimate.text = _TextToAnimate.text.Replace("<huidige speler rang>", Helper.AddSpacesToSentence(DataManager.INSTANCE.GetPlayerRank().ToString()));
        }
        else if(_TextToAnimate.text.Contains("<rank>"))
        {
            _TextToAnimate.text = _TextToAnimate.text.Replace("<rank>", Helper.AddSpacesToSentence(DataManager.INSTANCE.GetPlayerRank().ToString()));
        }

        strToDisplay = _TextToAnimate.text;
        // Split always returns at least one piece, so _previousText becomes the first page, e.g.
        // "Hi" for "Hi\There".
        string[] previousTextArray = strToDisplay.Split('\\');
        if(previousTextArray.Length > 0)
            _previousText = previousTextArray[0];


        // Hides the text at once until DisplayText fades it in.
        _TextToAnimate.CrossFadeAlpha(0, 0, true);

        _isInit = true;
    }

    public void SetTextIncrease(string staticPart, int from, int to)
    {
        StartCoroutine(IncreaseFromTo(staticPart, from, to));
    }

    /// <summary>
    /// Without force the call does nothing.
    /// </summary>
    public void ShowAllText(bool force = false)
    {
        if(!force)
        {
            return;
        }

        if(!_canClick && (_dialogueManager == null || !_dialogueManager.CanBePass))
            return;

        char[] splitChars = { '\\' };
        string[] dialogs = strToDisplay.Split(splitChars);

        // The last page, minus a leading caret, is kept; if it is already fully shown, the tuto is
        // hidden.
        if(dialogs[dialogs.Length - 1] != string.Empty)
        {
            if(dialogs[dialogs.Length - 1].ToCharArray()[0] == '^')
                dialogs[dialogs.Length - 1] = dialogs[dialogs.Length - 1].Remove(0, 1);

            _lastSentence = dialogs[dialogs.Length - 1];
        }


        if(dialogs.Length > 0)
        {
            if(_TextToAnimate.text == _lastSentence)
            {
                if(GetComponent<TutoBehavior>() != null)
                {
                    GetComponent<TutoBehavior>().Show(false);
                }
                return;
            }

            // An empty first piece comes from a leading backslash, so the next page is used
            // instead; a caret left by DisplayText is stripped.
            if(dialogs[0] == string.Empty && dialogs.Length > 1)
                dialogs[0] = dialogs[1];

            if(dialogs[0].Length > 0 && dialogs[0].ToCharArray()[0] == '^')
                dialogs[0] = dialogs[0].Remove(0, 1);

            // On doit passer au text suivant 

            if(_TextToAnimate.text.Length < _previousText.Length)
            {
                // Page still typing and visible: it is shown whole and cut from strToDisplay. For
                // "^Hi\There", dialogs[0] is "Hi"; Replace leaves "^\There", Remove leaves
                // "\There", and DisplayText strips that backslash, so "There" plays next.
                if(_TextToAnimate.GetComponent<CanvasRenderer>().GetAlpha() > 0)
                {
                    if(_textAnimCoroutine != null)
                    {
                        StopCoroutine(_textAnimCoroutine);
                        _textAnimCoroutine = null;
                    }

                    _previousText = dialogs[0];
                    _TextToAnimate.text = _previousText;

                    strToDisplay = strToDisplay.Replace(dialogs[0], string.Empty);

                    if(strToDisplay.Length > 0)
                        strToDisplay = strToDisplay.Remove(0, 1);

                    if(strToDisplay != string.Empty)
                    {
                        _textAnimCoroutine =  StartCoroutine(DisplayText(0, 0.2f));
                    }
                }
            }

            else if(_TextToAnimate.text.Length == _previousText.Length && _TextToAnimate.GetComponent<CanvasRenderer>().GetAlpha() > 0)
            {
                // Page fully typed: the reveal restarts on the remaining text after a 0.2 second
                // erase.
                if(_textAnimCoroutine != null)
                {
                    StopCoroutine(_textAnimCoroutine);
                    _textAnimCoroutine = null;
                }

                _textAnimCoroutine = StartCoroutine(DisplayText(0, 0.2f));
            }

        }

        // On passe au text suivant
        // le dialogue es terminé
        else if(dialogs.Length == 1)
        {
            if(_TextToAnimate.text.Length >= _previousText.Length)
            {
                if(GetComponent<TutoBehavior>() != null)
                {
                    GetComponent<TutoBehavior>().Show(false);
                }
            }
            else 
            {
                if(_textAnimCoroutine != null)
                {
                    StopCoroutine(_textAnimCoroutine);
                    _textAnimCoroutine = null;
                }

                _previousText = _lastSentence;
                _TextToAnimate.text = _previousText;

                strToDisplay = strToDisplay.Replace(dialogs[0], string.Empty);
                strToDisplay = strToDisplay.Remove(0, 1);

                _textAnimCoroutine = StartCoroutine(DisplayText(0, 1.2f));
            }
        }
    }

    #region Coroutines

    /// <summary>
    /// Juste un gros réannimp du text rigolo
    /// </summary>
    private IEnumerator Reanim()
    {
        // Realtime waits keep this running when Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(Random.Range(DelayReanim, 2 * DelayReanim));
        _TextToAnimate.CrossFadeAlpha (0, 0.5f, true); // on fait disparaitre le text
        yield return new WaitForSecondsRealtime (0.5f);
        _TextToAnimate.CrossFadeAlpha (1, 0.5f, true);

        StartAnim();
    }


    /// <summary>
    /// Waits delayBeforeErase, fades out over the same span, and waits it again before clearing;
    /// with 0, all three steps are immediate.
    /// </summary>
    private IEnumerator DisplayText(float delayStart, float delayBeforeErase = 0)
    {
        if(name.Contains("Tuto"))
            _canClick = false;

        yield return new WaitForSecondsRealtime(delayBeforeErase);
        _TextToAnimate.CrossFadeAlpha (0, delayBeforeErase, true); // on fait disparaitre le text

        yield return new WaitForSecondsRealtime(delayBeforeErase);

        if(name.Contains("Tuto"))
            _canClick = true;
        int index = 0;
        int length = strToDisplay.Length;
        string newString = string.Empty;
        _TextToAnimate.text = newString;

        yield return new WaitForSecondsRealtime(delayStart);
        // Drops a separator left at the front by ShowAllText.
        if(strToDisplay.Length > 0 && strToDisplay[0] == '\\')
            strToDisplay = strToDisplay.Remove(0, 1);
        _TextToAnimate.CrossFadeAlpha (1, 0, true); // on fait apparaitre le text
        length = strToDisplay.Length;

        // pour reset la length de la string (la boucle étant plus pus courte qu'avant)
        while(index < length)
        {
            string specialChar = string.Empty;
            string substring = strToDisplay.Substring(index, 1);

            // Add tout les special chars
            if(DoAllSpecialCharacters)
            {
                // Cycles placeholders in order until one equals the real character; setting x to
                // Length ends the loop after that entry's delay.
                for(int x = 0; x < SpecialChars.Length; x++)
                {
                    specialChar = SpecialChars[x];
                    _TextToAnimate.text = newString + specialChar;

                    if(substring == specialChar)
                    {
                        x = SpecialChars.Length;
                    }

                    yield return new WaitForSecondsRealtime(DelayBetweenSpecialChars);
                }
            }

            else 
            {
                specialChar = SpecialChars[Random.Range(0, SpecialChars.Length)];
                _TextToAnimate.text = newString + specialChar;
                yield return new WaitForSecondsRealtime(DelayBetweenSpecialChars);
            }


            // A backslash ends a page: a space is shown, then the page fades out.
            if(substring == "\\")
            {
                _TextToAnimate.text = newString + " ";


                if((TextType == TextTypes.Dialog || TextType == TextTypes.DialogEnd) &&
                GetComponent<TutoBehavior>() && GetComponent<TutoBehavior>().DialoguesClips.Count > 0)
                {
                    Debug.Log("[Dialogue] ---- " + GetComponent<TutoBehavior>().DialoguesClips[0].Delay);
                    yield return new WaitForSecondsRealtime(GetComponent<TutoBehavior>().DialoguesClips[0].Delay);
                }

                
                _TextToAnimate.CrossFadeAlpha (0, DelayPause / 2f, true); // on fait disparaitre le text
                yield return new WaitForSecondsRealtime (DelayPause / 2);
                

                // On regarde si l'on est sur une boite de dialogue pour prendre un different morceau de la fin

                if(TextType == TextTypes.Dialog || TextType == TextTypes.DialogEnd)
                {
                    // For dialog types, the finished page and its backslash are removed, and a
                    // caret is inserted. Index resets to 0 and the increment below makes it 1, so
                    // the caret is never typed but still marks the page for ShowAllText.
                    char[] splitChars = { '\\' };
                    string[] previousTextArray = strToDisplay.Split(splitChars);

                    _previousText = previousTextArray[0];

                    strToDisplay = strToDisplay.Remove(0, previousTextArray[0].Length);
                    strToDisplay = strToDisplay.Remove(0, 1);

                    strToDisplay = strToDisplay.Insert(0, "^");

                    length = strToDisplay.Length;
                    index = 0;
                }

                newString = string.Empty;
                _TextToAnimate.text = newString;
                _TextToAnimate.CrossFadeAlpha (1, DelayPause / 2f, true); // on fait reap



                // Stops the manager's audio before the next page's dialogue sound.
                if(_dialogueManager != null &&
                GetComponent<TutoBehavior>() && GetComponent<TutoBehavior>().DialoguesClips.Count > 0)
                {
                    _dialogueManager.GetComponent<AudioSource>().Stop();
                    GetComponent<TutoBehavior>().PlayDialogueSound();
                }
            }

            else 
            {
                newString += substring;
            }
            
            _TextToAnimate.text = newString;
            index++;
            yield return new WaitForSecondsRealtime(DelayBetweenLetters);
        }

        // Final pause before optionally closing the tuto and scheduling Reanim.
        yield return new WaitForSecondsRealtime (DelayPause);

        if(CloseTutoOnEnd)
        {
            _TextToAnimate.CrossFadeAlpha(0, DelayPause / 2f, true); // on fait disparaitre le text
            yield return new WaitForSecondsRealtime (DelayPause / 2);
            StartCoroutine(GetComponent<TutoBehavior>().ShowCR(false));
        }

        // Cleared before Reanim so a later StartAnim finds no stale handle.
        _textAnimCoroutine = null;

        if(ReAnimAfterDelay)
            StartCoroutine(Reanim());
    }

    /// <summary>
    /// Counts up by one per frame, from "from" to "to" inclusive; strToDisplay is set to the final
    /// value first. When from is greater than to, the do-while still shows from once.
    /// </summary>
    private IEnumerator IncreaseFromTo(string staticPart, int from, int to)
    {
        string text = staticPart + from.ToString();

        int currentValue = from;
        Color textColor = _TextToAnimate.color;

        strToDisplay = staticPart + to.ToString();

        do
        {
            _TextToAnimate.text = staticPart + currentValue.ToString();

            // The blend factor oscillates between -0.5 and 0.5, and Color.Lerp clamps negatives to
            // 0. From 0 to 10, value 1 gives 0.5·sin(1) ≈ 0.42 toward white; value 5 gives sin(5)
            // < 0, so the base colour is kept.
            _TextToAnimate.color = Color.Lerp(textColor, Color.white, (0.5f * Mathf.Sin(Mathf.InverseLerp(from, to, currentValue) * 10)));
            
            currentValue++;

            yield return null;

        } while(currentValue <= to);
    }

    private IEnumerator WaitForDataManager(string text)
    {
        yield return new WaitUntil(() => DataManager.INSTANCE != null);

        // Checks the variants in the reverse order of Init, and replaces only the first one found.
        if(text.Contains("<rank>"))
        {
            text = text.Replace("<rank>", Helper.AddSpacesToSentence(DataManager.INSTANCE.GetPlayerRank().ToString()));
        }
        else if(text.Contains("<huidige speler rang>"))
        {
            text = text.Replace("<huidige speler rang>", Helper.AddSpacesToSentence(DataManager.INSTANCE.GetPlayerRank().ToString()));
        }
        else if(text.Contains("<Huidige speler rang>"))
        {
            text = text.Replace("<Huidige speler rang>", Helper.AddSpacesToSentence(DataManager.INSTANCE.GetPlayerRank().ToString()));
        }

        strToDisplay = text;
    }
    #endregion
}
