// The start: plays the engine's part for one level. It builds the level's scene (LevelScene), waits until play
// starts and two seconds more, taps each tile given on the command line in turn (waiting until the player stands
// idle, then two seconds as a player would), lets a victory count to its end, and prints the game's own log,
// then the player's tile and the saved score. The save (Application.persistentDataPath) is continued from run to run.
//
//     dotnet run --project examples/Play -- 01_Orion_01 1.5,0,0 1.5,0,1 2,0,1
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.Error.WriteLine("usage: Play <level scene> [x,y,z ...]   e.g. Play 01_Orion_01 1.5,0,0 1.5,0,1 2,0,1");
            return 2;
        }
        string level = args[0];
        LevelScene scene = LevelScene.Load(level);
        Console.WriteLine("== Save: " + SavedScore(level));

        if (!Host.RunUntil(() => scene.Game.Playing, 600))
        {
            Console.Error.WriteLine("== Play did not start");
            return 1;
        }
        Host.RunSeconds(2f);
        for (int i = 1; i < args.Length; i++)
        {
            if (!scene.Game.Playing)
            {
                Console.WriteLine("== Play has stopped: the taps left are not made");
                break;
            }
            Vector3 tile = ParseTile(args[i]);
            Console.WriteLine("== Tap " + tile);
            Console.WriteLine("== Walked " + string.Join(" > ", scene.Tap(tile)));
            Host.RunSeconds(2f);
        }

        if (scene.Victory.CanvasGroupVictory.gameObject.activeSelf)
        {
            Host.RunUntil(() => scene.Victory.ButtonNext.interactable && (JalmetiaExample.INSTANCE.ScoreError || JalmetiaExample.INSTANCE.ScoreSaved), 3000);
            Console.WriteLine("== Victory: level score " + scene.Victory.LevelScoreText.text + ", total " + scene.Victory.TotalScoreText.text
                + ", rank " + scene.Victory.RankName.text + (JalmetiaExample.INSTANCE.ScoreError ? " (leaderboard: not signed in)" : ""));
        }
        Console.WriteLine("== Player tile: " + scene.PlayerTile);
        Console.WriteLine("== Saved: " + SavedScore(level));
        return 0;
    }

    static string SavedScore(string level)
    {
        DataManager data = DataManager.INSTANCE;
        return level + " best " + data.GetLevelScore(level) + ", total score " + data.GetScore() + ", rank " + data.GetPlayerRank()
            + ", Orion levels unlocked " + data.GetUnlockLevel(PlayerDataSerializable.WorldsName.Orion);
    }

    static Vector3 ParseTile(string text)
    {
        string[] parts = text.Split(',');
        if (parts.Length != 3)
        {
            throw new ArgumentException("A tile is x,y,z: " + text);
        }
        return new Vector3(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture),
            float.Parse(parts[2], CultureInfo.InvariantCulture));
    }
}
