// Base of the tests: a fresh stand-in engine world and a temporary save folder for each test, and a check
// that the game logged no exception or error while the test ran.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class EngineTest : IDisposable
{
    protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    protected readonly List<string> Log = new List<string>();
    protected readonly List<string> Errors = new List<string>();

    protected EngineTest()
    {
        Host.Reset();
        Application.persistentDataPath = SaveFolder;
        Application.logMessageReceived += Record;
    }

    void Record(string condition, string stackTrace, LogType type)
    {
        Log.Add(condition);
        if (type == LogType.Exception || type == LogType.Error) Errors.Add(condition + "\n" + stackTrace);
    }

    public virtual void Dispose()
    {
        Host.Reset();
        Application.logMessageReceived -= Record;
        Directory.Delete(SaveFolder, true);
        Assert.Empty(Errors);
    }
}
