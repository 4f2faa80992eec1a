using System;
using System.IO;
using FMODUnity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the example's scene as the player would: frames with held input.</summary>
static class Play
{
    public static void Load()
    {
        GameScene.Register();
        SceneManager.LoadScene(GameScene.Name);
        RuntimeManager.Played.Clear();
        Graphics.Blits.Clear();
    }

    /// <summary>The scene with the tutorial already over, so the mouse steers.</summary>
    public static Flight LoadFlying()
    {
        Load();
        Flight flight = Get<Flight>("Bird");
        flight.tutorial = false;
        return flight;
    }

    public static void Frames(int count, params string[] held) => Frames(count, 0, 0, held);

    public static void Frames(int count, float dx, float dy, params string[] held)
    {
        for (int i = 0; i < count; i++)
        {
            Input.Feed(held, dx, dy, null);
            Engine.Frame(1f / 60);
        }
    }

    /// <summary>Right Alt, the command typed, Return: as a player uses the console.</summary>
    public static void Console(string command)
    {
        Frames(1, "rightalt");
        Input.Feed(new string[0], 0, 0, command);
        Engine.Frame(1f / 60);
        Frames(1, "return");
    }

    public static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();

    /// <summary>What the scripts print while the action runs.</summary>
    public static string Output(Action action)
    {
        TextWriter old = System.Console.Out;
        var text = new StringWriter();
        System.Console.SetOut(text);
        try { action(); }
        finally { System.Console.SetOut(old); }
        return text.ToString();
    }
}
