/*
 * Plays the scene frame by frame through Play and checks what its scripts leave behind: material
 * parameters, blits in Graphics.Blits, sounds in RuntimeManager.Played, cursor state, printed
 * output and which objects exist. Each test reloads the scene, which also clears the recorded
 * blits and sounds, and the assembly runs tests one at a time. At 60 frames a second, 60 frames
 * are one second.
 */
using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Timeline;
using Xunit;

public class WorldTests
{
    /// <summary>
    /// Plays one frame after loading so the dispatch has updated once before its materials are
    /// read.
    /// </summary>
    static ScreenShaderDispatch Dispatch()
    {
        Play.LoadFlying();
        Play.Frames(1);
        return Play.Get<ScreenShaderDispatch>("CamFlight");
    }

    /// <summary>
    /// Plays up to frames frames and returns the wind clones from the first frame in which any
    /// exist, or an empty array if none appear.
    /// </summary>
    static GameObject[] Gusts(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            Play.Frames(1);
            var found = Object.FindObjectsOfType<Transform>().Where(t => t.name == "Curly Wind(Clone)").Select(t => t.gameObject).ToArray();
            if (found.Length > 0) return found;
        }
        return new GameObject[0];
    }

    [Fact]
    public void PaperAndOrientationChangeEveryEighthSecondNeverTheSameTwiceWhileNoiseCrossFades()
    {
        ScreenShaderDispatch screen = Dispatch();
        Material post = screen.postShader;
        (float, float) last = (post.GetFloat("xMult"), post.GetFloat("yMult"));
        Texture paper = post.GetTexture("_WoodBlockPrint"), noise = screen.noiseTextures[screen.noise2];
        var seen = new HashSet<(float, float)>();
        int steps = 0, fades = 0;
        // 476 frames are 7.93 s; at one change per eighth of a second, 7.5 frames, that is 63
        // completed changes, the count asserted after the loop.
        for (int i = 0; i < 476; i++)
        {
            Play.Frames(1);
            var now = (post.GetFloat("xMult"), post.GetFloat("yMult"));
            Assert.InRange(post.GetFloat("noiseLerp"), 0, 1);
            // A new _Noise2 texture starts a cross-fade, and the texture that had been fading in
            // must now be the one in _Noise1.
            if (post.GetTexture("_Noise2") != null && post.GetTexture("_Noise2") != noise)
            {
                Assert.Same(noise, post.GetTexture("_Noise1"));
                noise = post.GetTexture("_Noise2");
                fades++;
            }
            // Unchanged paper must keep the multipliers; new paper must bring a pair that differs
            // from the previous one, so no orientation repeats twice in a row.
            if (post.GetTexture("_WoodBlockPrint") == paper)
            {
                Assert.Equal(last, now);
                continue;
            }
            Assert.NotEqual(last, now);
            seen.Add(last = now);
            paper = post.GetTexture("_WoodBlockPrint");
            steps++;
        }
        Assert.Equal(63, steps);
        Assert.Equal(4, seen.Count);
        Assert.True(fades >= 20);
    }

    [Fact]
    public void OnlyVisibleEmittersAreUploadedUntilASecondOldAndAFlashLastsFlashDuration()
    {
        ScreenShaderDispatch screen = Dispatch();
        Material distance = screen.distanceEffectMat;
        // Of the emitters at z = -500 and z = 100, only the second is counted and uploaded as
        // origin 0.
        screen.AddDistanceEmitter(new Vector4(0, 12, -500, 0));
        screen.AddDistanceEmitter(new Vector4(0, 12, 100, 0));
        Play.Frames(59);
        Assert.Equal(1, distance.GetInt("_Count"));
        Assert.Equal(new Vector4(0, 12, 100, 0), distance.GetVectorArray("_Origins")[0]);
        // Once past 60 frames, one second, no emitter is uploaded any more.
        Play.Frames(2);
        Assert.Equal(0, distance.GetInt("_Count"));
        Graphics.Blits.Clear();
        screen.StartFlash();
        Play.Frames(120);
        // 59 to 61 flash blits in 120 frames means the flash lasts about one second, with a frame
        // of slack each way.
        Assert.InRange(Graphics.Blits.Count(b => b.mat == screen.flashMat), 59, 61);
        Assert.DoesNotContain(Graphics.Blits, b => b.source == b.dest);
    }

    [Fact]
    public void SkyColourIsBlendedFromNoMansLandAndRecognised()
    {
        ScreenShaderDispatch screen = Dispatch();
        Color bottom = Color.red, mid = Color.white, top = Color.black;
        // Red, white and black blended at 0.5 must give the mid colour (0.9, 0.875, 0.85), which
        // is recognised as current while the result at 1 is not.
        screen.SetSkyColorFromNoMans(bottom, mid, top, 0.5f);
        Assert.True(new Color(0.9f, 0.875f, 0.85f) == Play.Get<Skybox>("CamFlight").material.GetColor("_MidColor"));
        Assert.True(screen.IsCurrentSkyColor(screen.ReturnSkyColorFromNoMans(bottom, mid, top, 0.5f)));
        Assert.False(screen.IsCurrentSkyColor(screen.ReturnSkyColorFromNoMans(bottom, mid, top, 1)));
    }

    [Fact]
    public void WaterSoundStartsOnceOverWaterAndStopsWhenLeaving()
    {
        Flight flight = Play.LoadFlying();
        int Starts() => RuntimeManager.Played.Count(p => p == GameScene.Water);
        Assert.Contains("You are flying over water", Play.Output(() => Play.Frames(300)));
        Assert.Equal(1, Starts());
        Play.Frames(120);
        Assert.DoesNotContain("over water", Play.Output(() => Play.Frames(60)));
        // Placing the bird at (0, 10, 40) must start the water sound a second time within two
        // frames.
        flight.transform.position = new Vector3(0, 10, 40);
        Play.Frames(2);
        Assert.Equal(2, Starts());
    }

    [Fact]
    public void RejectPlaysTheCutsceneFromTheBirdAndGivesFlightBackJustBeforeTheEnd()
    {
        Flight flight = Play.LoadFlying();
        Rejections reject = Play.Get<Rejections>("Rejections");
        Play.Frames(1);
        // The command must at once disable flight, put the reject object at the reject camera and
        // the bird at the third root track's position, and play the chirp.
        Play.Console("Reject");
        Assert.False(flight.enabled);
        Assert.True(reject.reject.transform.position == reject.rejectcam.transform.position);
        Assert.True(flight.transform.position == ((AnimationTrack)reject.timeline.GetRootTrack(2)).position);
        Assert.True(reject.rejection.time > 0);
        Assert.Contains(GameScene.Chirp, RuntimeManager.Played);
        // Flight stays off for 168 frames (2.8 s) and must be back within ten more.
        Play.Frames(168);
        Assert.False(flight.enabled);
        Play.Frames(10);
        Assert.True(flight.enabled);
    }

    [Fact]
    public void EscapePausesTheGameAndEscapeAgainResumesIt()
    {
        Flight flight = Play.LoadFlying();
        PlayPause menu = Play.Get<PlayPause>("Menus");
        Canvas pause = menu.PauseMenu.GetComponent<Canvas>();
        Play.Frames(1);
        Play.Frames(1, "escape");
        // Pausing unlocks and shows the cursor, disables flight, hides the GUI and enables the
        // pause canvas; the second press reverses all five.
        Assert.Equal((CursorLockMode.None, true, false, false, true), (Cursor.lockState, Cursor.visible, flight.enabled, menu.GUI.activeSelf, pause.enabled));
        Play.Frames(1);
        Play.Frames(1, "escape");
        Assert.Equal((CursorLockMode.Locked, false, true, true, false), (Cursor.lockState, Cursor.visible, flight.enabled, menu.GUI.activeSelf, pause.enabled));
    }

    [Fact]
    public void ConsoleQuitEndsTheGameAndMainMenuReloadsTheScene()
    {
        Flight flight = Play.LoadFlying();
        bool quit = false;
        System.Action onQuit = () => quit = true;
        // The handler is removed straight after the command so it does not stay attached to
        // Application.quitting.
        Application.quitting += onQuit;
        Play.Console("Quit");
        Application.quitting -= onQuit;
        Assert.True(quit);
        Play.Console("Main_Menu");
        // Unity's overloaded equality makes the old component equal null once the reload has
        // destroyed it, while the new Bird carries a fresh Flight.
        Assert.True(flight == null);
        Assert.NotNull(GameObject.Find("Bird").GetComponent<Flight>());
    }

    [Fact]
    public void HideMouseLocksAndHidesTheCursorAndEscapeTogglesIt()
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        Play.Load();
        // With PlayPause off, the cursor lock and each escape toggle come from the remaining scene
        // scripts.
        Play.Get<PlayPause>("Menus").enabled = false;
        Play.Frames(1);
        Assert.Equal((CursorLockMode.Locked, false), (Cursor.lockState, Cursor.visible));
        Play.Frames(1, "escape");
        Assert.Equal((CursorLockMode.None, true), (Cursor.lockState, Cursor.visible));
        Play.Frames(1);
        Play.Frames(1, "escape");
        Assert.Equal((CursorLockMode.Locked, false), (Cursor.lockState, Cursor.visible));
    }

    [Fact]
    public void ConsoleOpensOnEitherShortcutClosesOnEscapeAndRunsTheTypedName()
    {
        Play.Load();
        ToriDebugger console = Play.Get<ToriDebugger>("Console");
        Play.Frames(1, "rightalt");
        Assert.NotNull(GameObject.Find("Console Canvas"));
        Play.Frames(1, "escape");
        Assert.Null(GameObject.Find("Console Canvas"));
        // Left Alt with x is the second shortcut; the typed name followed by Return runs the
        // command and closes the console.
        Play.Frames(1, "leftalt", "x");
        Input.Feed(new string[0], 0, 0, "UnlockBridgeIsland");
        Engine.Frame(1f / 60);
        Play.Frames(1, "return");
        Assert.True(console.bridgeIsland.activeSelf);
        Assert.Null(GameObject.Find("Console Canvas"));
    }

    [Fact]
    public void WindGustsSpawnAtEveryLocationOnARepeatingTimerAndLastTwoSeconds()
    {
        Play.Load();
        // Positions are compared element by element, so the gusts must come one per spawn
        // location, in the same order.
        GameObject[] gusts = Gusts(200);
        Assert.Equal(Play.Get<SpawnWind>("Wind").spawnLocations.Select(s => s.position), gusts.Select(g => g.transform.position));
        // Gusts still exist 118 frames after spawning and are gone three frames later, about two
        // seconds.
        Play.Frames(118);
        Assert.All(gusts, g => Assert.True(g != null));
        Play.Frames(3);
        Assert.All(gusts, g => Assert.True(g == null));
        Assert.Equal(2, Gusts(200).Length);
    }

    [Fact]
    public void ShadowIslandPartsDrawIntoABufferAfterTheSkyboxEveryFrame()
    {
        Play.Load();
        Play.Frames(3);
        // Three frames have run, yet the one buffer holds a single frame's four calls, so it is
        // refilled each frame; draw calls are named by their mesh.
        CommandBuffer buffer = Assert.Single(Camera.main.GetCommandBuffers(CameraEvent.AfterSkybox));
        var frame = new[] { "SetGlobalMatrix", "Shadow Gate", "SetGlobalMatrix", "Shadow Rock" };
        Assert.Equal(frame, buffer.Calls.Select(c => c.value is Mesh m ? m.name : c.call));
    }

    [Fact]
    public void FlyingIntoTheWindWallPlaysItsWind()
    {
        Play.LoadFlying();
        ParticleSystem wind = Play.Get<InvisibleWall>("Wind Wall").windwall;
        // The wind must stay stopped for 420 frames, 7 s, and then play within 20 more.
        Play.Frames(420);
        Assert.False(wind.isPlaying);
        Play.Frames(20);
        Assert.True(wind.isPlaying);
    }

    [Fact]
    public void PillarsTurnPurpleOnlyWhenBothAnimatorsFinishAndQuitRestoresThem()
    {
        Play.Load();
        TurnPurple gate = Play.Get<TurnPurple>("Purple Gate");
        // Colours are read from the shared materials, which Application.Quit must put back; one
        // finished animator alone changes nothing.
        Material blue = gate.blueRend.sharedMaterial, red = gate.redRend.sharedMaterial;
        gate.blueAnim.Play("Finished");
        Play.Frames(1);
        Assert.True(blue.color == gate.blueColor && red.color == gate.redColor);
        gate.redAnim.Play("Finished");
        Play.Frames(1);
        Assert.True(blue.color == gate.newColor && red.color == gate.newColor);
        Application.Quit();
        Assert.True(blue.color == gate.blueColor && red.color == gate.redColor);
    }

    [Fact]
    public void RegaliaFlashesWhiteHidesFadesBackAndGoesOnlyOnce()
    {
        Flight flight = Play.LoadFlying();
        GameObject regalia = GameObject.Find("Regalia");
        UnityEngine.UI.Image backdrop = Play.Get<UnityEngine.UI.Image>("Poem Background");
        // From z = 295, two right-clicks 56 frames apart start it: 12 frames on, the backdrop is
        // opaque and the mesh shows, 12 more hide the mesh, and 200 more destroy it and leave the
        // backdrop clear.
        flight.transform.position = new Vector3(0, 10, 295);
        Play.Frames(1);
        Play.Frames(1, "mouse1");
        Play.Frames(55);
        Play.Frames(1, "mouse1");
        Play.Frames(12);
        Assert.True(backdrop.color.a > 0.99f);
        Assert.True(regalia.GetComponent<MeshRenderer>().enabled);
        Play.Frames(12);
        Assert.False(regalia.GetComponent<MeshRenderer>().enabled);
        Play.Frames(200);
        Assert.True(regalia == null);
        Assert.True(backdrop.color.a < 0.01f);
    }

    [Fact]
    public void VideoRendersIntoATextureOfTheClipsSizeKeepingItsAspect()
    {
        Play.Load();
        Video video = Play.Get<Video>("Video");
        Play.Frames(1);
        RenderTexture texture = Assert.IsType<RenderTexture>(video.image.texture);
        Assert.Same(texture, video.player.targetTexture);
        Assert.Equal((1920, 1080), (texture.width, texture.height));
        // The y scale is 1080/1920 = 0.5625, checked to four places.
        Assert.Equal(1080f / 1920, video.image.transform.localScale.y, 4);
    }

    [Fact]
    public void TheFrameReachesTheScreenThroughThePostFilter()
    {
        Play.Load();
        Play.Frames(1);
        // The last blit goes to the screen, a null destination, through PostFilter's PostEffect,
        // reading what the single post-shader blit wrote.
        var last = Graphics.Blits.Last();
        Assert.Null(last.dest);
        Assert.Same(Play.Get<PostFilter>("CamFlight").PostEffect, last.mat);
        Assert.Same(Graphics.Blits.Single(b => b.mat == Play.Get<ScreenShaderDispatch>("CamFlight").postShader).dest, last.source);
    }
}
