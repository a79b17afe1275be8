/*
 * Reveals a TextMeshProUGUI text one letter at a time, flashing filler characters before each
 * letter and treating a backslash as a pause between segments. Init reads the component's text
 * once, swaps in the player rank for a placeholder, copies the result into strToDisplay and hides
 * the text. StartAnim runs the typing coroutine DisplayText, kept in _textAnimCoroutine so that
 * only one runs at a time, and ShowAllText lets a click skip ahead. strToDisplay is shared and
 * consumed: in dialog modes, DisplayText and ShowAllText cut shown segments off its front, so a
 * later replay only shows what remains.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;

[ExecuteInEditMode]
public class TextAnimatorTMPro : MonoBehaviour {

	/// <summary>
	/// Handle used to stop the running DisplayText before another starts; DisplayText sets it back
	/// to null when it finishes.
	/// </summary>
	private Coroutine _textAnimCoroutine;
	private TextMeshProUGUI _TextToAnimate;
	/// <summary>
	/// Holds the text still to animate, including backslash pauses, rich-text tags and a leading ^
	/// marker; Init overwrites it with the component's text.
	/// </summary>
	[SerializeField]
	private string strToDisplay;
    /// <summary>
    /// OnEnable runs before Start, so this flag keeps Init from running twice.
    /// </summary>
    private bool _isInit;

	[Header("Pause the text with \\ then wait for : ")]
	[Range(0, 3)]
    public float DelayPause = 1;
	[Range(0, 10)]
    public float DelayAutoStart = 1;
    [Range(5, 30)]                                                                      //Delay before redoing the whole animation on the text (only use this if only 1 pannel for eacch tuto!)
    public float DelayReanim = 10;
	[Range(0f, 1f)]
	public float DelayBetweenSpecialChars = 0.05f;
	[Range(0f, 10f)]
	public float DelayBetweenLetters = 0.01f;

	public enum TextTypes {Number, Dialog, DialogEnd, Menu};
	public TextTypes TextType;
	/// <summary>
	/// The segment before the first backslash; ShowAllText compares the visible text's length
	/// against it to tell whether that segment is still typing.
	/// </summary>
	private string _previousText = string.Empty;
	private string _lastSentence = string.Empty;
    /// <summary>
    /// Set false during the erase phase of DisplayText on objects whose name contains "Tuto", so
    /// ShowAllText ignores clicks then.
    /// </summary>
    private bool _canClick = true;
    
    [Space(10)][Header("Delay before autostart ")]
    public bool AutoStart;
    [Space(10)][Header("Delay before doing the anim again ")]
    public bool ReAnimAfterDelay;
    [Space(10)][Header("Characters timing ")]
	public bool DoAllSpecialCharacters;
	[Space(10)][Header("Should the end of the anim close the tuto attached ?")]
	public bool CloseTutoOnEnd;
	/// <summary>
	/// DisplayText picks a random entry from this array when DoAllSpecialCharacters is off, so it
	/// needs at least one entry.
	/// </summary>
	[Space(10)]
	public string[] SpecialChars;

    // Use this for initialization
    void Start () {
        if (!_isInit)
        {
            Init();
        }
	}
    void OnEnable()
    {
        if (!_isInit)
        {
            Init();
        }
        if (AutoStart)
        {
            StartAnim(DelayAutoStart);
        }
    }


	[ContextMenu("Start Anim")]
	public void StartAnim() {
		StartAnim(0);
	}

    /// <summary>
    /// Any running animation is stopped first so two coroutines never write the text at once.
    /// </summary>
    public void StartAnim(float delayStart)
    {
        if (_textAnimCoroutine != null)
        {
            StopCoroutine(_textAnimCoroutine);
            _textAnimCoroutine = null;
        }
        _textAnimCoroutine = StartCoroutine(DisplayText(delayStart));
    }


    /// <summary>
    /// Only stores the text once DataManager exists; it does not start the animation, so StartAnim
    /// must be called afterwards.
    /// </summary>
    public void SetTextToDisplay(string text)
    {
        StartCoroutine(WaitForDataManager(text));
    }
    private void Init()
    {
        // Both branches fetch the same component: a TutoBehavior means the tutorial starts the
        // text instead of AutoStart; without one there is no tutorial to close.
        if (GetComponent<TutoBehavior>() != null)
        {
            _TextToAnimate = GetComponent<TextMeshProUGUI>();
            AutoStart = false;
        }
        else
        {
            _TextToAnimate = GetComponent<TextMeshProUGUI>();
            CloseTutoOnEnd = false;
        }

        // Only the first matching placeholder, in this order, is replaced.
        if (_TextToAnimate.text.Contains("<Huidige speler rang>"))
        {
            _TextToAnimate.text = _TextToAnimate.text.Replace("<Huidige speler rang>", Helper.AddSpacesToSentence(DataManager.INSTANCE.GetPlayerRank().ToString()));
        }
        else if (_TextToAnimate.text.Contains("<huidige speler rang>"))
        {
            _TextToAnimate.text = _TextToAnimate.text.Replace("<huidige speler rang>", Helper.AddSpacesToSentence(DataManager.INSTANCE.GetPlayerRank().ToString()));
        }
        else if (_TextToAnimate.text.Contains("<rank>"))
        {
            _TextToAnimate.text = _TextToAnimate.text.Replace("<rank>", Helper.AddSpacesToSentence(DataManager.INSTANCE.GetPlayerRank().ToString()));
        }

        strToDisplay = _TextToAnimate.text;

        // Split always returns at least one element, so dialogs[0] is the whole text when there is
        // no backslash.
        string[] dialogs = strToDisplay.Split(new char[] { '\\' });
        if (dialogs.Length > 0) 
        {
			_previousText = dialogs[0];
		}
        // A zero duration hides the text instantly, so the full string never flashes before typing
        // starts.
        _TextToAnimate.CrossFadeAlpha(0, 0, true);
        _isInit = true;
    }

	public void SetTextIncrease(string staticPart, int from, int to)
	{
        StartCoroutine(IncreaseFromTo(staticPart, from, to));
	}

    /// <summary>
    /// Shows what remains of strToDisplay at once, raw backslashes included.
    /// </summary>
    public void ShowMenuText()
    {
        if (_textAnimCoroutine != null)
        {
            StopCoroutine(_textAnimCoroutine);
            _textAnimCoroutine = null;
        }

        _TextToAnimate.text = strToDisplay;
    }

    /// <summary>
    /// Click behaviour has three cases. If the last segment is fully shown, it closes the tutorial.
    /// If the current segment is still typing, it shows that segment whole and starts on the rest.
    /// If the segment is already complete, it erases it and types the rest. For example, with
    /// "Hi\Bye" and only "H" visible, it shows "Hi" and strToDisplay becomes "Bye".
    /// </summary>
    public void ShowAllText()
    {
        if(!_canClick)
        {
            return;
        }
		char splitChar = '\\';
		string[] dialogs = strToDisplay.Split(splitChar);
		// If the text ends with a backslash, the last segment is empty and _lastSentence keeps its
		// old value.
		if (dialogs[dialogs.Length-1] != string.Empty)
		{
			if(dialogs[dialogs.Length-1].ToCharArray()[0] == '^')
			{
				dialogs[dialogs.Length-1] = dialogs[dialogs.Length-1].Remove(0, 1);
			}
		_lastSentence = dialogs[dialogs.Length-1];
		}

		if (dialogs.Length > 0)
        {
			if(_TextToAnimate.text == _lastSentence)
			{
				if(GetComponent<TutoBehavior>() != null)
				{
					GetComponent<TutoBehavior>().Show(false);
				}
			}
			else
			{
				// A leading backslash makes the first segment empty, so the second one is used
				// instead.
				if(dialogs[0] == string.Empty && dialogs.Length > 1)
				{
					dialogs[0] = dialogs[1];
				}
				if(dialogs[0].Length > 0 && dialogs[0].ToCharArray()[0] == '^')
				{
					dialogs[0] = dialogs[0].Remove(0, 1);
				}

					if (_TextToAnimate.text.Length < _previousText.Length){
						if (_TextToAnimate.GetComponent<CanvasRenderer>().GetAlpha() > 0)
						{
							if (_textAnimCoroutine != null)
							{
								StopCoroutine(_textAnimCoroutine);
								_textAnimCoroutine = null;
							}
							_previousText = dialogs[0];
								_TextToAnimate.text = _previousText;
								// Cuts the shown segment, then Remove drops the separator left at
								// the front.
								strToDisplay = strToDisplay.Replace(dialogs[0], string.Empty);
								if(strToDisplay.Length > 0)
								{
									strToDisplay = strToDisplay.Remove(0, 1);
								}
								if(strToDisplay != string.Empty)
								{
									_textAnimCoroutine = StartCoroutine(DisplayText(0, 0.2f));
								}
						}
					}
					else if (_TextToAnimate.text.Length == _previousText.Length)
					{
						if (_TextToAnimate.GetComponent<CanvasRenderer>().GetAlpha() > 0)
						{
							if (_textAnimCoroutine != null)
							{
								StopCoroutine(_textAnimCoroutine);
								_textAnimCoroutine = null;
							}
								_textAnimCoroutine = StartCoroutine(DisplayText(0, 0.2f));
						}
					}
			}
        }
    }

    IEnumerator Reanim()
    {
        // For example, DelayReanim 10 waits 10 to 20 real seconds, unaffected by timeScale.
        yield return new WaitForSecondsRealtime(Random.Range(DelayReanim, 2 * DelayReanim)); //Waits _DelayReanim seconds

        //Code of Disappearing text before actually showing it again
        _TextToAnimate.CrossFadeAlpha(0, 0.5f, true);

        yield return new WaitForSecondsRealtime(0.5f);
        _TextToAnimate.CrossFadeAlpha(1, 0.5f, true);

        StartAnim(0);

    }
	IEnumerator DisplayText(float delayStart, float delayBeforeErase = 0) {
        if(name.Contains("Tuto"))
        {
            _canClick = false;      //We can't click on the canvas while the coroutine is running, for once
        }
		// With delayBeforeErase 0.2 it waits 0.2 s, fades out over 0.2 s and waits for the fade;
		// with 0 every step is instant.
		yield return new WaitForSecondsRealtime(delayBeforeErase);
		_TextToAnimate.CrossFadeAlpha(0, delayBeforeErase, true);
        yield return new WaitForSecondsRealtime(delayBeforeErase);
        if (name.Contains("Tuto"))
        {
            _canClick = true;
        }
        var index = 0;
        var strMaxLength = strToDisplay.Length;
        var targetText = string.Empty;
		_TextToAnimate.text = targetText;
		yield return new WaitForSecondsRealtime(delayStart);

		if(strToDisplay.Length > 0)
		{
			// Drops a boundary left at the front so typing doesn't begin with a pause.
			if(strToDisplay[0] == '\\')
			{
				strToDisplay = strToDisplay.Remove(0, 1);
			}
		}
        _TextToAnimate.CrossFadeAlpha(1, 0, true);

		strMaxLength = strToDisplay.Length;

        while (index < strMaxLength)
        {
			string specialCharToDo = string.Empty;
    	    var charToAdd = strToDisplay.Substring(index, 1);

			// Cycles SpecialChars in order, stopping at the one equal to the real letter;
			// otherwise it flashes one random entry.
			if(DoAllSpecialCharacters)
			{
				for (int i = 0; i < SpecialChars.Length; i++)
				{
					specialCharToDo = SpecialChars[i];
					_TextToAnimate.text = targetText + specialCharToDo;

					if(charToAdd == specialCharToDo)
					{
						i = SpecialChars.Length; //If anim reached the correct special char, exits the loop
					}
					yield return new WaitForSecondsRealtime(DelayBetweenSpecialChars);
				}
			}
			else
			{
				specialCharToDo = SpecialChars[Random.Range(0, SpecialChars.Length)];
				_TextToAnimate.text = targetText + specialCharToDo;
				
					yield return new WaitForSecondsRealtime(DelayBetweenSpecialChars);
			}

          // In dialog modes the finished segment is cut off and replaced by "^", and index resets
          // to 0; the increment below then skips the ^. For example, "Hi\Bye" at index 2 becomes
          // "^Bye", and typing resumes at "B". Other modes just clear the text and carry on.
          if (charToAdd == @"\")
           {
				_TextToAnimate.text = targetText + " ";
				_TextToAnimate.CrossFadeAlpha(0, DelayPause/2, true);
				yield return new WaitForSecondsRealtime(DelayPause/2);
				if (TextType == TextTypes.Dialog || TextType == TextTypes.DialogEnd)
				{
					string[] dialogs = strToDisplay.Split('\\');
					_previousText = dialogs[0];
					strToDisplay = strToDisplay.Replace(dialogs[0], string.Empty);
					strToDisplay = strToDisplay.Remove(0, 1);
					strToDisplay = strToDisplay.Insert(0, "^");
					strMaxLength = strToDisplay.Length;
					index = 0;
				}
				targetText = string.Empty;
				_TextToAnimate.text = targetText;
				_TextToAnimate.CrossFadeAlpha(1, DelayPause/2, true);
            }
			else if (charToAdd == "<")
			{
				// Adds a whole rich-text tag at once so TMP never shows a partial tag. For "<b>"
				// at index 5, the length is 3, so index moves to 7 and then to 8.
				int tagLength = strToDisplay.IndexOf('>', index) - index + 1;
				print("Length : " + tagLength);
				print("str : " + strToDisplay);
				charToAdd = strToDisplay.Substring(index, tagLength);
                targetText = targetText + charToAdd;
				index += tagLength - 1;
			}
			else
			{
				targetText = targetText + charToAdd;
			}
			_TextToAnimate.text = targetText;
			index++;
			yield return new WaitForSecondsRealtime(DelayBetweenLetters);

        }
		yield return new WaitForSecondsRealtime(DelayPause);
		// Init leaves this true only when a TutoBehavior is present.
		if(CloseTutoOnEnd)
		{
            _TextToAnimate.CrossFadeAlpha(0, DelayPause/2, true);
			yield return new WaitForSecondsRealtime(DelayPause/2);
            StartCoroutine(GetComponent<TutoBehavior>().ShowCR(false));
		}
        _textAnimCoroutine = null;

        if (ReAnimAfterDelay)
        {
            StartCoroutine(Reanim());
        }
	}
    IEnumerator IncreaseFromTo(string staticPart, int from, int to)
    {
        var currentValue = from;
        var text = staticPart + from;
		var secondaryTextColor = _TextToAnimate.color;

       // Stores the final value so ShowMenuText shows the end result; if from >= to, the loop
       // never runs.
       strToDisplay = staticPart + to;
        
        while (currentValue < to)
        {
            currentValue += 1;
            _TextToAnimate.text = staticPart + currentValue;
			// Color.Lerp clamps t to 0..1, so the sine pulses toward white at most halfway. At
			// currentValue == to, sin(10) is negative and clamps to 0, so the count ends in the
			// original color.
			_TextToAnimate.color = Color.Lerp(secondaryTextColor, Color.white, 0.5f * Mathf.Sin(Mathf.InverseLerp(from, to, currentValue)*10));
			yield return null;
        }
    }
    IEnumerator WaitForDataManager(string text)
    {
        // Each replacement has to wait for the singleton to exist, since it reads the rank from
        // DataManager.INSTANCE.
        yield return new WaitUntil(() => DataManager.INSTANCE != null);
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
}
