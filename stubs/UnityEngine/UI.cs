// Stand-in for the Unity engine (UI, video, scene management, assertions): plain code written for
// this project so the game's scripts run without Unity. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public string text { get; set; }
    }

    public class Image : Graphic { }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class InputField : Behaviour
    {
        bool focused, selectAll;
        public string text { get; set; } = "";

        public void ActivateInputField() => focused = selectAll = true;
        public void DeactivateInputField() => focused = false;

        internal void Type(string typed)
        {
            if (!focused || !live) return;
            text = selectAll ? typed : text + typed;
            selectAll = false;
        }
    }
}

namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public uint width { get; set; }
        public uint height { get; set; }
    }

    public class VideoPlayer : Behaviour
    {
        public VideoClip clip { get; set; }
        public RenderTexture targetTexture { get; set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public GameObject[] GetRootGameObjects() => Engine.objects.Where(g => g.transform.parent == null).ToArray();
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builds = new Dictionary<string, Action>();
        static string active, pending;

        /// <summary>Host only: the code that builds a scene, under the scene's name.</summary>
        public static void Register(string sceneName, Action build) => builds[sceneName] = build;

        public static Scene GetActiveScene() => new Scene { name = active };

        /// <summary>Loads at the end of the frame; called between frames, at once.</summary>
        public static void LoadScene(string sceneName)
        {
            pending = sceneName;
            if (!Engine.inFrame) LoadPending();
        }

        internal static void LoadPending()
        {
            if (pending == null) return;
            active = pending;
            pending = null;
            Engine.Clear();
            builds[active]();
        }
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert { }
}
