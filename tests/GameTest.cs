using System;
using System.IO;
using System.Linq;
using AutoLocalization;
using UnityEngine;
using Xunit;

// The engine stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the scene anew on a device with no saved preferences, and plays it through
/// the start's own commands.
/// </summary>
public abstract class GameTest
{
    readonly StringWriter _output = new StringWriter();

    protected GameTest()
    {
        Console.SetOut(_output);
        PlayerPrefs.DeleteAll();
        Application.systemLanguage = SystemLanguage.English;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        PreciseLocale.Region = "US";
        Screen.dpi = 440f;
        LocalizationData.Entity.ChangeLanguage(AvailableLanguage.English);
        Scene.Load();
        Engine.Frame();
    }

    protected static GameplayManager Game => GameplayManager.Instance;

    protected static ClipControl Clips => ClipControl.Instance;

    /// <summary>A command of the start, as a player types it.</summary>
    protected static void Do(string command) => Program.Run(command.Split(' '));

    protected static void Wait(double seconds) => Do("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));

    protected static void Launch() => Wait(4.6);

    protected static GameObject Named(string name) => Engine.Objects.First(o => o.name == name);

    protected static ClipHead[] Heads => Engine.Objects.SelectMany(o => o.GetComponents<ClipHead>()).ToArray();

    /// <summary>What the device stand-ins and the start printed so far.</summary>
    protected string Said => _output.ToString();

    protected string Screenful()
    {
        var before = Said.Length;
        Do("show");
        return Said.Substring(before);
    }
}
