/*
 * Runs Program.Run over a script of held keys and typed console text, then checks its printed
 * output, that InvertFlight inverted the bird's flight, and that no chirp was played.
 */
using System.IO;
using FMODUnity;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void ProgramRunsTheSceneFromInputLines()
    {
        string lines = new string('\n', 400) + "mouse0\n\nrightalt\ntext=InvertFlight\nreturn\n\nrightalt\ntext=Quit\nreturn\n\nmouse1\n";
        string output = Play.Output(() => Program.Run(new StringReader(lines)));
        Assert.Contains("Enabled Camera Position Seeker", output);
        Assert.True(Play.Get<Flight>("Bird").invertedFlight);
        Assert.Contains("quitting", output);
        Assert.DoesNotContain(GameScene.Chirp, RuntimeManager.Played);
    }
}
