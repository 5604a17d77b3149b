using System;
using System.IO;
using Heyzap;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: each starts the game as host/ does, with its saves in a temporary folder and the stand-ins unpaid,
/// and drives it with the start's typed commands. The engine is one static world, so tests run one at a time.
/// </summary>
public abstract class GameTest : IDisposable
{
    static readonly TextWriter s_Console = Console.Out;
    protected readonly StringWriter Output = new StringWriter();
    protected readonly string DataPath = Directory.CreateTempSubdirectory("game-test").FullName;

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
        Console.SetOut(Output);
        UnityPurchasing.answerPaid = false;
        UnityPurchasing.owned.Clear();
        HZIncentivizedAd.noFill = HZIncentivizedAd.incomplete = false;
        Social.refuseSignIn = false;
        UnityEngine.Random.InitState(1);
        GameManager.alwaysGetSaveMe = GameManager.disablePhases = false;
        SROptions.Current.isInvisible = false;
        Launch();
    }

    /// <summary>A start of the program: the saves are read again and the scene loads.</summary>
    protected void Launch()
    {
        Engine.Reset();
        PlayerPrefs.Load();
        GameScene.Load();
        Program.Run(Program.FrameTime);
    }

    /// <summary>Quits as a player does, then starts again.</summary>
    protected void Restart()
    {
        Do("quit");
        Launch();
    }

    protected void Do(params string[] commands)
    {
        foreach (string c in commands) Program.Execute(c);
    }

    protected string Screen { get { return Program.Screen(); } }
    protected GameMode Mode { get { return GameManager.Instance.currentMode; } }
    protected int Score { get { return (int)Serializer.Get(GameManager.Instance, "m_Score"); } }
    protected int Gems { get { return GameManager.Instance.currencyCount; } }

    public void Dispose()
    {
        Engine.Reset();
        Console.SetOut(s_Console);
        Directory.Delete(DataPath, true);
    }
}
