using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the game's scene and runs one 1/60 s frame for each line of input, until the input ends
/// or the game quits. A line lists what is held during that frame: mouse0, mouse1, key names
/// (escape, rightalt, leftalt, x, return), dx=F and dy=F for the mouse axes, text=WORD for typed
/// text.
/// </summary>
public static class Program
{
    public static void Main() => Run(Console.In);

    public static void Run(TextReader input)
    {
        bool quit = false;
        Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        GameScene.Register();
        SceneManager.LoadScene(GameScene.Name);
        string line;
        while (!quit && (line = input.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string Value(string key) => words.Where(w => w.StartsWith(key + "=")).Select(w => w.Substring(key.Length + 1)).LastOrDefault();
            float Axis(string key) => Value(key) == null ? 0 : float.Parse(Value(key), CultureInfo.InvariantCulture);
            Input.Feed(words.Where(w => !w.Contains('=')), Axis("dx"), Axis("dy"), Value("text"));
            Engine.Frame(1f / 60);
        }
        Application.quitting -= onQuit;
    }
}
