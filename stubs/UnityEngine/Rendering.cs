// Stand-in for the Unity engine (materials, textures, cameras, renderers): plain code written for
// this project so the game's scripts run without Unity. There is no renderer: nothing is drawn,
// blits and command buffers only record what was asked.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<string, float> globals = new Dictionary<string, float>();

        /// <summary>
        /// Here any name gives a new Shader, even a name no project contains. Unity's Shader.Find
        /// returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };

        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
            return id;
        }

        public static void SetGlobalFloat(string name, float value) => globals[name] = value;
    }

    public class Material : Object
    {
        readonly Dictionary<int, object> properties = new Dictionary<int, object>();
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;

        public Material(Shader shader) { this.shader = shader; }

        T Get<T>(int id) => properties.TryGetValue(id, out object v) ? (T)v : default;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetFloat(int id, float value) => properties[id] = value;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public float GetFloat(int id) => Get<float>(id);
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public void SetInt(string name, int value) => properties[Shader.PropertyToID(name)] = value;
        public int GetInt(string name) => Get<int>(Shader.PropertyToID(name));
        public void SetColor(int id, Color value) => properties[id] = value;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public Color GetColor(int id) => Get<Color>(id);
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public void SetTexture(string name, Texture value) => properties[Shader.PropertyToID(name)] = value;
        public Texture GetTexture(string name) => Get<Texture>(Shader.PropertyToID(name));
        public void SetMatrix(string name, Matrix4x4 value) => properties[Shader.PropertyToID(name)] = value;
        public void SetVectorArray(string name, Vector4[] values) => properties[Shader.PropertyToID(name)] = values.ToArray();
        public Vector4[] GetVectorArray(string name) => Get<Vector4[]>(Shader.PropertyToID(name));
        public void SetFloatArray(string name, float[] values) => properties[Shader.PropertyToID(name)] = values.ToArray();
        // No shader keywords are modelled, so none is ever on to switch off.
        public void DisableKeyword(string keyword) { }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public enum RenderTextureFormat { ARGB32, RHalf }
    public enum RenderTextureMemoryless { None }

    public struct RenderTextureDescriptor
    {
        public int width, height, msaaSamples, volumeDepth, depthBufferBits;
        public bool autoGenerateMips, enableRandomWrite, sRGB, useMipMap;
        public RenderTextureFormat colorFormat;
        public TextureDimension dimension;
        public RenderTextureMemoryless memoryless;
        public ShadowSamplingMode shadowSamplingMode;
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> pool = new List<RenderTexture>();
        bool created;
        public RenderTextureDescriptor descriptor { get; }
        public override int width => descriptor.width;
        public override int height => descriptor.height;

        public RenderTexture(RenderTextureDescriptor desc) { descriptor = desc; }
        public RenderTexture(int width, int height, int depth)
            : this(new RenderTextureDescriptor { width = width, height = height, depthBufferBits = depth, msaaSamples = 1, volumeDepth = 1 }) { }

        public bool Create() => created = true;
        public bool IsCreated() => created;

        public static RenderTexture GetTemporary(int width, int height) => GetTemporary(new RenderTexture(width, height, 0).descriptor);

        public static RenderTexture GetTemporary(RenderTextureDescriptor desc)
        {
            RenderTexture free = pool.FirstOrDefault(t => t.descriptor.Equals(desc));
            if (free == null) return new RenderTexture(desc) { created = true };
            pool.Remove(free);
            return free;
        }

        public static void ReleaseTemporary(RenderTexture temp) => pool.Add(temp);
    }

    public class Mesh : Object { }

    public static class Graphics
    {
        /// <summary>Every blit asked for, in order: what the host reads in place of a picture.</summary>
        public static readonly List<(Texture source, RenderTexture dest, Material mat)> Blits = new List<(Texture, RenderTexture, Material)>();
        public static void Blit(Texture source, RenderTexture dest, Material mat = null) => Blits.Add((source, dest, mat));
    }

    public static class GL
    {
        /// <summary>
        /// Returns the matrix unchanged. Unity instead adjusts it to the graphics API's clip-space
        /// and depth conventions.
        /// </summary>
        public static Matrix4x4 GetGPUProjectionMatrix(Matrix4x4 proj, bool renderIntoTexture) => proj;
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 here, so Camera.aspect is always 16:9. In Unity these report the
        /// current window or display size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public class Camera : Behaviour
    {
        readonly Dictionary<CameraEvent, List<CommandBuffer>> buffers = new Dictionary<CameraEvent, List<CommandBuffer>>();
        public float fieldOfView { get; set; } = 60;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000;
        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        public Matrix4x4 projectionMatrix => Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
        public Matrix4x4 cameraToWorldMatrix => Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one) * Matrix4x4.Scale(new Vector3(1, 1, -1));
        public Matrix4x4 worldToCameraMatrix => cameraToWorldMatrix.inverse;

        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            if (!buffers.ContainsKey(evt)) buffers[evt] = new List<CommandBuffer>();
            buffers[evt].Add(buffer);
        }

        public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            if (buffers.ContainsKey(evt)) buffers[evt].Remove(buffer);
        }

        public CommandBuffer[] GetCommandBuffers(CameraEvent evt) => buffers.TryGetValue(evt, out var list) ? list.ToArray() : new CommandBuffer[0];
    }

    public class Skybox : Behaviour
    {
        public Material material { get; set; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material[] materials { get; set; } = new Material[0];
        /// <summary>
        /// Both getters return the same first entry of materials, so a change made through material
        /// also shows through sharedMaterial. Unity's material instead hands out a copy for this
        /// renderer alone.
        /// </summary>
        public Material material { get => materials[0]; set => materials = new[] { value }; }
        public Material sharedMaterial { get => materials[0]; set => materials = new[] { value }; }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
}

namespace UnityEngine.Rendering
{
    public enum TextureDimension { Tex2D }
    public enum ShadowSamplingMode { None }
    public enum CameraEvent { AfterSkybox }

    public class CommandBuffer
    {
        /// <summary>The recorded calls: name and argument.</summary>
        public readonly List<(string call, object value)> Calls = new List<(string, object)>();
        /// <summary>
        /// The name id is dropped and only the matrix is recorded. DrawMesh below records just the
        /// mesh and ignores its matrix and material. Unity's CommandBuffer keeps all of them and
        /// uses them when it runs.
        /// </summary>
        public void SetGlobalMatrix(int nameID, Matrix4x4 value) => Calls.Add(("SetGlobalMatrix", value));
        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material) => Calls.Add(("DrawMesh", mesh));
        public void Clear() => Calls.Clear();
        public void Release() => Calls.Clear();
    }
}
