/*
 * Defines the data DataManager saves in one binary file: a plain colour type, the player record
 * with rank, looks, settings, collectibles and per-world level progress, and a small world record.
 * Everything here must stay serializable and within the types the FileLoadAndSave binder allows.
 */
using System.Collections.Generic;

[System.Serializable]
public class SerializableColor
{
    /// <summary>
    /// Range only shapes the Inspector slider; the constructor copies any value without checking
    /// it.
    /// </summary>
    [UnityEngine.Range(0,1)]
    public float R;

    [UnityEngine.Range(0,1)]
    public float G;

    [UnityEngine.Range(0,1)]
    public float B;

    /// <summary>
    /// Keeps only red, green and blue, so GetColor always returns alpha 1 and transparency is lost
    /// on save.
    /// </summary>
    public SerializableColor(UnityEngine.Color color)
    {
        R = color.r;
        G = color.g;
        B = color.b;
    }

    public UnityEngine.Color GetColor()
    {
        return new UnityEngine.Color(R, G, B);
    }
}

[System.Serializable]
public class PlayerDataSerializable
{

    /// <summary>
    /// Stored as its underlying number, so reordering or inserting values changes what existing
    /// saves mean.
    /// </summary>
    public enum PlayerRank
    {
        Kadet,
        AspirantLuitenant,
        Luitenant, 
        LuitenantCommandant,
        CombatriderKapitein,
        GhostWingKapitein,
        KapiteinVanDeOrde,
        OrionCommander,
        ViceAdmiraal,
        OrionVlootAdmiraal
    }

    /// <summary>
    /// DataManager moves to the next world with world + 1, so this order is the play order.
    /// </summary>
    public enum WorldsName
    {
        Orion,
        Kalambi,
        Tisti
    }
    
    public enum PlayerSex
    {
        Male,
        Female,
        AttackHelicopter,
        FoxKin,
        None

    }

    public string Name;

    public PlayerRank Rank;

    public PlayerSex Sex; 

    
    /// <summary>
    /// Initializers like these run only for a new object; a loaded object takes its values from the
    /// file.
    /// </summary>
    public bool FirstStart = true;

    //Score totale
    public int Score;
    
    public float CameraSensitivity = 150f;

    public float Volume = 1f;

    public List<CollectibleSerializable> Collectibles = new List<CollectibleSerializable>();

    public SerializableColor HairColor;

    public int HairColorID;

    public SerializableColor SkinColor;

    public int SkinColorID;
    
    public SerializableColor HairGirlColor;

    public int HairGirlColorID;

    public SerializableColor SkinGirlColor;

    public int SkinGirlColorID;
    
    public bool DoneAllLevels;

    public bool InvertXControls;
    
    public bool InvertYControls;

    public bool ARMode;

    /*SAVE DES NIVEAUX*/
    public int OrionUnlockedLevels;

    public int KalambiUnlockedLevels;

    public int TistiUnlockedLevels;

    public int CurrentLevel;

    /// <summary>
    /// Holds the same counts as the three unlocked-level counters, keyed by world, with 0 meaning
    /// locked; DataManager's unlock methods update both.
    /// </summary>
    public Dictionary<WorldsName, int> WorldDico = new Dictionary<WorldsName, int>();

    public bool NewOrionLevelUnlock;

    public bool NewKalambiLevelUnlock;

    public bool NewTistiLevelUnlock;
    
    /// <summary>
    /// Best score per level name, read and written by SetScoreLevel and GetLevelScore.
    /// </summary>
    public Dictionary<string, int> ScoreDico = new Dictionary<string, int>();

}

[System.Serializable]
public class WorldData
{
    public int LevelUnlocked;
}
