/*
 * Stand-in for the game engine's UnityEngine namespace, not the engine itself: no window and no
 * graphics card. A camera's Render() prints its clear and calls the components' messages; GL
 * prints the quad it is given and the texture of the material last set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Rect
    {
    }

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color black => new Color(0, 0, 0, 1);
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2
    }

    public class Texture2D
    {
        public string name;
    }

    public class Shader
    {
        /// <summary>
        /// Any name gives a new shader in this stub, unlike Unity, which returns null for a shader
        /// it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader();
    }

    public class Material
    {
        public Texture2D mainTexture;

        public Material(Shader shader)
        {
        }

        /// <summary>
        /// Always reports success here; Unity returns false when the pass cannot be set up.
        /// </summary>
        public bool SetPass(int pass)
        {
            GL.Pass = this;
            return true;
        }
    }

    public class GameObject
    {
        public readonly string name;
        readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour behaviour)
                MonoBehaviour.Live.Add(behaviour);
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal static readonly List<MonoBehaviour> Live = new List<MonoBehaviour>();
        internal bool started;

        internal void Send(string message) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
    }

    public class Camera : Component
    {
        public static Camera current { get; private set; }
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor;

        /// <summary>Runs Start once on each new component, then OnRenderObject on every one.</summary>
        public void Render()
        {
            Console.WriteLine($"camera {gameObject.name}: clear {clearFlags} {backgroundColor}");
            current = this;
            foreach (MonoBehaviour behaviour in MonoBehaviour.Live.Where(b => !b.started).ToList())
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }
            foreach (MonoBehaviour behaviour in MonoBehaviour.Live.ToList())
                behaviour.Send("OnRenderObject");
            current = null;
        }
    }

    public static class GL
    {
        public const int QUADS = 7;
        internal static Material Pass;
        static readonly List<string> vertices = new List<string>();
        static string texCoord;
        static bool ortho;

        public static void PushMatrix() => ortho = false;

        /// <summary>
        /// Restores nothing in this stub, unlike Unity, which pops the matrices PushMatrix saved.
        /// </summary>
        public static void PopMatrix()
        {
        }

        public static void LoadOrtho() => ortho = true;

        /// <summary>
        /// The mode is ignored here, unlike Unity, which draws in the given mode; End always prints
        /// a quad.
        /// </summary>
        public static void Begin(int mode) => vertices.Clear();

        public static void TexCoord2(float x, float y) => texCoord = $"{x},{y}";

        public static void Vertex3(float x, float y, float z) => vertices.Add($"({x},{y},{z})@{texCoord}");

        public static void End() =>
            Console.WriteLine($"GL {(ortho ? "ortho " : "")}quad {string.Join(" ", vertices)} texture {Pass?.mainTexture?.name}");
    }
}
