// Stand-in for outside code: JalmetiaExample, the sign-in and leaderboard component of the Jalmetia service.
// The real service cannot be had here, so the player stays signed out: IsLogged is false, a score to add is
// answered with ScoreError and no scoreboard is ever sent.
using System;
using UnityEngine;

public class JalmetiaExample : MonoBehaviour
{
    public static JalmetiaExample INSTANCE;

#pragma warning disable CS0067 // never raised: no scoreboard comes from the service here
    /// <summary>Raised once per scoreboard line (player name, score, is it this player) by the real service.</summary>
    public static event Action<string, int, bool> OnGetScoreBoard;
#pragma warning restore CS0067

    public bool IsLogged { get; private set; }
    public bool ScoreSaved { get; private set; }
    public bool ScoreError { get; private set; }

    void Awake()
    {
        INSTANCE = this;
    }

    public void Logout()
    {
        IsLogged = false;
    }

    /// <summary>Signed out, the score cannot be saved: the answer is ScoreError.</summary>
    public void AddScore(int score)
    {
        ScoreSaved = false;
        ScoreError = true;
    }
}
