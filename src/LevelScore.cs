/*
 * Computes a level's score from the end-of-level bonus chosen by the current level's name, plus a
 * trophy bonus and per-pickup points. It also computes a maximum from the tagged objects in the
 * scene, which the parameterless overload returns when the "AlwaysMaxScore" preference is 1.
 */
using UnityEngine;

public class LevelScore : MonoBehaviour {

    public ScorePoints Points;
    
    public int[] ScorePerLevel = new int[10];
    
    public int PickupCollected { get; set; }
    private int _totalLevelScore { get; set; }
    
    private int _maxLevelScore { get; set; }

    public bool HasCatchTrophy { get;set; }

    [System.Serializable]
    public class ScorePoints {
 
        public int TrophyPoint;
        public int CollectiblePoint;
        public int EndOrionLevelPoint;
        public int EndKalambiLevelPoint;
        public int EndTistiLevelPoint;

    }
    
    /// <summary>
    /// A call written with no arguments binds to the parameterless overload, so this one runs only
    /// when withEndLevel is passed explicitly.
    /// </summary>
    public int CalculatLevelScore(bool withEndLevel = true) {
        
        
        if (GameController.INSTANCE.CurrentLevel.Contains("Orion")) {
            _totalLevelScore = withEndLevel ? Points.EndOrionLevelPoint : 0;
        } else if (GameController.INSTANCE.CurrentLevel.Contains("Kalambi")) {
            _totalLevelScore = withEndLevel ? Points.EndKalambiLevelPoint : 0;
        } else if (GameController.INSTANCE.CurrentLevel.Contains("Tisti")) {
            _totalLevelScore = withEndLevel ? Points.EndTistiLevelPoint : 0;
        }

        if (HasCatchTrophy) {
            _totalLevelScore += Points.TrophyPoint;
        }
        // With EndOrionLevelPoint 100, TrophyPoint 50, CollectiblePoint 10, a trophy and 3
        // pickups, this gives 180, or 80 without the end bonus.
        for (int i = 0; i < PickupCollected; i++) {
            _totalLevelScore += Points.CollectiblePoint;
        }

        return _totalLevelScore;
    }

    public int CalculatLevelScore() {
        if (GameController.INSTANCE.CurrentLevel.Contains("Orion")) {
            _totalLevelScore =  Points.EndOrionLevelPoint;
        } else if (GameController.INSTANCE.CurrentLevel.Contains("Kalambi")) {
            _totalLevelScore =  Points.EndKalambiLevelPoint;
        } else if (GameController.INSTANCE.CurrentLevel.Contains("Tisti")) {
            _totalLevelScore = Points.EndTistiLevelPoint;
        }

        if (HasCatchTrophy) {
            _totalLevelScore += Points.TrophyPoint;
        }
        for (int i = 0; i < PickupCollected; i++) {
            _totalLevelScore += Points.CollectiblePoint;
        }

        // Returns the value left by the last CalculateMaxLevelScore call, or 0 if it has not been
        // called.
        if (PlayerPrefs.GetInt("AlwaysMaxScore") == 1) {
            return _maxLevelScore;
        }

        return _totalLevelScore;
    }
    
    public int CalculateMaxLevelScore()
    {
        if (GameController.INSTANCE.CurrentLevel.Contains("Orion")) {
            _maxLevelScore =  Points.EndOrionLevelPoint;
        } else if (GameController.INSTANCE.CurrentLevel.Contains("Kalambi")) {
            _maxLevelScore =  Points.EndKalambiLevelPoint;
        } else if (GameController.INSTANCE.CurrentLevel.Contains("Tisti")) {
            _maxLevelScore =  Points.EndTistiLevelPoint;
        }
        
        

        // Counts only the tagged objects present at call time.
        var trophies =  GameObject.FindGameObjectsWithTag("Collectible");
       
     

        var pickups =  GameObject.FindGameObjectsWithTag("Pickup");
       

        // The trophy bonus is added once, however many "Collectible" objects exist.
        if (trophies.Length > 0)
            _maxLevelScore += Points.TrophyPoint;

        // Each "Pickup" object adds CollectiblePoint, so 4 pickups at 10 points add 40.
        if (pickups.Length > 0)
            _maxLevelScore += pickups.Length * Points.CollectiblePoint;
        

        return _maxLevelScore;
    }
}
