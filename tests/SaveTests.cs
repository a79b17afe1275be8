/*
 * Tests the save system end to end. Each test starts a DataManager on a fresh GameObject and
 * checks what it writes to, or reads back from, SaveFolder. One test restarts the DataManager to
 * show that player data comes back from disk. The last test calls FileLoadAndSave directly,
 * writing a file it should refuse to load.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class SaveTests : EngineTest
{
    /// <summary>
    /// Adding the component is all it takes: the test below expects this start alone to create
    /// playerDataSaved08.gd.
    /// </summary>
    static DataManager StartDataManager()
    {
        return new GameObject("DataManager").AddComponent<DataManager>();
    }

    [Fact]
    public void FreshSaveIsWrittenAndReadBackByTheNextStart()
    {
        DataManager data = StartDataManager();
        Assert.True(File.Exists(Path.Combine(SaveFolder, "playerDataSaved08.gd")));
        Assert.Equal(1, data.GetUnlockLevel(PlayerDataSerializable.WorldsName.Orion));
        Assert.False(data.GetUnlockWorld(PlayerDataSerializable.WorldsName.Kalambi));

        data.AddScore(25);
        data.SetPlayerSex(PlayerDataSerializable.PlayerSex.Female);
        data.SetHairColor(new Color(0.5f, 0.25f, 1f), 3);
        data.AddCollectible(new CollectibleSerializable("Trophy", 7, true));
        data.SetScoreLevel("01_Orion_01", 40);

        // Starting a second DataManager after Host.Reset means the values asserted next must come
        // from the file the first one wrote.
        Host.Reset();
        DataManager reloaded = StartDataManager();
        Assert.Equal(25, reloaded.GetScore());
        Assert.Equal(PlayerDataSerializable.PlayerSex.Female, reloaded.GetPlayerSex());
        Assert.Equal(3, reloaded.GetHairColorID());
        Assert.True(reloaded.CheckCollectibleOwned(7));
        Assert.Equal(40, reloaded.GetLevelScore("01_Orion_01"));
    }

    [Fact]
    public void SetScoreLevelKeepsTheBestScoreAndReturnsOnlyTheGain()
    {
        DataManager data = StartDataManager();
        Assert.Equal(40, data.SetScoreLevel("01_Orion_02", 40));
        // The return is the gain over the stored best: 55 - 40 = 15. A lower score of 30 returns 0
        // and keeps 55.
        Assert.Equal(15, data.SetScoreLevel("01_Orion_02", 55));
        Assert.Equal(0, data.SetScoreLevel("01_Orion_02", 30));
        Assert.Equal(55, data.GetLevelScore("01_Orion_02"));
    }

    [Fact]
    public void UnlockNextLevelAdvancesOnlyFromTheHighestUnlockedLevelAndOpensTheNextWorldAfterSix()
    {
        DataManager data = StartDataManager();
        // Level 2 is not yet the highest unlocked level (1), so nothing advances.
        data.UnlockNextLevel("01_Orion_02");
        Assert.Equal(1, data.GetUnlockLevel(PlayerDataSerializable.WorldsName.Orion));

        data.UnlockNextLevel("01_Orion_01");
        Assert.Equal(2, data.GetUnlockLevel(PlayerDataSerializable.WorldsName.Orion));
        Assert.True(data.GetNewLevelUnlock(PlayerDataSerializable.WorldsName.Orion));

        // Finishing Orion's sixth level unlocks Kalambi, starting at its level 1.
        data.UnlockNextLevel("01_Orion_06");
        Assert.True(data.GetUnlockWorld(PlayerDataSerializable.WorldsName.Kalambi));
        Assert.Equal(1, data.GetUnlockLevel(PlayerDataSerializable.WorldsName.Kalambi));
    }

    [Fact]
    public void SaveHoldingAnEngineTypeIsRefused()
    {
        using (FileStream file = File.Create(Path.Combine(SaveFolder, "foreign.gd")))
        {
            // The file holds a serialized UnityEngine Color.
            new BinaryFormatter().Serialize(file, new Color(1f, 0f, 0f));
        }
        Assert.Throws<SerializationException>(() => FileLoadAndSave.LoadFile("foreign"));

        // the refused file is let go, so a save can replace it
        FileLoadAndSave.SaveFile(25, "foreign");
        // Reading back 25 shows the earlier failed load left the file open for rewriting.
        Assert.Equal(25, FileLoadAndSave.LoadFile("foreign"));
    }
}
