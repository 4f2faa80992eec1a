/*
 * Tests for island progression: solving auras by right click, stage changes, sky colours, poem
 * lines, sound rocks, island unlocks, aura fading, the singer and orb lookup. The helpers place
 * the bird with At and solve an aura with Solve, which puts the bird 5 units short of the aura on
 * z, right-clicks and waits two frames. Engine side effects are read from the stubs' records:
 * Graphics.Blits for the screen flash and RuntimeManager.Played for sounds. The scene objects are
 * found by their names in the loaded scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class IslandTests
{
    /// <summary>
    /// Puts the bird on the z axis at height 10 and leaves rotation and speed unchanged.
    /// </summary>
    static void At(Flight f, float z) => f.transform.position = new Vector3(0, 10, z);

    static void Solve(Flight f, Aura a)
    {
        At(f, a.transform.position.z - 5);
        Play.Frames(1, "mouse1");
        Play.Frames(2);
    }

    static IslandProgression Island() => Play.Get<IslandProgression>("Haiku Island");

    static Material Sky() => Play.Get<Skybox>("CamFlight").material;

    /// <summary>
    /// A flash counts as any recorded blit that used the flight camera's flash material.
    /// </summary>
    static bool Flashed() => Graphics.Blits.Any(b => b.mat == Play.Get<ScreenShaderDispatch>("CamFlight").flashMat);

    [Fact]
    public void RightClickInsideAnAuraSolvesIt()
    {
        Flight f = Play.LoadFlying();
        Play.Frames(1);
        IslandProgression p = Island();
        Solve(f, p.auras[0]);
        Aura a = p.major1;
        Material mat = a.effected[0].GetComponent<MeshRenderer>().material;
        // The material's renderQueue is set to 3000 first, so the later -1 shows that solving the
        // aura reset it.
        mat.renderQueue = 3000;
        GameObject moon = a.GetComponent<UnlockMoonIsland>().moonIsland;
        ParticleSystem song = a.effected[0].GetComponentInChildren<Singer>().GetComponentInChildren<ParticleSystem>();
        // z 155 puts the bird inside major1. The right-click prompt shows and the bird's halo
        // takes the aura's white.
        At(f, 155);
        Play.Frames(1);
        Assert.True(f.rightClickPrompt.activeSelf);
        Assert.Equal((Color)a.toriwhite, f.hfRend.material.color);
        RuntimeManager.Played.Clear();
        Play.Frames(1, "mouse1");
        Assert.True(Flashed());
        Assert.Contains(GameScene.Success, RuntimeManager.Played);
        Assert.Contains(GameScene.Chirp, RuntimeManager.Played);
        Assert.True(moon.activeSelf);
        Assert.Equal(1, p.currentStage);
        Assert.False(f.rightClickPrompt.activeSelf);
        // After solving, the effected material is expected to have _ZWrite 1, _SrcBlend 1,
        // _DstBlend 0 and renderQueue -1. The aura itself is destroyed, so it compares equal to
        // null.
        Assert.Equal(new[] { 1, 1, 0, -1 }, new[] { mat.GetInt("_ZWrite"), mat.GetInt("_SrcBlend"), mat.GetInt("_DstBlend"), mat.renderQueue });
        Assert.True(a == null);
        // 610 frames, just over 10 seconds at 60 frames a second, are allowed before the singer's
        // particles must be playing.
        Play.Frames(610);
        Assert.True(song.isPlaying);
    }

    [Fact]
    public void SolvingStagesActivatesMajorAurasAndShowsThePoem()
    {
        Flight f = Play.LoadFlying();
        Play.Frames(1);
        IslandProgression p = Island();
        GameObject bridge = p.pObjects.First(o => o.name == "Stage Bridge").gameObject;
        GameObject tree = p.pObjects.First(o => o.name == "Old Tree").gameObject;
        Assert.False(bridge.activeSelf);
        Assert.True(tree.activeSelf);
        Assert.False(p.major1.gameObject.activeSelf);
        Solve(f, p.auras[0]);
        Assert.True(p.major1.gameObject.activeSelf);
        Solve(f, p.major1);
        Color noMans = Play.Get<ScreenShaderDispatch>("CamFlight").noMansLandColor;
        // Solving major1 moves the sky's bottom colour 30% of the way from the no man's land
        // colour to the island's bottom colour.
        Assert.Equal(Color.Lerp(noMans, p.islandSkyColorBottom, 0.3f), Sky().GetColor("_BottomColor"));
        Assert.True(bridge.activeSelf);
        Assert.False(tree.activeSelf);
        Text[] lines = GameObject.Find("Poem Canvas").GetComponentsInChildren<Text>();
        Assert.Equal(p.poemLine1, lines[0].text);
        // Flying straight on, with a right click inside each major aura once it is reached.
        var peak = new float[4, 3];
        for (int i = 0; i < 1500; i++)
        {
            if (p.currentStage < 2) Assert.False(p.major3.gameObject.activeSelf);
            bool inside = new[] { p.major2, p.major3 }.Any(a => a != null && a.gameObject.activeSelf && a.inside);
            // The right button is held only on frames where major2 or major3 is active and the
            // bird is inside it.
            Play.Frames(1, inside ? new[] { "mouse1" } : new string[0]);
            for (int l = 0; l < 3; l++) peak[p.currentStage, l] = Math.Max(peak[p.currentStage, l], lines[l].color.a);
        }
        Assert.Equal(3, p.currentStage);
        Assert.Equal(new[] { 1f, 0, 0, 1, 1, 0, 1, 1, 1 }, Enumerable.Range(3, 9).Select(k => (float)Math.Round(peak[k / 3, k % 3], 3)));
    }

    [Fact]
    public void MajorAuraIsActivatedOncePerStage()
    {
        Flight f = Play.LoadFlying();
        Play.Frames(1);
        string output = Play.Output(() => { Solve(f, Island().auras[0]); Play.Frames(60); });
        // Over the solve and 60 more frames, exactly one console line may report an activation.
        Assert.Single(output.Split('\n'), l => l.Contains("has been activated"));
    }

    [Fact]
    public void IslandSkyIsSetOnEntryAndClearedOnExit()
    {
        Flight f = Play.LoadFlying();
        Play.Frames(1);
        IslandProgression p = Island();
        // The stage is forced to 1 without solving anything, so only entering and leaving the
        // island changes the sky.
        p.currentStage = 1;
        ScreenShaderDispatch s = Play.Get<ScreenShaderDispatch>("CamFlight");
        Material sky = Sky();
        At(f, 200);
        Play.Frames(1);
        Assert.Equal(Color.Lerp(s.noMansLandColor, p.islandSkyColorTop, 0.3f), sky.GetColor("_TopColor"));
        At(f, 0);
        Play.Frames(1);
        // Outside the island all three sky bands fall back to the plain no man's land colour.
        foreach (string band in new[] { "_BottomColor", "_MidColor", "_TopColor" })
            Assert.Equal(s.noMansLandColor, sky.GetColor(band));
        // The sky is set by hand and _MidEnd changed to 0.9. Entering the island again must leave
        // _MidEnd at 0.9.
        s.SetSkyColorFromNoMans(p.islandSkyColorBottom, p.islandSkyColorMid, p.islandSkyColorTop, 0.3f);
        sky.SetFloat("_MidEnd", 0.9f);
        At(f, 200);
        Play.Frames(1);
        Assert.Equal(0.9f, sky.GetFloat("_MidEnd"));
    }

    [Fact]
    public void SkyColorPointsWriteTheSkyAndMeasureDistance()
    {
        Play.Load();
        // IslandProgression is disabled so that only SkyColorSelector writes the skybox in this
        // test.
        Island().enabled = false;
        Play.Frames(1);
        SkyColorSelector sel = Play.Get<SkyColorSelector>("CamFlight");
        Material sky = Sky();
        Assert.Equal(sel.currentSkyBottom, sky.GetColor("_BottomColor"));
        Assert.Equal(0.6f, sky.GetFloat("_MidEnd"));
        SkyColorCenterPoint pt = Play.Get<SkyColorCenterPoint>("Sky Point");
        sel.SetNewSkyColor(pt);
        Assert.Equal(pt.topColor, sel.currentSkytop);
        Assert.Equal(pt.topColor, sky.GetColor("_TopColor"));
        Assert.Equal(0.25f, sky.GetFloat("_BottomEnd"));
        // The expected values rest on where "Sky Point" stands and how large it is in the built
        // scene. z 275 is in range at a normalised 0.5, z 350 is outside, and z 230 measures -120.
        Assert.True(pt.PositionInRange(new Vector3(0, 0, 275), out float n));
        Assert.Equal(0.5f, n);
        Assert.False(pt.PositionInRange(new Vector3(0, 0, 350), out n));
        Assert.Equal(-120f, pt.DistanceFrom(new Vector3(0, 0, 230)));
        var m = new Material(Shader.Find("Standard"));
        // With black as the base and a blend of 0.5, the mid colour is halfway to the point's
        // midColor and _MidEnd is set to the blend, 0.5.
        pt.MaterialSetSkyColor(m, Color.black, Color.black, Color.black, 0.5f);
        Assert.Equal(Color.Lerp(Color.black, pt.midColor, 0.5f), m.GetColor("_MidColor"));
        Assert.Equal(0.5f, m.GetFloat("_MidEnd"));
        UnityEngine.Object.Destroy(pt.gameObject);
        Play.Frames(1);
        // After Destroy and one frame, the point compares equal to null.
        Assert.True(pt == null);
    }

    [Fact]
    public void RegionMeasuresRangeFacingAndSkyBlend()
    {
        Play.Load();
        Region r = Play.Get<Region>("Region");
        Assert.True(r.PointInRange(new Vector3(0, 0, 300)));
        // Passing 1 as the second argument turns a point that is in range into one that is out of
        // range.
        Assert.False(r.PointInRange(new Vector3(0, 0, 300), 1));
        Assert.Equal(50f, r.DistanceFrom(new Vector3(0, 0, 350)));
        // At z 300, facing -z counts as facing the region's centre and facing +z does not.
        Assert.True(r.ObjectFacingCenter(new Vector3(0, 0, 300), Vector3.back));
        Assert.False(r.ObjectFacingCenter(new Vector3(0, 0, 300), Vector3.forward));
        var m = new Material(Shader.Find("Standard"));
        // A blend of 0.25 moves the bottom colour a quarter of the way to no man's land and is
        // also written to _DistanceFrom. _MidEnd is 0.6.
        r.MaterialSetSkyColor(m, 0.25f);
        Assert.Equal(0.25f, m.GetFloat("_DistanceFrom"));
        Assert.Equal(Color.Lerp(r.bottomColor, r.noMansLandColor, 0.25f), m.GetColor("_BottomColor"));
        Assert.Equal(0.6f, m.GetFloat("_MidEnd"));
    }

    [Fact]
    public void SoundRocksRunTheirEventsAndHideWhenFlownThrough()
    {
        Play.Load();
        Play.Frames(1);
        ToriRock moonRock = Play.Get<ToriRock>("Moon Rock"), shrineRock = Play.Get<ToriRock>("Shrine Rock");
        GameObject moon = moonRock.eventHandler.GetComponent<UnlockMoonIsland>().moonIsland;
        GameObject shrine = shrineRock.eventHandler.GetComponent<RevealObjects>().objectToReveal;
        // The PlaceSound console command runs both rocks' events. It reveals the moon island and
        // the shrine, flashes the screen, and plays the success sound twice, once per rock.
        Play.Console("PlaceSound");
        Assert.True(moon.activeSelf);
        Assert.True(shrine.activeSelf);
        Assert.True(Flashed());
        Assert.Equal(2, RuntimeManager.Played.Count(e => e == GameScene.Success));
        // OnFlownThrough hides each rock's parent object, not just the rock.
        Play.Console("OnFlownThrough");
        Assert.False(moonRock.transform.parent.gameObject.activeSelf);
        Assert.False(shrineRock.transform.parent.gameObject.activeSelf);
    }

    [Fact]
    public void SoundIsMatchedByPrefix()
    {
        Play.Load();
        ToriRock rock = Play.Get<ToriRock>("Moon Rock");
        // The given sound must begin with the rock's whole expected name. "Moo" is only the start
        // of that name, so it fails.
        Assert.True(rock.IsCorrectSound("Moonlight"));
        Assert.False(rock.IsCorrectSound("Sun"));
        Assert.False(rock.IsCorrectSound("Moo"));
    }

    [Fact]
    public void FarIslandAppearsOnceEveryAuraIsSolved()
    {
        Flight f = Play.LoadFlying();
        Play.Frames(1);
        UnlockIslands u = Play.Get<UnlockIslands>("Island Unlocker");
        Assert.False(u.islands[0].activeSelf);
        Solve(f, u.aurasOnIsland[0]);
        Assert.True(u.islands[0].activeSelf);
    }

    [Fact]
    public void IslandsStayHiddenWhileAnAuraIsUnsolved()
    {
        Flight f = Play.LoadFlying();
        UnlockIslands u = Play.Get<UnlockIslands>("Island Unlocker");
        // The unlock list is changed before the first frame, so the still unsolved major2 keeps
        // islands[0] hidden even after aura 0 is solved.
        u.aurasOnIsland = new[] { u.aurasOnIsland[0], Island().major2 };
        Play.Frames(1);
        Solve(f, u.aurasOnIsland[0]);
        Play.Frames(10);
        Assert.False(u.islands[0].activeSelf);
    }

    [Fact]
    public void AuraFadesWithDistanceOverItsScale()
    {
        Flight f = Play.LoadFlying();
        Play.Frames(1);
        Aura a = Island().auras[0];
        Material[] mats = a.effected[0].GetComponentsInChildren<Renderer>().Select(r => r.material).ToArray();
        foreach (float z in new[] { 85f, 60f })
        {
            At(f, z);
            Play.Frames(1);
            // Alpha falls linearly with distance over 30 units, as 1 - min(1, d / 30). For
            // example, d = 15 gives 0.5, and any d of 30 or more gives 0.
            float alpha = 1 - Math.Min(1, Vector3.Distance(f.transform.position, a.transform.position) / 30);
            Assert.All(mats, m => Assert.Equal(alpha, m.color.a, 4));
        }
    }

    [Fact]
    public void SingerNeverRepeatsWithinItsEventLengthAndPulses()
    {
        Flight f = Play.LoadFlying();
        Play.Frames(1);
        Aura a = Island().auras[0];
        Transform singer = a.effected[0].GetComponentInChildren<Singer>().transform;
        Solve(f, a);
        var times = new List<float>();
        float peak = 0;
        // 7200 frames, two minutes, are watched. A song start is logged at Time.time whenever the
        // count of played song events rises during a frame.
        for (int i = 0; i < 7200; i++)
        {
            int n = RuntimeManager.Played.Count(e => e == GameScene.Song);
            Play.Frames(1);
            if (RuntimeManager.Played.Count(e => e == GameScene.Song) > n) times.Add(Time.time);
            peak = Math.Max(peak, singer.localScale.x);
        }
        Assert.True(times.Count >= 2);
        // Consecutive starts must be at least 2.5 seconds apart, with 0.001 allowed for float
        // error. The singer's pulse must peak at a scale between 1.15 and 1.2.
        for (int i = 1; i < times.Count; i++) Assert.True(times[i] - times[i - 1] >= 2.499f);
        Assert.InRange(peak, 1.15f, 1.2f);
    }

    [Fact]
    public void OrbIsFoundByTheNameBeforeItsFirstSpace()
    {
        ParticleSystem orb = new GameObject("Orb").AddComponent<ParticleSystem>();
        var table = new OrbTable { ["Orb"] = orb };
        // "Orb (Clone)" is cut before its first space to "Orb" and finds the entry. "Star (1)"
        // becomes "Star", which is not in the table, so it gives null.
        Assert.Same(orb.gameObject, table.Get("Orb (Clone)"));
        Assert.Null(table.Get("Star (1)"));
    }

    [Fact]
    public void OrbNameWithoutASpaceThrows()
    {
        var table = new OrbTable();
        // A name with no space makes Get throw IndexOutOfRangeException instead of returning null.
        Assert.Throws<IndexOutOfRangeException>(() => table.Get("Orb"));
    }
}
