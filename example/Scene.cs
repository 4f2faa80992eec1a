/*
 * Registers the game's sound events and a builder for the scene named Tori, so that loading that
 * scene runs Build and creates every object in code. Build lays the world out along +z ahead of
 * the bird's start at (0, 10, 0): water at 40, wind between 60 and 90, the torii islands at 150,
 * the haiku island at 200 with auras from 100 to 330, the regalia at 300 and a sea stack at 400.
 * Small helpers place each object at a world position, give it a blank Standard material or a
 * trigger sphere, and assemble an aura with its flowers and singer. Objects are wired to one
 * another only through public fields.
 */
using FMODUnity;
using LPWAsset;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// The game's scene, built in code in place of the engine's scene file. The bird starts at
/// (0, 10, 0) facing +z; what it meets lies ahead of it on +z. Art is blank placeholders.
/// </summary>
public static class GameScene
{
    public const string Name = "Tori";
    public const string Chirp = "event:/Tori Chirp Sound Library";
    public const string Success = "event:/Aura Success";
    public const string Song = "event:/Singer Song";
    public const string Water = "event:/Water";

    /// <summary>
    /// Fills the sound bank with each event path and its length in milliseconds, from 400 for the
    /// chirp to 8000 for water, then maps Name to Build; it must run before the scene is loaded.
    /// </summary>
    public static void Register()
    {
        RuntimeManager.AddEvent(Chirp, 400);
        RuntimeManager.AddEvent(Success, 1500);
        RuntimeManager.AddEvent(Song, 2500);
        RuntimeManager.AddEvent(Water, 8000);
        UnityEngine.SceneManagement.SceneManager.Register(Name, Build);
    }

    /// <summary>
    /// Position is set before parenting, and assigning transform.parent keeps the world position,
    /// so x, y and z are world coordinates even under a parent: Moon Rock at (0, 10, 50) under Moon
    /// Arch at the same point ends with a local offset of zero.
    /// </summary>
    static GameObject Make(string name, Transform parent, float x, float y, float z, bool active = true)
    {
        var g = new GameObject(name);
        g.transform.position = new Vector3(x, y, z);
        if (parent != null) g.transform.parent = parent;
        g.SetActive(active);
        return g;
    }

    /// <summary>
    /// Each call makes a new material, so no two objects share one.
    /// </summary>
    static Material Blank() => new Material(Shader.Find("Standard"));

    /// <summary>
    /// Replaces the renderer's materials with a one-entry array, so it ends with exactly one blank
    /// material of its own.
    /// </summary>
    static T Rend<T>(GameObject g) where T : Renderer, new()
    {
        T r = g.AddComponent<T>();
        r.materials = new[] { Blank() };
        return r;
    }

    /// <summary>
    /// A trigger sphere at the object's centre: things pass through it and get trigger messages
    /// instead of being blocked.
    /// </summary>
    static void Trigger(GameObject g, float radius)
    {
        SphereCollider c = g.AddComponent<SphereCollider>();
        c.radius = radius;
        c.isTrigger = true;
    }

    /// <summary>
    /// Makes an aura scaled 30 times at height 10 and world z, clickable within 10, plus a flowers
    /// object 5 to the side and 5 further on, which carries the petals and a singer with the song
    /// event and its particles and becomes the aura's one effected object. effectedActive sets
    /// whether the flowers start active: only Aura 0 passes true, so the three major auras start
    /// with theirs hidden.
    /// </summary>
    static Aura MakeAura(string name, Transform parent, float z, bool effectedActive)
    {
        GameObject g = Make(name, parent, 0, 10, z);
        g.transform.localScale = new Vector3(30, 30, 30);
        Aura aura = g.AddComponent<Aura>();
        aura.clickableRadius = 10;
        aura.SuccessSound = Success;
        // The flowers are a scene root rather than a child of the aura, so the aura's scale,
        // position and active state are not passed down to them.
        GameObject flowers = Make(name + " Flowers", null, 5, 8, z + 5, effectedActive);
        Rend<MeshRenderer>(flowers);
        Rend<SkinnedMeshRenderer>(Make("Petals", flowers.transform, 5, 9, z + 5));
        Singer singer = Make("Singer", flowers.transform, 5, 10, z + 5).AddComponent<Singer>();
        singer.SoundEvent = Song;
        singer.speed = 10;
        Make("Sing Particles", singer.transform, 5, 10, z + 5).AddComponent<ParticleSystem>();
        aura.effected = new[] { flowers };
        return aura;
    }

    static void Build()
    {
        // The GUI, its prompts, and the poem canvas.
        GameObject gui = Make("GUI", null, 0, 0, 0);
        gui.AddComponent<Canvas>();
        gui.AddComponent<StartDark>();
        GameObject poemCanvas = Make("Poem Canvas", null, 0, 0, 0);
        poemCanvas.AddComponent<Canvas>();
        // The background and the poem line start with alpha 0, fully transparent; the line is its
        // own scene root and is later handed to the island as poemLinePrefab.
        Make("Poem Background", poemCanvas.transform, 0, 0, 0).AddComponent<Image>().color = new Color(1, 1, 1, 0);
        Text poemLine = Make("Poem Line", null, 0, 0, 0).AddComponent<Text>();
        poemLine.color = new Color(0, 0, 0, 0);

        // The bird: root with Flight, the rig, the model and its animated body.
        GameObject bird = Make("Bird", null, 0, 10, 0);
        Flight flight = bird.AddComponent<Flight>();
        GameObject rig = Make("Rig", bird.transform, 0, 10, 0);
        GameObject model = Make("Model", rig.transform, 0, 10, 0);
        model.tag = "Player";
        model.AddComponent<CharacterController>().radius = 1;
        EnvironmentCheck environment = model.AddComponent<EnvironmentCheck>();
        environment.WaterSound = Water;
        GameObject tori = Make("tori_rigged_temp", model.transform, 0, 10, 0);
        Animator anim = tori.AddComponent<Animator>();
        anim.AddState("Flap", new Flap { minGlideTime = 2, maxGlideTime = 6 });
        anim.AddState("Glide", new Glide { maxFlaps = 4 });
        anim.AddState("Perched", new RandomPerchedAction());
        anim.AddState("Waiting", new WaitBetweenAnimations { minTimeBetweenActions = 1, maxTimeBetweenActions = 3 });
        anim.AddState("Walking", new WalkForward { walkDistance = 2, walkDuration = 1 });
        // With this engine's Animator, Play enters Glide at once and calls its OnStateEnter during
        // Build, before flight.anim is set and before any script's Awake or Start has run.
        anim.Play("Glide");
        flight.anim = anim;
        flight.toriRend = Rend<SkinnedMeshRenderer>(tori);
        flight.hfRend = Rend<SkinnedMeshRenderer>(Make("Head_Feather", tori.transform, 0, 10.5f, 0.5f));
        flight.tutorial = true;
        flight.horizMax = 5;
        flight.vertMax = 5;
        flight.moveSpeedX = 0.1f;
        flight.moveSpeedY = 0.1f;
        flight.flightSpeed = 10;
        flight.cameraSpeed = 10;
        flight.flightChangeScale = 1;
        flight.flapBonus = 5;
        flight.flapCooldown = 1;
        // If CameraPositionSeeker is given these speeds, a bird at fastSpeed 25 gives (25 - 10) /
        // (40 - 10) = 0.5, so the camera sits 2.5 of its 5 units of pull-back behind the holder;
        // at 10 or below it sits on the holder.
        flight.maxSpeed = 40;
        flight.fastSpeed = 25;
        flight.cameraHolder = Make("Camera Holder", bird.transform, 0, 12, -8);
        flight.flightController = new RuntimeAnimatorController { name = "Flight Controller" };
        flight.model = model;
        flight.rig = rig;
        flight.bird = bird;
        flight.flapPrompt = Make("Flap Prompt", gui.transform, 0, 0, 0);
        flight.rightClickPrompt = Make("Right Click Prompt", gui.transform, 0, 0, 0, false);
        flight.movePrompt = Make("Move Prompt", gui.transform, 0, 0, 0, false);
        flight.draft1 = Make("Draft 1", bird.transform, -1, 10, 0, false);
        flight.draft2 = Make("Draft 2", bird.transform, 1, 10, 0, false);
        flight.hyperspeed = Make("Hyperspeed", bird.transform, 0, 10, 2).AddComponent<ParticleSystem>();
        flight.featherburst = Make("Feather Burst", bird.transform, 0, 10, 0).AddComponent<ParticleSystem>();
        flight.feathertrail = Make("Feather Trail", bird.transform, 0, 10, 0).AddComponent<ParticleSystem>();

        // The flight camera, with the post chain and the sky.
        GameObject cam = Make("CamFlight", null, 0, 12, -8);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<Skybox>().material = Blank();
        // The engine runs the camera's components that have a two-argument OnRenderImage in the
        // order they were added, the last one writing to the screen, so the order of these
        // AddComponent calls sets the post chain.
        ScreenShaderDispatch screen = cam.AddComponent<ScreenShaderDispatch>();
        screen.postShader = Blank();
        screen.blurMat = Blank();
        screen.extractMat = Blank();
        screen.distanceEffectMat = Blank();
        screen.flashMat = Blank();
        screen.paperTextures = new[] { new Texture2D(512, 512), new Texture2D(512, 512), new Texture2D(512, 512) };
        screen.noiseTextures = new[] { new Texture2D(256, 256), new Texture2D(256, 256), new Texture2D(256, 256) };
        screen.noMansLandColor = new Color(0.8f, 0.75f, 0.7f);
        screen.flashDuration = 1;
        // Keys at 0, 0.5 and 1 make the flash curve rise from 0 to a peak of 1 halfway and fall
        // back to 0.
        screen.flashCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
        SkyColorSelector sky = cam.AddComponent<SkyColorSelector>();
        sky.currentSkyBottom = new Color(0.9f, 0.8f, 0.7f);
        sky.currentSkyMid = new Color(0.7f, 0.7f, 0.8f);
        sky.currentSkytop = new Color(0.4f, 0.5f, 0.9f);
        sky.bottomEnd = 0.3f;
        sky.midEnd = 0.6f;
        cam.AddComponent<PostFilter>().PostEffect = Blank();
        CameraPositionSeeker seeker = cam.AddComponent<CameraPositionSeeker>();
        seeker.target = flight.cameraHolder.transform;
        // Disabled from the start: the engine runs neither its Start nor its LateUpdate until
        // something enables it, so until then the camera stays where it was placed.
        seeker.enabled = false;

        // The haiku island: a minor aura, three major auras, progression objects, its sky.
        GameObject island = Make("Haiku Island", null, 0, 0, 200);
        IslandProgression progression = island.AddComponent<IslandProgression>();
        // Radius 80 around (0, 0, 200) covers Major Auras 1 and 2 at z 160 and 220, but not Aura 0
        // at 100 or Major Aura 3 at 330.
        Trigger(island, 80);
        progression.poemType = IslandProgression.PoemType.Haiku;
        progression.poemLine1 = "an old silent pond";
        progression.poemLine2 = "a frog jumps into the pond";
        progression.poemLine3 = "splash! silence again";
        progression.poemLinePrefab = poemLine;
        Aura first = MakeAura("Aura 0", island.transform, 100, true);
        progression.auras = new[] { first };
        progression.condition1 = "0";
        progression.condition2 = "(~ (~ 0))";
        progression.condition3 = "(| 0 0)";
        progression.major1 = MakeAura("Major Aura 1", island.transform, 160, false);
        GameObject moonIsland = Make("Moon Island", null, 300, 0, 400, false);
        // Major Aura 1 and the Moon Gate made below both point an UnlockMoonIsland at this one
        // Moon Island, which starts inactive.
        progression.major1.gameObject.AddComponent<UnlockMoonIsland>().moonIsland = moonIsland;
        progression.major2 = MakeAura("Major Aura 2", island.transform, 220, false);
        progression.major3 = MakeAura("Major Aura 3", island.transform, 330, false);
        // baseColor repeats the numbers of the camera's noMansLandColor but is set on its own, so
        // changing one leaves the other as it is.
        progression.baseColor = new Color(0.8f, 0.75f, 0.7f);
        progression.islandSkyColorBottom = new Color(1, 0.6f, 0.4f);
        progression.islandSkyColorMid = new Color(0.9f, 0.5f, 0.6f);
        progression.islandSkyColorTop = new Color(0.5f, 0.3f, 0.7f);
        progression.stage1Color = 0.3f;
        progression.stage2Color = 0.6f;
        progression.stage3Color = 1;
        ProgressionObject bridge = Make("Stage Bridge", island.transform, 10, 0, 200).AddComponent<ProgressionObject>();
        bridge.activeStage1 = bridge.activeStage2 = bridge.activeStage3 = true;
        Make("Old Tree", island.transform, -10, 0, 200).AddComponent<ProgressionObject>().activeStage0 = true;
        SkyColorCenterPoint point = Make("Sky Point", island.transform, 0, 0, 200).AddComponent<SkyColorCenterPoint>();
        point.transform.localScale = new Vector3(150, 150, 150);
        // Color is a struct, so these are copies: the sky point and, through it, the region keep
        // the values the progression had at this moment.
        point.bottomColor = progression.islandSkyColorBottom;
        point.midColor = progression.islandSkyColorMid;
        point.topColor = progression.islandSkyColorTop;
        point.bottomSectionEnd = 0.25f;
        point.midSectionEnd = 0.5f;
        Region region = Make("Region", island.transform, 0, 0, 200).AddComponent<Region>();
        region.range = 100;
        region.bottomColor = point.bottomColor;
        region.midColor = point.midColor;
        region.topColor = point.topColor;
        region.noMansLandColor = screen.noMansLandColor;
        region.bottomSectionEnd = 0.3f;
        region.midSectionEnd = 0.6f;

        // Islands that open up: after the first aura, by the console, by the sound rocks.
        UnlockIslands unlock = Make("Island Unlocker", null, 0, 0, 0).AddComponent<UnlockIslands>();
        unlock.aurasOnIsland = new[] { first };
        unlock.islands = new[] { Make("Far Island", null, -200, 0, 500, false) };
        GameObject bridgeIsland = Make("Bridge Island", null, 200, 0, 300, false);
        // Each sound rock is made as a child of its arch at the same point, z 50 for the moon and
        // z 70 for the shrine, both on the bird's starting line.
        ToriRock moonRock = Make("Moon Rock", Make("Moon Arch", null, 0, 10, 50).transform, 0, 10, 50).AddComponent<ToriRock>();
        moonRock.eventHandler = Make("Moon Gate", null, 0, 0, 50);
        moonRock.eventHandler.AddComponent<UnlockMoonIsland>().moonIsland = moonIsland;
        moonRock.nameOfCorrectSound = "Moon";
        ToriRock shrineRock = Make("Shrine Rock", Make("Shrine Arch", null, 0, 10, 70).transform, 0, 10, 70).AddComponent<ToriRock>();
        shrineRock.eventHandler = Make("Shrine Reveal", null, 0, 0, 70);
        shrineRock.eventHandler.AddComponent<RevealObjects>().objectToReveal = Make("Hidden Shrine", null, 20, 0, 70, false);
        shrineRock.nameOfCorrectSound = "Shrine";
        foreach (ToriRock rock in new[] { moonRock, shrineRock })
        {
            rock.SuccessSound = Success;
            rock.frontError = rock.gameObject.AddComponent<ParticleSystem>();
            // The back error sits one unit further along z than its rock, at 51 for the moon rock
            // and 71 for the shrine rock; the front error is on the rock itself.
            rock.backError = Make("Back Error", rock.transform, 0, 10, rock.transform.position.z + 1).AddComponent<ParticleSystem>();
        }

        // Water below the first stretch of flight.
        GameObject water = Make("Water", null, 0, 0, 40);
        water.tag = "Water";
        Trigger(water, 15);

        // Menus, the mouse, and the console.
        GameObject menus = Make("Menus", null, 0, 0, 0);
        menus.AddComponent<HideMouse>();
        menus.AddComponent<CinematicOpening>();
        PlayPause pause = menus.AddComponent<PlayPause>();
        pause.gameObject1 = menus;
        pause.gameObject2 = bird;
        pause.StartMenu = Make("Start Menu", menus.transform, 0, 0, 0);
        pause.StartMenu.AddComponent<Canvas>().enabled = false;
        pause.PauseMenu = Make("Pause Menu", menus.transform, 0, 0, 0);
        pause.PauseMenu.AddComponent<Canvas>().enabled = false;
        pause.GUI = gui;
        GameObject console = Make("Console", null, 0, 0, 0);
        ToriDebugger debugger = console.AddComponent<ToriDebugger>();
        debugger.canvas = Make("Console Canvas", console.transform, 0, 0, 0);
        debugger.canvas.AddComponent<Canvas>();
        debugger.inputField = Make("Console Input", debugger.canvas.transform, 0, 0, 0).AddComponent<InputField>();
        debugger.bridgeIsland = bridgeIsland;

        // The rejection cutscene.
        GameObject rejections = Make("Rejections", null, 0, 0, 0);
        Rejections reject = rejections.AddComponent<Rejections>();
        // In this engine the director plays for fixedDuration, 3 seconds, which is 180 frames at
        // the host's 1/60 s a frame, and root tracks are kept in creation order, so
        // GetRootTrack(0), (1) and (2) give Camera, Spirit and Bird.
        var timeline = new TimelineAsset { name = "Rejection", fixedDuration = 3 };
        timeline.CreateTrack<AnimationTrack>(null, "Camera");
        timeline.CreateTrack<AnimationTrack>(null, "Spirit");
        timeline.CreateTrack<AnimationTrack>(null, "Bird");
        reject.rejection = rejections.AddComponent<PlayableDirector>();
        reject.rejection.playableAsset = timeline;
        reject.timeline = timeline;
        reject.bird = bird;
        reject.rejectcam = Make("Reject Cam", rejections.transform, 0, 20, 0);
        reject.reject = Make("Reject Point", rejections.transform, 0, 15, 30);

        // Wind: gusts, and a wind wall.
        SpawnWind wind = Make("Wind", null, 0, 0, 0).AddComponent<SpawnWind>();
        wind.spawnLocations = new[] { Make("Gust A", wind.transform, -20, 15, 60).transform, Make("Gust B", wind.transform, 20, 15, 90).transform };
        // The curly wind prefab is an active scene object parked 100 below the origin;
        // curlyWindClone starts as one empty slot, as there is one prefab.
        wind.curlyWindPrefab = new[] { Make("Curly Wind", null, 0, -100, 0) };
        wind.curlyWindClone = new GameObject[1];
        GameObject wall = Make("Wind Wall", null, 0, 10, 75);
        // The wall's particle system is on the same object as its InvisibleWall and its radius 3
        // trigger, at z 75 between the gusts at 60 and 90.
        wall.AddComponent<InvisibleWall>().windwall = wall.AddComponent<ParticleSystem>();
        Trigger(wall, 3);

        // The torii islands: the shadow one shown until the tutorial ends, then the regular one.
        GameObject shadow = Make("Shadow Torii Island", null, 0, 0, 150);
        shadow.AddComponent<ShadowIslandRenderHelper>().mat = Blank();
        foreach (string part in new[] { "Shadow Gate", "Shadow Rock" })
        {
            GameObject p = Make(part, shadow.transform, 0, 5, 150);
            p.AddComponent<MeshFilter>().mesh = new Mesh { name = part };
            p.AddComponent<ShadowIslandPart>();
        }
        flight.shadowToriiIsland = shadow;
        GameObject torii = Make("Torii Island", null, 0, 0, 150);
        flight.regularToriiIsland = torii.AddComponent<StartInvisible>();
        Rend<MeshRenderer>(Make("Torii Gate", torii.transform, 0, 5, 150));
        Rend<SkinnedMeshRenderer>(Make("Torii Banner", torii.transform, 0, 8, 150));
        Make("Torii Water", torii.transform, 0, 0, 150).AddComponent<LowPolyWaterScript>();

        // The purple gate, the regalia, the video.
        TurnPurple purple = Make("Purple Gate", null, 30, 0, 180).AddComponent<TurnPurple>();
        purple.blueAnim = Make("Blue Pillar", purple.transform, 28, 0, 180).AddComponent<Animator>();
        purple.redAnim = Make("Red Pillar", purple.transform, 32, 0, 180).AddComponent<Animator>();
        purple.blueRend = Rend<MeshRenderer>(purple.blueAnim.gameObject);
        purple.redRend = Rend<MeshRenderer>(purple.redAnim.gameObject);
        purple.blueColor = new Color(0.2f, 0.3f, 1);
        purple.redColor = new Color(1, 0.2f, 0.2f);
        purple.newColor = new Color(0.6f, 0.2f, 0.8f);
        GameObject regalia = Make("Regalia", null, 0, 10, 300);
        regalia.AddComponent<Regalia>();
        Rend<MeshRenderer>(regalia);
        Trigger(regalia, 5);
        // A sea stack beyond the regalia: the one solid rock on the bird's line.
        GameObject stack = Make("Sea Stack", null, 0, 10, 400);
        Rend<MeshRenderer>(stack);
        // Unlike the other colliders built here it is not a trigger, and the engine's trigger pass
        // only reports pairs with a trigger on at least one side.
        stack.AddComponent<SphereCollider>().radius = 10;
        Video video = Make("Video", null, 0, 0, 0).AddComponent<Video>();
        video.player = video.gameObject.AddComponent<VideoPlayer>();
        video.player.clip = new VideoClip { name = "Opening", width = 1920, height = 1080 };
        video.image = Make("Video Image", video.transform, 0, 0, 0).AddComponent<RawImage>();
    }
}
