/*
 * Runs the end-of-level victory panel. It fades the panel in, shows the player's rank, animates
 * the level score from the saved record to the new result, then fills the total-score bar with any
 * rank-ups before enabling the menu and next buttons. Start finds the fade image and, after two
 * seconds, reads the maximum level score from the LevelScore component on MenuController.
 * CallVictory must come after that, since StartVictory reads _levelScore and then chains AddScore,
 * AddLevelScoreAnimation and AddTotalScoreAnimation, with FillScore easing the total bar
 * alongside. The private score and rank fields are written by one coroutine and read by the next,
 * so their order matters.
 */
using System.Collections;
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class VictoryScreen : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so the last instance to start is the one reachable here.
    /// </summary>
    public static VictoryScreen INSTANCE;

    #region Variables
    /// <summary>
    /// Stays null until WaitAndComputeMaxScore has run and found MenuController.INSTANCE.
    /// </summary>
    private LevelScore _levelScore;
    /// <summary>
    /// When set, the whole sequence replays with fabricated gains that step the player through each
    /// rank threshold in turn.
    /// </summary>
    public bool SimulateLevelUp;

    /// <summary>
    /// Maps animation progress in 0..1 to the interpolation weight used by both score animations.
    /// </summary>
    public AnimationCurve ScoreCurve = new AnimationCurve();
    public CanvasGroup CanvasGroupVictory;
    public Image TotalScoreForground;
    public Image LevelScoreForeground;
    public TextMeshProUGUI LevelScoreText;
    public TextMeshProUGUI TotalScoreText;

    public Image Lens;

    [Header("Rank")]
    public Image RankImage;

    public Image BackgroundRankImage;
    public TextMeshProUGUI RankNumberText;
    public TextMeshProUGUI RankName;
    /// <summary>
    /// Total score as currently displayed; each AddTotalScoreAnimation ends by storing its end
    /// value here, so the next animation starts from it.
    /// </summary>
    private int _currentScore;
    /// <summary>
    /// Saved record for this level, the start point of the level-score animation; in simulation it
    /// is replaced by the simulated gain.
    /// </summary>
    private int _previousLevelScore;
    private int _currentLevelScore;
    /// <summary>
    /// Divisor for the level bar fill, read from LevelScore after the two-second delay.
    /// </summary>
    private int _maxLevelScore;
    /// <summary>
    /// Part of the new total that lies beyond the next rank threshold; a positive value selects the
    /// rank-up branch in AddLevelScoreAnimation.
    /// </summary>
    private int _rest;
    /// <summary>
    /// ScorePerLevel entry at the current rank, the total needed to reach the next rank.
    /// </summary>
    private int _nextScoreRank;
    /// <summary>
    /// Rank enum as an int; indexes ScorePerLevel and RankSprites.
    /// </summary>
    private int _playerRank;
    public float LevelUpParticleDelay = 0.5f;
    public TextMeshProUGUI NewHighScoreText;
    public Sprite[] RankSprites;
    /// <summary>
    /// The level-score animation lasts about SpeedScore seconds of scaled time, because progress
    /// rises by deltaTime / SpeedScore each frame.
    /// </summary>
    public float SpeedScore = 10f;
    public GameObject SkipButton;
    /// <summary>
    /// Raising Time.timeScale also speeds every WaitForSeconds and deltaTime-driven step in the
    /// animations.
    /// </summary>
    public float SkipTimeScale = 3f;
    public ParticleSystem LevelUpParticle;
    /// <summary>
    /// Index of the next simulated threshold step in ScorePerLevel.
    /// </summary>
    private int _count;
    public Button ButtonMenu;
    public Button ButtonNext;

    /// <summary>
    /// Found as the first child of the first child of the victory canvas, so it depends on that
    /// hierarchy.
    /// </summary>
    Image fadeOutImage;

    #endregion

    #region Functions

    private void Start()
    {
        // Kept hidden until StartVictory's lens zoom has finished.
        TotalScoreForground.gameObject.SetActive(false);
        INSTANCE = this;

        fadeOutImage = CanvasGroupVictory.transform.GetChild(0).GetChild(0).GetComponent<Image>();
        StartCoroutine(WaitAndComputeMaxScore());
        if (SimulateLevelUp)
        {
            StartCoroutine(SimulatedXP());
        }
    }

    private IEnumerator WaitAndComputeMaxScore()
    {
        // The delay must end before CallVictory runs, because StartVictory calls into _levelScore.
        yield return new WaitForSeconds(2);
        if (MenuController.INSTANCE != null)
        {
            _levelScore = MenuController.INSTANCE.GetComponent<LevelScore>();
            _maxLevelScore = _levelScore.CalculateMaxLevelScore();
            print("Max score = " + _maxLevelScore);
        }
    }

    /// <summary>
    /// Shows the canvas and fades the image from alpha 0 to 1 over one second, ignoring timeScale;
    /// the score sequence and the camera shutdown run as parallel coroutines.
    /// </summary>
    public void CallVictory()
    {
        CanvasGroupVictory.gameObject.SetActive(true);
        fadeOutImage.canvasRenderer.SetAlpha(0f);
        fadeOutImage.CrossFadeAlpha(1f, 1f, true);
        StartCoroutine(StartVictory());
        StartCoroutine(DisableCamera());
    }

    public void SkipVictory()
    {
        // Reverted by ResetTimeScale once AddLevelScoreAnimation reaches its end.
        Time.timeScale = SkipTimeScale;
    }

    public void ResetTimeScale()
    {
        Time.timeScale = 1;
    }

    private IEnumerator DisableCamera()
    {
        yield return new WaitForSeconds(1);
        Camera.main.enabled = false;
    }

    /// <summary>
    /// DataManager.SetScoreLevel returns the amount to add; a positive amount is added to the
    /// total, checked against rank thresholds and sent to the leaderboard, otherwise only the level
    /// animation runs. At the top rank the threshold checks are skipped.
    /// </summary>
    public IEnumerator AddScore()
    {
        int scoreToAdd = DataManager.INSTANCE.SetScoreLevel(GameController.INSTANCE.CurrentLevel, _currentLevelScore);
        print("To add : " + scoreToAdd);

        if (DataManager.INSTANCE.GetPlayerRank() != PlayerDataSerializable.PlayerRank.OrionVlootAdmiraal)
        {
            _nextScoreRank = _levelScore.ScorePerLevel[_playerRank];
            if (SimulateLevelUp)
            {
                // Each simulated gain is the gap between consecutive thresholds: with
                // ScorePerLevel {100, 250}, the first pass adds 100 and the second 150.
                if (_count == 0)
                    scoreToAdd = _levelScore.ScorePerLevel[_count];
                else
                {
                    scoreToAdd = _levelScore.ScorePerLevel[_count] - _levelScore.ScorePerLevel[_count - 1];
                }

                _previousLevelScore = scoreToAdd;
                _count++;
            }

            if (scoreToAdd > 0)
            {
                var totalScore = _currentScore + scoreToAdd;
                print("score level : " + _currentLevelScore + "  total : " + totalScore);

                // Totals beyond the last threshold are clamped to it; _rest keeps its previous
                // value in this case.
                if (totalScore > _levelScore.ScorePerLevel[_levelScore.ScorePerLevel.Length - 1])
                {
                    totalScore = _levelScore.ScorePerLevel[_levelScore.ScorePerLevel.Length - 1];
                }
                else if (totalScore > _nextScoreRank)
                {
                    // Example: current 80 plus 50 with threshold 100 gives total 130 and _rest 30.
                    _rest = (totalScore - _nextScoreRank);
                }
                else
                {
                    _rest = 0;
                }

                print("score level : " + _currentLevelScore + "  total : " + totalScore + " rest : " + _rest);

                // The new total is stored before any animation plays.
                DataManager.INSTANCE.SetScore(totalScore);
                
                yield return StartCoroutine(AddLevelScoreAnimation(_currentLevelScore, scoreToAdd, true));
                
                //AddScore to LeaderBoard
                JalmetiaExample.INSTANCE.AddScore(scoreToAdd);
                // The coroutine finishes only once the leaderboard reports either success or an
                // error.
                yield return new WaitUntil(() => JalmetiaExample.INSTANCE.ScoreSaved || JalmetiaExample.INSTANCE.ScoreError);
            }
            else
            {
                yield return StartCoroutine(AddLevelScoreAnimation(_currentLevelScore, scoreToAdd, false));
            }
        }
        else
        {
            // At the top rank the gain still goes through the total animation, without threshold
            // or rest checks.
            yield return StartCoroutine(AddLevelScoreAnimation(_currentLevelScore, scoreToAdd, true));
        }
    }

    /// <summary>
    /// Inserts the separator every three characters counted from the right. Trace for "1234567":
    /// remainder is 1, insert at 1 gives "1 234567"; i moves past the separator and on to 5, giving
    /// "1 234 567". The loop bound uses the original length, and each jump of 3 plus the separator
    /// length keeps the spacing correct.
    /// </summary>
    public string SplitString(string str, string separator = " ")
    {
        var strLength = str.Length;
        var remainder = strLength % 3;
        for (int i = remainder; i < strLength; i += 3)
        {
            if (i != 0)
            {
                str = str.Insert(i, separator);
                i += separator.Length;
            }
        }

        return str;
    }
    
    /// <summary>
    /// Starts FillScore in parallel, then tweens the level score. When addToTotal is set it
    /// animates the total and any rank-up before unlocking the navigation buttons.
    /// </summary>
    private IEnumerator AddLevelScoreAnimation(int levelScore, int scoreToAdd, bool addToTotal)
    {
        var timeCurrent = 0f;
        var currentScore = 0f;

        TotalScoreForground.fillAmount = 0;

        StartCoroutine(FillScore());

        // Raising the target to at least the record keeps the shown value from falling below the
        // old best.
        levelScore = Mathf.Max(levelScore, _previousLevelScore);

        while (timeCurrent < 1)
        {
            timeCurrent = Mathf.MoveTowards(timeCurrent, 1f, Time.deltaTime / SpeedScore);
            currentScore = Mathf.Lerp(_previousLevelScore, levelScore, ScoreCurve.Evaluate(timeCurrent));
            LevelScoreText.text = SplitString(Mathf.CeilToInt(currentScore).ToString(), " ");
            // Multiplying by progress makes the bar lag the number: halfway through, with 500
            // shown and a maximum of 1000, fill is 0.25.
            LevelScoreForeground.fillAmount = (currentScore * timeCurrent) / _maxLevelScore;
            yield return new WaitForEndOfFrame();
        }

        print("Done");

        // Only a beaten record is announced, with the difference: record 400 and new 550 shows
        // +150.
        if (levelScore > _previousLevelScore)
        {
            NewHighScoreText.gameObject.SetActive(true);
            NewHighScoreText.text = "Level record verbroken! +" + (levelScore - _previousLevelScore);
        }

        if (addToTotal)
        {
            yield return new WaitForSeconds(0.2f);

            // Reaching the last threshold animates the full sum, then promotes the rank while the
            // index allows and plays the rank reveal.
            if (_currentScore + scoreToAdd >= _levelScore.ScorePerLevel[_levelScore.ScorePerLevel.Length - 1])
            {
                print("Level max reached");
                yield return StartCoroutine(AddTotalScoreAnimation(_currentScore, _currentScore + scoreToAdd, SpeedScore));
                if (_playerRank < _levelScore.ScorePerLevel.Length)
                {
                    DataManager.INSTANCE.SetPlayerRank((PlayerDataSerializable.PlayerRank) (_playerRank + 1));
                    _playerRank = (int) DataManager.INSTANCE.GetPlayerRank();
                    RankImage.transform.localScale = Vector3.zero;
                    RankImage.sprite = RankSprites[_playerRank];
                    RankNumberText.text = (_playerRank + 1).ToString();
                    RankName.text = (Helper.AddSpacesToSentence(DataManager.INSTANCE.GetPlayerRank().ToString()));
                }

                // Scale grows by 10% of the remaining gap per frame, so from zero it needs 44
                // frames to pass 0.99; meanwhile the level bar drains as 1 minus the scale.
                while (RankImage.transform.localScale.x < 0.99f)
                {
                    BackgroundRankImage.transform.Rotate(BackgroundRankImage.transform.forward, 600 * Time.deltaTime);
                    RankImage.transform.localScale = Vector3.Lerp(RankImage.transform.localScale, Vector3.one, 0.1f);
                    LevelScoreForeground.fillAmount = 1 - RankImage.transform.localScale.x;
                    yield return null;
                }
            }
            else if (_rest > 0 || _currentScore + scoreToAdd == _nextScoreRank)
            {
                print(_rest);
                yield return StartCoroutine(
                    AddTotalScoreAnimation(_currentScore, _nextScoreRank, SpeedScore));

                DataManager.INSTANCE.SetPlayerRank((PlayerDataSerializable.PlayerRank) (_playerRank + 1));
                _playerRank = (int) DataManager.INSTANCE.GetPlayerRank();
                LevelUpParticle.Play();
                yield return new WaitForSeconds(LevelUpParticleDelay);
                RankImage.transform.localScale = Vector3.zero;
                RankName.text = (Helper.AddSpacesToSentence(DataManager.INSTANCE.GetPlayerRank().ToString()));
                RankNumberText.text = (_playerRank + 1).ToString();
                RankImage.sprite = RankSprites[_playerRank];
                while (RankImage.transform.localScale.x < 0.99f)
                {
                    BackgroundRankImage.transform.Rotate(BackgroundRankImage.transform.forward, 600 * Time.deltaTime);
                    RankImage.transform.localScale = Vector3.Lerp(RankImage.transform.localScale, Vector3.one, 0.1f);
                    LevelScoreForeground.fillAmount = 1 - RankImage.transform.localScale.x;
                    yield return null;
                }

                // _currentScore equals _nextScoreRank here because the first total animation
                // stored it, and the bar now uses the new rank's band.
                yield return StartCoroutine(AddTotalScoreAnimation(_currentScore, _currentScore + _rest, SpeedScore));
            }
            else
            {
                yield return StartCoroutine(
                    AddTotalScoreAnimation(_currentScore, _currentScore + scoreToAdd, SpeedScore));
            }
        }

        // Ends the sequence: hides skip, restores normal time and enables both buttons.
        SkipButton.SetActive(false);
        ResetTimeScale();
        print("end anim, can go to next");
        ButtonMenu.interactable = true;
        ButtonNext.interactable = true;
        if (SimulateLevelUp)
        {
            // In simulation, the next step starts straight away against the new rank's threshold.
            _nextScoreRank = _levelScore.ScorePerLevel[_playerRank];
            StartCoroutine(AddScore());
        }
    }

    /// <summary>
    /// Runs for about five seconds of scaled time, since progress rises by deltaTime / 5 each
    /// frame.
    /// </summary>
    private IEnumerator AddTotalScoreAnimation(int currentScore, int endScore, float time)
    {
        TotalScoreText.text = SplitString(currentScore.ToString(), " ");

        var current = currentScore;
        var timeCurrent = 0f;
        print("Current : " + currentScore + " target : " + endScore);

        while (timeCurrent < 1)
        {
            timeCurrent = Mathf.MoveTowards(timeCurrent, 1f, Time.deltaTime / 5f);
            current = Mathf.CeilToInt(Mathf.Lerp(currentScore, endScore, ScoreCurve.Evaluate(timeCurrent)));

            // The bar shows progress within the current rank's band. With thresholds {100, 250} at
            // rank 1, a value of 175 fills 0.5. Rank 0 uses 0..ScorePerLevel[0], and values past
            // the last threshold leave the bar unchanged.
            if (_playerRank > 0)
            {
                if (current <= _levelScore.ScorePerLevel[_levelScore.ScorePerLevel.Length - 1])
                    TotalScoreForground.fillAmount = Mathf.InverseLerp(_levelScore.ScorePerLevel[_playerRank - 1],
                        _levelScore.ScorePerLevel[_playerRank], current);
            }
            else
                TotalScoreForground.fillAmount = Mathf.InverseLerp(0, _levelScore.ScorePerLevel[_playerRank], current);

            TotalScoreText.text = SplitString(current.ToString(), " ");
            yield return null;
        }

        _currentScore = endScore;
    }

    /// <summary>
    /// Loads saved total, level record and the new level score, fades the music, shows the rank,
    /// zooms the lens, unlocks the next level, then runs AddScore.
    /// </summary>
    private IEnumerator StartVictory()
    {
        _currentScore = DataManager.INSTANCE.GetScore();
        _previousLevelScore = DataManager.INSTANCE.GetLevelScore(GameController.INSTANCE.CurrentLevel);

        _currentLevelScore = _levelScore.CalculatLevelScore();

        print("Max was : " + _maxLevelScore);

        LevelScoreText.text = _previousLevelScore.ToString();

        AudioSource music = GetComponent<AudioSource>();
        while (music.volume > 0)
        {
            // Each frame removes 80% of the remaining volume.
            music.volume = Mathf.Lerp(music.volume, 0, 0.8f);
            yield return null;
        }

        yield return new WaitUntil(() => DataManager.INSTANCE != null);
        _playerRank = (int) DataManager.INSTANCE.GetPlayerRank();

        RankName.text = (Helper.AddSpacesToSentence(DataManager.INSTANCE.GetPlayerRank().ToString()));
        // Ranks past the sprite array fall back to the last sprite.
        if (_playerRank < RankSprites.Length)
        {
            RankImage.sprite = RankSprites[_playerRank];
        }
        else
        {
            RankImage.sprite = RankSprites[RankSprites.Length - 1];
        }

        // Rank is displayed one-based.
        RankNumberText.text = (_playerRank + 1).ToString();

        TotalScoreForground.fillAmount = 0;

        TotalScoreText.text = SplitString(_currentScore.ToString(), " ");

        Lens.transform.localScale = Vector3.zero;

        while (Lens.transform.localScale.x < 0.99f)
        {
            Lens.transform.localScale = Vector3.Lerp(Lens.transform.localScale, Vector3.one, 0.1f);
            yield return null;
        }

        TotalScoreForground.gameObject.SetActive(true);

        // The next level is unlocked before any score animation plays.
        DataManager.INSTANCE.UnlockNextLevel(GameController.INSTANCE.CurrentLevel);
        yield return StartCoroutine(AddScore());

        // In simulation the whole sequence restarts while the rank is below the number of
        // thresholds.
        if (SimulateLevelUp && _playerRank < _levelScore.ScorePerLevel.Length)
        {
            StartCoroutine(StartVictory());
        }
    }

    private IEnumerator EndVictory()
    {
        // Alpha drops by deltaTime each frame, about one second from fully visible, before the
        // object is deactivated.
        while (CanvasGroupVictory.alpha > 0)
        {
            CanvasGroupVictory.alpha -= Time.deltaTime;
            yield return null;
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// After 0.7 seconds, for about one second, eases the total bar 10% per frame toward
    /// _currentScore's position within the current rank band.
    /// </summary>
    private IEnumerator FillScore()
    {
        yield return new WaitForSeconds(0.7f);
        var timeCurrent = 0f;
        while (timeCurrent < 1)
        {
            if (_playerRank > 0)
            {
                if (_playerRank < _levelScore.ScorePerLevel.Length)
                {
                    TotalScoreForground.fillAmount = Mathf.Lerp(TotalScoreForground.fillAmount,
                        Mathf.InverseLerp(_levelScore.ScorePerLevel[_playerRank - 1],
                            _levelScore.ScorePerLevel[_playerRank], _currentScore), 0.1f);
                }
                else
                {
                    // Beyond the last rank the target is the last threshold within the last band,
                    // so the bar eases toward full.
                    TotalScoreForground.fillAmount = Mathf.Lerp(TotalScoreForground.fillAmount,
                        Mathf.InverseLerp(_levelScore.ScorePerLevel[_levelScore.ScorePerLevel.Length - 2],
                            _levelScore.ScorePerLevel[_levelScore.ScorePerLevel.Length - 1],
                            _levelScore.ScorePerLevel[_levelScore.ScorePerLevel.Length - 1]), 0.1f);
                }
            }
            else
                TotalScoreForground.fillAmount = Mathf.Lerp(TotalScoreForground.fillAmount,
                    Mathf.InverseLerp(0, _levelScore.ScorePerLevel[_playerRank], _currentScore), 0.1f);

            timeCurrent += Time.deltaTime;

            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// In simulation, triggers the victory panel eight seconds after Start.
    /// </summary>
    IEnumerator SimulatedXP()
    {
        yield return new WaitForSeconds(8);
        CallVictory();
    }

    #endregion
}
