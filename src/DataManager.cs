/*
 * Holds one PlayerDataSerializable for the whole run and is the single place other scripts read or
 * change player progress, through INSTANCE. Awake loads the data from disk. If no file loads, it
 * builds a fresh save with Orion's first level unlocked. Every setter writes the whole object back
 * at once through FileLoadAndSave.SaveFile, so a change survives a quit but each call costs a full
 * file write. Level progress is kept twice, as one counter per world and in WorldDico, and the
 * unlock methods update both.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

public class DataManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so scripts that run before this component's Awake see null.
    /// </summary>
    public static DataManager INSTANCE;

    /// <summary>
    /// Null only until LoadPlayerData runs in Awake; every getter and setter assumes it is set.
    /// </summary>
    private PlayerDataSerializable _playerData;

    /// <summary>
    /// Also the base name of the file on disk, so a different name starts a fresh save because the
    /// old file is no longer read.
    /// </summary>
    private const string _fileName = "playerDataSaved08";

    void Awake ()
    {
        // A second copy, for example one in a scene loaded again, removes only its own component,
        // so the first instance and its loaded data stay in use.
        if (INSTANCE)
        {
            print("Already Exists");
            Destroy(this);

        }
        else
        {
           
            INSTANCE = this;
            // Keeps the object alive across scene loads so every scene uses the same data.
            DontDestroyOnLoad(this);
            LoadPlayerData();
           
        }
    }

    /// <summary>
    /// Runs from the component's context menu in the Inspector and adds 10 points.
    /// </summary>
    [ContextMenu("add score")]
    public void AddScore()
    {
        AddScore(10);
    }
    
    public void AddScore(int score)
    {
        _playerData.Score += score;
        print("adding score, now : " + _playerData.Score);
        
        FileLoadAndSave.SaveFile(_playerData, _fileName);
    }

    /// <summary>
    /// Returns true only when an entry with this ID has Owned set; an entry that is not owned, or
    /// no entry at all, gives false.
    /// </summary>
    public bool CheckCollectibleOwned(int id)
    {
        foreach (CollectibleSerializable serializable in _playerData.Collectibles)
        {
            if (serializable.ID == id)
            {
                if (serializable.Owned)
                {
                    print("Collectible is owned !");
                    return true;
                }
            }
        }
        print("Collectible is NOT owned !");
        return false;
    }

    /// <summary>
    /// A fresh save starts at 150, from both the field initializer and LoadPlayerData.
    /// </summary>
    public float GetCameraSensitivity()
    {
        return _playerData.CameraSensitivity;
    }

    public void SetCameraSensitivity(float cameraSensitivity)
    {
        _playerData.CameraSensitivity = cameraSensitivity;
        FileLoadAndSave.SaveFile(_playerData, _fileName);
    }

    public float GetVolume()
    {
        return _playerData.Volume;
    }

    public void SetVolume(float volume)
    {
        _playerData.Volume = volume;
        FileLoadAndSave.SaveFile(_playerData, _fileName);
    }
    
    /// <summary>
    /// Matches on ID only, not on Owned, so any existing entry with the same ID keeps the new one
    /// out and nothing is saved; through this method the list never holds two entries with one ID.
    /// </summary>
    public void AddCollectible(CollectibleSerializable collectible)
    {
        bool hasBeenOwned = false;
        
        foreach (CollectibleSerializable col in _playerData.Collectibles)
        {
            if (col.ID == collectible.ID)
            {
                hasBeenOwned = true;
            }
        }

        if (!hasBeenOwned)
        {
            _playerData.Collectibles.Add(collectible);
        
            print("adding collectible, now : " + _playerData.Collectibles.Count);
        
            FileLoadAndSave.SaveFile(_playerData, _fileName);
        }
        

        
    }

    public List<CollectibleSerializable> GetOwnedCollectibles()
    {
        // Returns a new list, so adding to or removing from it does not change the saved
        // collectibles.
        return _playerData.Collectibles.Where(o => o.Owned).ToList();
    }

    /// <summary>
    /// Stores the colour as plain floats beside the caller's ID; the ID is what GetHairColorID
    /// hands back later, and the other colour setters work the same way.
    /// </summary>
    public void SetHairColor(Color color, int id)
    {
        _playerData.HairColor = new SerializableColor(color);
        _playerData.HairColorID = id;
        print("Changed hair color");
        FileLoadAndSave.SaveFile(_playerData, _fileName);
    }

    public void SetHairGirlColor(Color color, int id)
    {
        _playerData.HairGirlColor = new SerializableColor(color);
        _playerData.HairGirlColorID = id;
        print("Changed girl hair color");
        FileLoadAndSave.SaveFile(_playerData, _fileName);
    }
    
    public void SetSkinColor(Color color, int id)
    {
        _playerData.SkinColor = new SerializableColor(color);
        _playerData.SkinColorID = id;

        print("Changed skin color");

        FileLoadAndSave.SaveFile(_playerData, _fileName);
    }

    public void SetSkinGirlColor(Color color, int id)
    {
        _playerData.SkinGirlColor = new SerializableColor(color);
        _playerData.SkinGirlColorID = id;

        print("Changed girl skin color");

        FileLoadAndSave.SaveFile(_playerData, _fileName);
    }

    public void SetPlayerSex(PlayerDataSerializable.PlayerSex sex)
    {
        _playerData.Sex = sex;
        print("Changed player sex");
        FileLoadAndSave.SaveFile(_playerData, _fileName);
    }

    public bool GetAllLevelDone()
    {
        return _playerData.DoneAllLevels;
    }

    public void SetInvertedXControls(bool enable)
    {
        _playerData.InvertXControls = enable;
        print("Changed inverted controls : " + enable);
        FileLoadAndSave.SaveFile(_playerData, _fileName);
    }

    public void SetInvertedYControls(bool enable)
    {
        _playerData.InvertYControls = enable;
        print("Changed inverted controls : " + enable);
        FileLoadAndSave.SaveFile(_playerData, _fileName);
    }

    public int GetHairColorID()
    {
        return _playerData.HairColorID;
    }

    public int GetSkinColorID()
    {
        return _playerData.SkinColorID;
    }

    public int GetGirlHairColorID()
    {
        return _playerData.HairGirlColorID;
    }
    
    public int GetGirlSkinColorID()
    {
        return _playerData.SkinGirlColorID;
    }

    public PlayerDataSerializable.PlayerSex GetPlayerSex()
    {
        return _playerData.Sex;
    }

    public PlayerDataSerializable.PlayerRank GetPlayerRank()
    {
        return _playerData.Rank;
    }

    public string GetPlayerName()
    {
        return _playerData.Name;
    }

    public void SetPlayerName(string playerName)
    {
        _playerData.Name = playerName;
        FileLoadAndSave.SaveFile(_playerData, _fileName);
    }

    public bool GetARMode()
    {
        return _playerData.ARMode;
    }

    public void SetARMode(bool enable)
    {
        _playerData.ARMode = enable;
        FileLoadAndSave.SaveFile(_playerData, _fileName);
    }

    public void SetPlayerRank(PlayerDataSerializable.PlayerRank rank)
    {
        _playerData.Rank = rank;
        FileLoadAndSave.SaveFile(_playerData, _fileName);
    }

    public int GetScore()
    {
        return _playerData.Score;
    }

    public void SetScore(int score)
    {
        _playerData.Score = score;
        FileLoadAndSave.SaveFile(_playerData, _fileName);
    }
    

    /// <summary>
    /// A new PlayerDataSerializable starts with this true from its field initializer; SetFirstStart
    /// is the only way shown to change it.
    /// </summary>
    public bool GetFirstStart()
    {
        return _playerData.FirstStart;
    }

    public void SetFirstStart(bool firstStart)
    {
        _playerData.FirstStart = firstStart;
        FileLoadAndSave.SaveFile(_playerData, _fileName);
    }

    public bool GetInvertedXControls()
    {
        return _playerData.InvertXControls;
    }
    
    public bool GetInvertedYControls()
    {
        return  _playerData.InvertYControls;
    }

    

    /// <summary>
    /// Used for a fresh save. It sets Orion's counter to 1 and adds each world's WorldDico entry
    /// only if it is missing, so existing entries are not overwritten. Kalambi and Tisti start at
    /// 0, which GetUnlockWorld reads as locked.
    /// </summary>
    public void UnlockFirstLevel()
    {
        _playerData.OrionUnlockedLevels = 1;

        if (!_playerData.WorldDico.ContainsKey(PlayerDataSerializable.WorldsName.Orion))
        {
            _playerData.WorldDico.Add(PlayerDataSerializable.WorldsName.Orion, 1);
        }

        if (!_playerData.WorldDico.ContainsKey(PlayerDataSerializable.WorldsName.Kalambi))
        {
            _playerData.WorldDico.Add(PlayerDataSerializable.WorldsName.Kalambi, 0);
        }

        if (!_playerData.WorldDico.ContainsKey(PlayerDataSerializable.WorldsName.Tisti))
        {
            _playerData.WorldDico.Add(PlayerDataSerializable.WorldsName.Tisti, 0);
        }
        
        FileLoadAndSave.SaveFile(_playerData, _fileName);
    }

    /// <summary>
    /// Sets six levels in every world; the dictionary indexer adds or overwrites, so this works
    /// whether or not the entries exist yet.
    /// </summary>
    public void UnlockAllLevels()
    {
        _playerData.OrionUnlockedLevels = 6;
        _playerData.KalambiUnlockedLevels = 6;
        _playerData.TistiUnlockedLevels = 6;
        _playerData.WorldDico[PlayerDataSerializable.WorldsName.Orion] = _playerData.OrionUnlockedLevels;
        _playerData.WorldDico[PlayerDataSerializable.WorldsName.Kalambi] = _playerData.KalambiUnlockedLevels;
        _playerData.WorldDico[PlayerDataSerializable.WorldsName.Tisti] = _playerData.TistiUnlockedLevels;
        FileLoadAndSave.SaveFile(_playerData,_fileName);
    }

    /// <summary>
    /// Takes the world from the scene name, with Orion as the default when no world name matches,
    /// and the level number from the last character, which must be a digit or int.Parse throws.
    /// </summary>
    public void UnlockNextLevel(string currentSceneName)
    {
        PlayerDataSerializable.WorldsName world = PlayerDataSerializable.WorldsName.Orion;
        
        if (currentSceneName.Contains("Orion"))
        {
            world = PlayerDataSerializable.WorldsName.Orion;
        }
        else if (currentSceneName.Contains("Kalambi"))
        {
            world = PlayerDataSerializable.WorldsName.Kalambi;
        }
        else if (currentSceneName.Contains("Tisti"))
        {
            world = PlayerDataSerializable.WorldsName.Tisti;
        }

        // For "Orion3" this gives 3.
        int currentScene = int.Parse(currentSceneName.Substring(currentSceneName.Length-1,1));


        // Finishing a sixth level moves to the next world in enum order at level 0, so "Orion6"
        // tests Kalambi's counter against 0.
        if (currentSceneName.Contains("6"))
        {
            world = world + 1;
            currentScene = 0;
        }
        
        
        print("Current scene number : " + currentScene);

        // Only finishing the highest unlocked level advances. With OrionUnlockedLevels at 3,
        // completing "Orion3" raises it to 4, copies 4 into WorldDico and sets Orion's new-level
        // flag, while replaying "Orion2" changes nothing. After "Orion6", a Kalambi counter of 0
        // becomes 1, which unlocks that world.
        switch (world)
        {
            case PlayerDataSerializable.WorldsName.Orion:
                print("Unlocked scenes : " + _playerData.OrionUnlockedLevels);
                if (_playerData.OrionUnlockedLevels == currentScene)
                {
                    print("Unlock next level");
                    _playerData.OrionUnlockedLevels++;
                    _playerData.WorldDico[world] = _playerData.OrionUnlockedLevels;
                   
                    
                    SetNewLevelUnlock(true,PlayerDataSerializable.WorldsName.Orion);
                }
                break;
            case PlayerDataSerializable.WorldsName.Kalambi:
                print("Unlocked scenes : " + _playerData.KalambiUnlockedLevels);
                if (_playerData.KalambiUnlockedLevels == currentScene)
                {
                    print("Unlock next level");
                    _playerData.KalambiUnlockedLevels++;
                    _playerData.WorldDico[world] = _playerData.KalambiUnlockedLevels;


                    SetNewLevelUnlock(true,PlayerDataSerializable.WorldsName.Kalambi);

                }
                break;
            case PlayerDataSerializable.WorldsName.Tisti:
                print("Unlocked scenes : " + _playerData.TistiUnlockedLevels);
                if (_playerData.TistiUnlockedLevels == currentScene)
                {
                    print("Unlock next level");
                    _playerData.TistiUnlockedLevels++;
                    _playerData.WorldDico[world] = _playerData.TistiUnlockedLevels;
                    
                    SetNewLevelUnlock(true,PlayerDataSerializable.WorldsName.Tisti);
                }
                break;
            
        }
        
        // Saves whether or not a level was unlocked.
        FileLoadAndSave.SaveFile(_playerData,_fileName);
        
    }

    /// <summary>
    /// One flag per world, read back by GetNewLevelUnlock; passing false clears it.
    /// </summary>
    public void SetNewLevelUnlock(bool unlocked, PlayerDataSerializable.WorldsName world)
    {
        switch (world)
        {
            case PlayerDataSerializable.WorldsName.Orion:
                _playerData.NewOrionLevelUnlock = unlocked;
                break;
            case PlayerDataSerializable.WorldsName.Kalambi:
                _playerData.NewKalambiLevelUnlock = unlocked;
                break;
            case PlayerDataSerializable.WorldsName.Tisti:
                _playerData.NewTistiLevelUnlock = unlocked;
                break;
        }
        
        FileLoadAndSave.SaveFile(_playerData,_fileName);
    }

    public bool GetNewLevelUnlock(PlayerDataSerializable.WorldsName world)
    {
        switch (world)
        {
            case PlayerDataSerializable.WorldsName.Orion:
                return _playerData.NewOrionLevelUnlock;
               
            case PlayerDataSerializable.WorldsName.Kalambi:
                return _playerData.NewKalambiLevelUnlock ;
                
            case PlayerDataSerializable.WorldsName.Tisti:
                return _playerData.NewTistiLevelUnlock;
                
        }

        return false;
    }


    /// <summary>
    /// Like GetNewLevelUnlock and GetUnlockWorld, this returns the default, 0 or false, for a value
    /// outside the three worlds.
    /// </summary>
    public int GetUnlockLevel(PlayerDataSerializable.WorldsName world)
    {
        switch (world)
        {
            case PlayerDataSerializable.WorldsName.Orion:
                return _playerData.OrionUnlockedLevels;
            case PlayerDataSerializable.WorldsName.Kalambi:
                return _playerData.KalambiUnlockedLevels;
            case PlayerDataSerializable.WorldsName.Tisti:
                return _playerData.TistiUnlockedLevels;
        }

        return 0;
    }

    /// <summary>
    /// A world counts as unlocked once its counter is above 0; a fresh save unlocks only Orion.
    /// </summary>
    public bool GetUnlockWorld(PlayerDataSerializable.WorldsName world)
    {
        switch (world)
        {
            case PlayerDataSerializable.WorldsName.Orion:
                if (_playerData.OrionUnlockedLevels > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
                
            case PlayerDataSerializable.WorldsName.Kalambi:
                if (_playerData.KalambiUnlockedLevels > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
                
            case PlayerDataSerializable.WorldsName.Tisti:
                if (_playerData.TistiUnlockedLevels > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
                
        }

        return false;
    }

    /// <summary>
    /// Keeps the best score per level name and returns only the gain. A first score of 40 stores
    /// and returns 40; a later 55 stores 55 and returns 15; a later 30 or a repeat 55 returns 0 and
    /// saves nothing.
    /// </summary>
    public int SetScoreLevel(string levelName, int score)
    {
        if (_playerData.ScoreDico.ContainsKey(levelName))
        {
            print("Current score : " + _playerData.ScoreDico[levelName]);
            if (score > _playerData.ScoreDico[levelName])
            {
                int difference = score - (_playerData.ScoreDico[levelName]);
                
                print("Added score : " + difference);
                _playerData.ScoreDico[levelName] = score;
                FileLoadAndSave.SaveFile(_playerData,_fileName);
                return difference;
            }
        }
        else
        {
            _playerData.ScoreDico.Add(levelName, score);
            FileLoadAndSave.SaveFile(_playerData,_fileName);
            print("Added score : " + _playerData.ScoreDico[levelName]);
            return score;
        }

        return 0;
    }

    /// <summary>
    /// A level with no stored score reports 0.
    /// </summary>
    public int GetLevelScore(string levelName)
    {
        if (_playerData.ScoreDico.ContainsKey(levelName))
        {
            return _playerData.ScoreDico[levelName];
        }

        return 0;
    }
    
    /// <summary>
    /// LoadFile gives null when no file exists, and the as cast gives null when the file holds
    /// another type; both lead to a fresh save. A file the binder rejects throws instead, so it
    /// never reaches this branch.
    /// </summary>
    private void LoadPlayerData()
    {
        _playerData = FileLoadAndSave.LoadFile(_fileName) as PlayerDataSerializable;

        if (_playerData == null)
        {
            print("Save doesn't exists, creating one now");
            _playerData = new PlayerDataSerializable();
            _playerData.Score = 0;
            _playerData.Rank = PlayerDataSerializable.PlayerRank.Kadet;
            _playerData.Collectibles = new List<CollectibleSerializable>();

            // These run after _playerData is assigned because they write into it and save it.
            UnlockFirstLevel();

            SetCameraSensitivity(150);

            // Clears a key kept in PlayerPrefs, outside this file, so a new save does not inherit
            // it from an earlier one.
            PlayerPrefs.DeleteKey("OrionStarted");
            
            FileLoadAndSave.SaveFile(_playerData,_fileName);
            
        }
        
    }
    
}
