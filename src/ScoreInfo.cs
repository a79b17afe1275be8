/*
 * Fills one scoreboard row with a name, score, rank badge, rank number, rank name and XP gauges,
 * all derived from the score alone. The rank comes from the ten thresholds in _levelExp, and the
 * sprite is looked up in the parent Scoreboard's RankDico, whose keys must be the same ten values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScoreInfo : MonoBehaviour
{
    public TextMeshProUGUI PlayerNameText = null;
    public TextMeshProUGUI ScoreText = null;
    public TextMeshProUGUI RankNumberText = null;
    public TextMeshProUGUI RankNameText = null;

    public Image RankImage = null;
    public Image[] XPGauge = null;
    public Image HighlightPlayer = null;

    private Scoreboard _scoreBoardManager;
    /// <summary>
    /// Index i holds the name shown for rank i + 1, parallel to _levelExp.
    /// </summary>
    private string[] _rankName = new string[] {"Kadet", "Aspirant Luitenant", "Luitenant", "Luitenant Commandant", "Combatrider Kapitein", "Ghost Wing Kapitein", "Kapitein Van De Orde", "Orion Commander", "Admiraal", "Orion Vloot Admiraal"};
    private int[] _levelExp = new int[] { 2000, 4925, 8342, 12126, 16207, 20541, 25099, 29857, 34797, 39905 };

    public void Init(string playerName, int score, bool isPlayer)
    {
        if (isPlayer)
        {
            HighlightPlayer.gameObject.SetActive(true);
        }

        _scoreBoardManager = GetComponentInParent<Scoreboard>();
        PlayerNameText.text = playerName;
        ScoreText.text = score.ToString();

        // Picks the threshold nearest to score, with ties going to the later value, then steps up
        // one threshold if that value lies below score. Example: 3000 is nearest 2000, which is
        // below, so closest becomes 4925; 50000 is nearest 39905 and stays there because it is the
        // last entry.
        int closest = _levelExp.Aggregate((x, y) => Mathf.Abs(x - score) < Mathf.Abs(y - score) ? x : y);
        if (closest < score)
        {
			var myList = _levelExp.ToList();
			if (myList.IndexOf(closest) + 1 < myList.Count)
			{
				closest = myList[myList.IndexOf(closest) + 1];
			}
        }

        // Below the first threshold the row shows rank 1, with gauge = score / closest, e.g. 1000
        // / 2000 = 0.5.
        if (score < _levelExp[0])
        {
            RankImage.sprite = _scoreBoardManager.RankDico[_levelExp[0]];

            RankNumberText.text = "1";
            RankNameText.text = _rankName[0];

            if (closest == 0)
            {
                for (int i = 0; i < XPGauge.Length; i++)
                {
                    XPGauge[i].fillAmount = 0;
                }
            }
            else
            {
                for (int i = 0; i < XPGauge.Length; i++)
                {
                    XPGauge[i].fillAmount = 1f / closest * score;
                }
            }
        }
        else if (score < closest)
        {
            // Takes the RankDico entry just before closest in enumeration order; for 3000 that is
            // 2000, so the row shows rank 1, Kadet, and a gauge of 3000 / 4925 ≈ 0.61.
            var PrevKvp = _scoreBoardManager.RankDico.TakeWhile(kvp => kvp.Key != closest).Last();

            RankImage.sprite = _scoreBoardManager.RankDico[PrevKvp.Key];

            List<int> newKeys = _scoreBoardManager.RankDico.Keys.ToList();

            RankNumberText.text = (newKeys.IndexOf(PrevKvp.Key) + 1).ToString();
            RankNameText.text = _rankName[newKeys.IndexOf(PrevKvp.Key)];

            if (PrevKvp.Key == 0)
            {
                for (int i = 0; i < XPGauge.Length; i++)
                {
                    XPGauge[i].fillAmount = 0;
                }
            }
            else
            {
                for (int i = 0; i < XPGauge.Length; i++)
                {
                    XPGauge[i].fillAmount = 1f / closest * score;
                }
            }
        }
        else
        {
            // Reached when score equals a threshold or lies past the last one: 4925 shows rank 2
            // with a gauge of 1, and 50000 shows rank 10 with 50000 / 39905 ≈ 1.25.
            RankImage.sprite = _scoreBoardManager.RankDico[closest];

            List<int> newKeys = _scoreBoardManager.RankDico.Keys.ToList();

            RankNumberText.text = (newKeys.IndexOf(closest) + 1).ToString();
            RankNameText.text = _rankName[newKeys.IndexOf(closest)];

            if (closest == 0)
            {
                for (int i = 0; i < XPGauge.Length; i++)
                {
                    XPGauge[i].fillAmount = 0;
                }
            }
            else
            {
                for (int i = 0; i < XPGauge.Length; i++)
                {
                    XPGauge[i].fillAmount = 1f / closest * score;
                }
            }
        }
    }
}
